namespace ELROVAN.OperatingSystem.Utils
{
    /// <summary>
    /// A security identifier in string form ("S-1-5-21-...") and the kind of account it names.
    /// </summary>
    public class SIDInfo
    {
        public string SID { get; set; }

        public SIDNameUseType SIDNameUseType { get; set; }
    }

    /// <summary>
    /// SID_NAME_USE of LookupAccountName.
    /// </summary>
    public enum SIDNameUseType
    {
        User = 1,
        Group,
        Domain,
        Alias,
        WellKnownGroup,
        DeletedAccount,
        Invalid,
        Unknown,
        Computer,
        Label
    }
}
