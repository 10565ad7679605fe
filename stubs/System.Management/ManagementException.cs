// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementException: what a failed WMI call throws. RestorePointer throws it itself with a message;
// the stand-in throws it for queries and classes it cannot answer.
namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message)
            : base(message)
        {
        }

        internal ManagementException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
