namespace OpcWatch
{
    /// <summary>
    /// The URI schemes of OPC UA server addresses; WatchProject.ServerAddress refuses any other.
    /// Uri.Scheme is always lower case, so the names are too.
    /// </summary>
    public static class Schemes
    {
        public static readonly string[] Supported = new string[] { "opc.tcp", "opc.https", "opc.wss", "https" };
    }
}
