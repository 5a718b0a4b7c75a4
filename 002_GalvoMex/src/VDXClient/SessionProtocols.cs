namespace VDXClient
{
    /// <summary>
    /// Remote session protocol named by the channel provider on connect.
    /// </summary>
    public enum SessionProtocols
    {
        Unknown = 0,
        RDP = 1
    }
}
