namespace Belrario.Driver.Core.Util
{
    /// <summary>
    /// The codec of 002's Encryption, under the name that the core's callers use.
    /// </summary>
    public class Encryption : Belrario.Driver.Backup.Encryption.Encryption
    {
    }
}
