/*
 * Builds and sends multipart/form-data POST requests. MultipartFormDataPost picks a random
 * boundary, GetMultipartFormData serializes the parameters into one in-memory byte array, and
 * PostForm writes that array as the request body and returns the response. Parameter values that
 * are FileParameter become file parts, and any other value is written as text. GetMimeType is used
 * when a FileParameter is built from a path; it maps the file extension to a content type through
 * the Windows MIME database in HKEY_CLASSES_ROOT.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Feedback
{
    public static class FormUpload
    {

        private static readonly Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// A file part holds raw bytes plus an optional name and content type. When these are null,
        /// they fall back to the parameter key and application/octet-stream.
        /// </summary>
        public class FileParameter
        {
            public byte[] File { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }
            public FileParameter(byte[] file) : this(file, null) { }
            public FileParameter(byte[] file, string filename) : this(file, filename, null) { }
            public FileParameter(byte[] file, string filename, string contenttype)
            {
                File = file;
                FileName = filename;
                ContentType = contenttype;
            }
            /// <summary>
            /// Loads the whole file into memory, keeps only its name (without the directory) as
            /// FileName, and derives ContentType from its extension.
            /// </summary>
            public FileParameter(string filename)
            {
                FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                byte[] file = new byte[fileStream.Length];
                fileStream.Read(file, 0, file.Length);
                fileStream.Close();
                File = file;
                FileName = new FileInfo(filename).Name;
                ContentType = FormUpload.GetMimeType(FileName);
            }
        }

        public static HttpWebResponse MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string,Object> postParameters)
        {
            // The 'N' format gives 32 hex digits without hyphens, so the boundary is ten dashes
            // followed by those digits; a new one is generated for every request.
            string formDataBoundary = string.Format("----------{0:N}", Guid.NewGuid());
            string contentType = "multipart/form-data; boundary=" + formDataBoundary;

            byte[] formData = GetMultipartFormData(postParameters, formDataBoundary);

            return PostForm(postUrl, userAgent, contentType, formData);
        }

        private static HttpWebResponse PostForm(string postUrl, string userAgent, string contentType, byte[] formData)
        {
            var req = HttpWebRequest.Create(postUrl) as HttpWebRequest;
            if (req==null)
            {
                throw new NullReferenceException("request is not a http request");
            }

            // Set up the request properties.
            req.Method = "POST";
            req.ContentType = contentType;
            req.UserAgent = userAgent;
            // A new, empty cookie container is used for each request, so no cookies carry over
            // between posts.
            req.CookieContainer = new CookieContainer();
            req.ContentLength = formData.Length;

            // When the settings do not ask for the default proxy, the proxy configured in Settings
            // replaces it.
            if (!Settings.GetInstance().UseDefaultProxy)
            {
                req.Proxy = Settings.GetInstance().GetProxy();
            }
            using (Stream requestStream = req.GetRequestStream())
            {
                // Push it out there
                requestStream.Write(formData, 0, formData.Length);
                requestStream.Close();
            }

            return req.GetResponse() as HttpWebResponse;
        }

        private static byte[] GetMultipartFormData(Dictionary<string, Object> postParameters, string boundary)
        {
            Stream formDataStream = new System.IO.MemoryStream();
            bool needsCLRF = false;

            // Parts are written in the dictionary's enumeration order. For {a: 1, b: 2} with
            // boundary B, the body is: --B CRLF, the Content-Disposition line for a, a blank line,
            // 1, then CRLF, the same for b with 2, and finally the footer CRLF --B-- CRLF.
            foreach (var param in postParameters)
            {
                // The CRLF that ends the previous part is written before each part except the
                // first, so the body never starts with an empty line.
                if (needsCLRF)
                    formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

                needsCLRF = true;

                if (param.Value is FileParameter)
                {
                    FileParameter fileToUpload = (FileParameter)param.Value;

                    // Add just the first part of this param, since we will write the file data directly to the Stream
                    string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
                        boundary,
                        param.Key,
                        fileToUpload.FileName ?? param.Key,
                        fileToUpload.ContentType ?? "application/octet-stream");

                    formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));

                    // Write the file data directly to the Stream, rather than serializing it to a string.
                    formDataStream.Write(fileToUpload.File, 0, fileToUpload.File.Length);
                }
                else
                {
                    // Non-file values go through string.Format, so they are written via ToString
                    // and a null value becomes an empty string.
                    string postData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                        boundary,
                        param.Key,
                        param.Value);
                    formDataStream.Write(encoding.GetBytes(postData), 0, encoding.GetByteCount(postData));
                }
            }

            // Add the end of the request.  Start with a newline
            string footer = "\r\n--" + boundary + "--\r\n";
            formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

            // Dump the Stream into a byte[]
            formDataStream.Position = 0;
            byte[] formData = new byte[formDataStream.Length];
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Close();

            return formData;
        }

        /// <summary>
        /// Returns the Extension value registered for a MIME type, or an empty string when either
        /// the key or the value is missing.
        /// </summary>
        public static string GetDefaultExtension(string mimeType)
        {
            Microsoft.Win32.RegistryKey key;
            object value;

            key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type\" + mimeType, false);
            value = key != null ? key.GetValue("Extension", null) : null;

            if (value == null)
                return string.Empty;
            else
                return value.ToString();
        }

        /// <summary>
        /// Scans every content type in the MIME database and returns the first whose Extension
        /// value matches the file's extension, ignoring case; FileInfo.Extension keeps the leading
        /// dot, as in '.txt'. With no match, the result stays application/octet-stream. For a file
        /// without an extension, exten is empty and matches the first content type that has no
        /// Extension value.
        /// </summary>
        public static string GetMimeType(string filename)
        {
            var result = "application/octet-stream";
            var exten = new FileInfo(filename).Extension;
            var rds =
                Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type").GetSubKeyNames();
            string childStr;
            foreach(var child in rds)
            {
                childStr = child;
                var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type\" + childStr, false);
                var value = key != null ? key.GetValue("Extension", null) : null;

                var ext = value == null ? string.Empty : value.ToString();
                if(exten.Equals(ext,StringComparison.OrdinalIgnoreCase))
                {
                    result = childStr;
                    break;
                }
                
            }

            return result;
        }

    }
}
