namespace ELROVAN.OperatingSystem.USBSupport
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}
