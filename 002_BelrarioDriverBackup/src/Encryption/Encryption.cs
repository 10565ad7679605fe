/*
 * Turns a request string into a transportable string and back. Encrypt compresses it with GZipper,
 * Base64-encodes the bytes, then XORs each character with a repeating key. Decrypt runs the same
 * steps in reverse order. XOR with the same key undoes itself, so Xor.Reverse serves both
 * directions, and both methods must use the same Key.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Belrario.Driver.Backup.Encryption
{
    public class Xor
    {
        public static string Reverse(string input, string key)
        {
            string returnString = null;
            using (StringWriter outputStream = new StringWriter())
            {
                using (StringReader inputStream = new StringReader(input))
                {
                    int cipherChar;
                    int keyLength = key.Length;
                    int keyIndex = 0;
                    // Character i is XORed with key[i % keyLength]; with a 3-character key, the
                    // fourth input character uses key[0] again. An empty key throws
                    // DivideByZeroException at the modulo.
                    while ((cipherChar = inputStream.Read()) > -1)
                    {
                        outputStream.Write(Convert.ToChar(cipherChar ^ key[keyIndex % keyLength]));
                        keyIndex++;
                    }
                }
                returnString = outputStream.ToString();
            }
            return returnString;
        }
    }

    public class Encryption{
        private static readonly string Key = "XOR_KEY_PLACEHOLDER";

        public static string Encrypt(string xmlRequest)
        {
            byte[] zippedBytes = GZipper.Compress(xmlRequest);
            string encrypted64String = Convert.ToBase64String(zippedBytes);
            string xorString = Xor.Reverse(encrypted64String, Key);
            return xorString;
        }

        public static string Decrypt(string baseResponse)
        {
            // The XOR must be undone before Base64 decoding, because the XORed characters are
            // generally not valid Base64.
            string xorString = Xor.Reverse(baseResponse, Key);
            byte[] decryptedZippedBytes = Convert.FromBase64String(xorString);
            string xmlString = GZipper.Decompress(decryptedZippedBytes);
            return xmlString;
        }

    }
}
