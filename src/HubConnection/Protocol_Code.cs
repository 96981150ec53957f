namespace QUARATRO.HubConnection
{
    /// <summary>
    /// Values of Connection.Protocol and HubFavorite.Protocol.
    /// </summary>
    public enum Protocol_Code
    {
        UNKNOWN = -1,
        NMDC = 0,
        ADC = 1
    }
}
