namespace QUARATRO.FileTransfers
{
    /// <summary>
    /// The file a transfer sends: from StartPoint, EndPoint bytes (0 means to the end).
    /// </summary>
    public class File
    {
        public string LocalPath = "";
        public long StartPoint = 0;
        public long EndPoint = 0;
    }
}
