using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Util;
using Xunit;

namespace Belrario.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// Serves one answer of a register server on 127.0.0.1, which refuses the key, and returns its URL.
        /// </summary>
        private static string Serve(HttpListener server)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/License/CertificationService/";
            probe.Stop();
            server.Prefixes.Add(url);
            server.Start();
            server.BeginGetContext(ar =>
            {
                HttpListenerContext context = server.EndGetContext(ar);
                new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] bytes = Encoding.UTF8.GetBytes(Encryption.Encrypt("<CertifyResult><Valid>false</Valid><Message>Invalid license key</Message></CertifyResult>"));
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }, null);
            return url;
        }

        [Fact]
        public void ARefusedKeyIsNotValid()
        {
            using (HttpListener server = new HttpListener())
                Assert.False(RegisterManager.Activate(Serve(server), "AAAA-BBBB-CCCC").Valid);
            Assert.False(License.GetInstance().Valid);
        }

        [Fact]
        public void CheckDropsAStoredKeyThatTheServerRefuses()
        {
            // The licence is read once: forget it, so that the License.dat written here is what is read.
            ((IDictionary)typeof(License).GetField("instances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            Directory.CreateDirectory(About.GetProductPath());
            File.WriteAllText(Path.Combine(About.GetProductPath(), License.FILE_NAME), Encryption.Encrypt("<License><Key>AAAA-BBBB-CCCC</Key><MCKey>MC-1</MCKey></License>"));
            Assert.Equal("AAAA-BBBB-CCCC", License.GetInstance().Key);
            Assert.False(License.GetInstance().Valid);

            using (HttpListener server = new HttpListener())
                Assert.False(RegisterManager.Check(Serve(server)).Valid);
            Assert.Equal("", License.GetInstance().Key);
            Assert.False(License.GetInstance().Valid);
        }
    }
}
