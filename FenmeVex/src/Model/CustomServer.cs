namespace FenmeVex.Model
{
    /// <summary>A server a custom edition offers.</summary>
    public class CustomServer
    {
        public string Host { get; set; }
        public string Name { get; set; }
        public int HttpPort { get; set; }
        public int HttpsPort { get; set; }
    }
}
