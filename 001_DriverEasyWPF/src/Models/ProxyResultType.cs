namespace DriverEasyWPF.Models
{
    /// <summary>
    /// Network test connection types
    /// </summary>
    public enum ProxyResultType
    {
        /// <summary>
        /// Connection success
        /// </summary>
        TestSuccess = 0,
        /// <summary>
        /// Connection failure
        /// </summary>
        TestFailure = 1,
        /// <summary>
        /// Invalid port
        /// </summary>
        InvalidPort = 2,
        /// <summary>
        /// Illegal Address
        /// </summary>
        InvalidAddress = 3,
        /// <summary>
        /// OK
        /// </summary>
        OK = 4,
        /// <summary>
        /// Proxy Failure
        /// </summary>
        ProxyInvalid = 5
    }
}
