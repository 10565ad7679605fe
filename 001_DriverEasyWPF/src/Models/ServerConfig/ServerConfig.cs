/*
 * Process-wide client configuration fetched from a remote service. GetInstance hands out one
 * shared object. AsyncInit starts a background worker that builds client-info XML, encrypts it,
 * posts it, decrypts the reply and parses it into the speed limits and two flags. Until that
 * finishes, or if it fails, the getters return the built-in defaults. Finished becomes true once
 * the worker ends without an unhandled error, which includes the case where the request failed
 * quietly and the defaults were kept.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Register;
using System.IO;
using System.Net;
using Belrario.Driver.Core.Util;

namespace DriverEasyWPF.Models.ServerConfig
{
    public class ServerConfig
    {
        private bool finished;
        /// <summary>
        /// Defaults to 40 * 1024 = 40960; it is replaced only by a parsed FreeSpeed/SpeedLimit
        /// value.
        /// </summary>
        private int speedLimitForFree = 40 * 1024;

        private int variantSpeedLimit = 40;
        private bool showAdvert;

        /// <summary>
        /// Starts true and stays true unless the reply carries a UserDriver/UploadUserDriver node.
        /// </summary>
        private bool uploadUserDriver = true;

        private static ServerConfig serverConfig; 

        private ServerConfig()
        {
        }

        public bool Finished
        {
            get
            {
                return this.finished;
            }
        }

        public int SpeedLimitForFree
        {
            get
            {
                return this.speedLimitForFree;
            }
        }

        public int VariantSpeedLimit
        {
            get
            {
                return this.variantSpeedLimit;
            }
        }

        public bool ShowAdvert
        {
            get
            {
                return this.showAdvert;
            }
        }

        public bool UploadUserDriver
        {
            get
            {
                return this.uploadUserDriver;
            }
        }

        /// <summary>
        /// Created on the first call and reused after that.
        /// </summary>
        public static ServerConfig GetInstance()
        {
            if (serverConfig == null)
            {
                serverConfig = new ServerConfig();
            }
            return serverConfig;
        }

        /// <summary>
        /// Each call starts a new worker and a new request, and the results overwrite the same
        /// fields.
        /// </summary>
        public void AsyncInit()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Belrario.Driver.Core.ServerConfig.ClientInfoBuilder _infoBuilder = new Belrario.Driver.Core.ServerConfig.ClientInfoBuilder();
            _infoBuilder.SetProductInfo(About.AssemblyVersion, About.AssemblyProduct, About.GetProductType(), Belrario.Driver.Core.Register.License.GetInstance().MCKey, RegisterManager.GetMachineId());

            string reqpackage = Encryption.Encrypt(_infoBuilder.ToXmlString());

            XmlDocument responseXml = null;
            // Every exception from the request, including the proxy error that PostInfo throws, is
            // caught here. A failed request therefore never reaches e.Error and only leaves the
            // defaults in place.
            try
            {
                responseXml = PostInfo(reqpackage);
            }
            catch (WebException)
            {
            }
            catch (Exception) 
            {
            }

            if (responseXml != null)
            {
                // Parsing errors here are not caught, so a reply missing FreeSpeed or Advert ends
                // the worker with an error and Finished stays false. Fields assigned before the
                // failure keep their new values.
                InitConfig(responseXml);
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork; an error thrown by InitConfig leaves finished false.
            if (e.Error != null)
                return;
            this.finished = true;
        }

        private XmlDocument PostInfo(string postValue)
        {
            // The encrypted text is sent as ASCII bytes; ToString on a string returns the same
            // string.
            byte[] _byteArray = Encoding.ASCII.GetBytes(postValue.ToString());

            string url = DriverEasyWPF.Utils.DeUrlManager.SERVICE_CONFIG_URL;

            // This is a process-wide ServicePointManager setting, so it changes every later
            // HttpWebRequest, not just this one.
            System.Net.ServicePointManager.Expect100Continue = false;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            // When UseDefaultProxy is false, the proxy from Settings is used; any failure building
            // it becomes an InvalidOperationException with the original message appended.
            if (!Settings.GetInstance().UseDefaultProxy)
            {
                try
                {
                    request.Proxy = Settings.GetInstance().GetProxy();
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("Invalid proxy server settings. " + e.Message);
                }
            }
            request.KeepAlive = false;
            request.UserAgent = About.GetAgentString();
            // 18000 ms, or 18 seconds.
            request.Timeout = 18000;
            request.Method = "POST";
            request.ContentType = "text/plain; encoding='utf-8'";
            // Must be set before GetRequestStream, since the body length is fixed once the stream
            // is opened.
            request.ContentLength = _byteArray.Length;

            //写入Post内容
            using (Stream _stream = request.GetRequestStream())
            {
                _stream.Write(_byteArray, 0, _byteArray.Length);
            }

            string strRead = null;
            using (StreamReader _reader = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8))
            {
                strRead = _reader.ReadToEnd();
            }

            // An empty body or the exact reply "result=error" yields null, which DoWork treats as
            // no configuration.
            if (!String.IsNullOrEmpty(strRead) && !strRead.Equals("result=error"))
            {
                String cc = Encryption.Decrypt(strRead);
                XmlDocument doc = new XmlDocument();
                // A null resolver stops LoadXml from fetching external DTDs or entities referenced
                // in the decrypted reply.
                doc.XmlResolver = null;
                doc.LoadXml(cc);
                return doc;
            }

            return null;
        }

        private void InitConfig(XmlDocument doc)
        {
            XmlNode nodes = doc.DocumentElement.SelectSingleNode("FreeSpeed");

            // Convert.ToInt32 throws on non-numeric text. For example, SpeedLimit "80" becomes 80,
            // but if VariantSpeedLimit then fails to parse, the new SpeedLimit is already stored.
            speedLimitForFree = Convert.ToInt32(nodes.SelectSingleNode("SpeedLimit").InnerText);
            variantSpeedLimit = Convert.ToInt32(nodes.SelectSingleNode("VariantSpeedLimit").InnerText);

            nodes = doc.DocumentElement.SelectSingleNode("Advert");
            // Only the exact text "1" means true; "true" or " 1" read as false.
            showAdvert = nodes.SelectSingleNode("ShowAdvert").InnerText.Equals("1") ? true : false;

            nodes = doc.DocumentElement.SelectSingleNode("UserDriver");
            // The UserDriver section is optional; when it or its child is missing,
            // uploadUserDriver keeps its prior value.
            if (nodes != null)
            {
                XmlNode node_uploadUserDriver = nodes.SelectSingleNode("UploadUserDriver");
                if (node_uploadUserDriver != null)
                {
                    uploadUserDriver = node_uploadUserDriver.InnerText.Equals("1") ? true : false;
                }
            }
        }
    }
}
