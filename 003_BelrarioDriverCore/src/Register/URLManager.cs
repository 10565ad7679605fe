namespace Belrario.Driver.Core.Register
{
    public class URLManager
    {
        public static readonly string GOOGLE_ANALYTICS_URL = "https://analytics.vendor.example/collect";
        public static readonly string GOOGLE_ANALYTICS_BATCH_URL = "https://analytics.vendor.example/batch";
    }
}
