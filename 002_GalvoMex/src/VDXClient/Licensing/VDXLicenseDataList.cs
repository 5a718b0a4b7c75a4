namespace VDXClient.Licensing
{
    public class VDXLicenseDataList
    {
    }
}
