namespace Belrario.Driver.Core.Scan
{
    /// <summary>
    /// The outcome of a scan: the search result and the scan's report.
    /// </summary>
    public class ScanResult : DriverManager.SearchResult
    {
        public ScanReport Report;
    }
}
