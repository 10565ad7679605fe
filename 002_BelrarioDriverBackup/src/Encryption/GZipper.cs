/*
 * Turns a string into GZip-compressed UTF-8 bytes and back, entirely in memory. Both directions
 * use UTF-8, so decompressing the output of Compress gives back the same string.
 */
using System.Text;
using System.IO;
using System.IO.Compression;

namespace Belrario.Driver.Backup.Encryption
{
    /// <summary>
    /// GZip压缩与解压
    /// </summary>
    public class GZipper
    {
        /// <summary>
        /// 压缩字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] Compress(string input)
        {
            byte[] compressed = null;

            using (MemoryStream outStream = new MemoryStream())
            {
                using (GZipStream stream = new GZipStream(outStream, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(input);
                    stream.Write(bytes, 0, bytes.Length);
                }

                // ToArray runs only after the inner using has disposed the GZipStream, because
                // disposal flushes the last compressed block and the GZip footer. Earlier output
                // would be truncated. ToArray still works after the MemoryStream is closed.
                compressed = outStream.ToArray();
            }
            return compressed;
        }


        /// <summary>
        /// 解压为字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Decompress(byte[] input)
        {
            string uncompressedString = null;
            using (MemoryStream outStream = new MemoryStream())
            {
                using (GZipStream stream = new GZipStream(new MemoryStream(input), CompressionMode.Decompress))
                {
                    byte[] tmp = new byte[4096];
                    int size = 0;
                    // Reads in 4096-byte chunks until Read returns 0, so input of any length is
                    // handled without knowing its size in advance.
                    while ((size = stream.Read(tmp, 0, tmp.Length)) > 0)
                    {
                        outStream.Write(tmp, 0, size);
                    }
                }

                uncompressedString = Encoding.UTF8.GetString(outStream.ToArray());
            }
            return uncompressedString;
        }
    }
}
