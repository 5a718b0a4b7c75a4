namespace VDXClient
{
    /// <summary>
    /// Virtual channel events as the channel provider reports them.
    /// </summary>
    public enum VirtualChannelEvents
    {
        Initialized = 0,
        Connected = 1,
        V1Connected = 2,
        Disconnected = 3,
        Terminated = 4,
        DataReceived = 10,
        WriteComplete = 11,
        WriteCancelled = 12
    }
}
