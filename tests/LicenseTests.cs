using System.IO;
using System.Net;
using System.Net.Sockets;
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
        /// Serves one answer of a register server on 127.0.0.1 and returns its URL.
        /// </summary>
        private static string Serve(HttpListener server, string reply)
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
                byte[] bytes = Encoding.UTF8.GetBytes(Encryption.Encrypt(reply));
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }, null);
            return url;
        }

        private static CertifyResult Activate(string reply)
        {
            using (HttpListener server = new HttpListener())
            {
                return RegisterManager.Activate(Serve(server, reply), "AAAA-BBBB-CCCC");
            }
        }

        [Fact]
        public void OnlyAKeyThatTheServerAcceptedIsValid()
        {
            Assert.False(Activate("<CertifyResult><Valid>false</Valid><Message>Invalid license key</Message></CertifyResult>").Valid);
            Assert.False(License.GetInstance().Valid);

            Assert.True(Activate("<CertifyResult><Valid>true</Valid><RemainingDay>100</RemainingDay><MCKey>MC-1</MCKey></CertifyResult>").Valid);
            Assert.True(License.GetInstance().Valid);
            Assert.Equal("AAAA-BBBB-CCCC", License.GetInstance().Key);

            using (HttpListener server = new HttpListener())
                Assert.False(RegisterManager.Check(Serve(server, "<CertifyResult><Valid>false</Valid><RemainingDay>-1</RemainingDay></CertifyResult>")).Valid);
            Assert.False(License.GetInstance().Valid);
        }

        [Fact]
        public void ALicenceFileThatNoServerAcceptedIsNotValid()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, License.FILE_NAME), Encryption.Encrypt("<License><Key>AAAA-BBBB-CCCC</Key><MCKey>MC-1</MCKey></License>"));

            Assert.Equal("AAAA-BBBB-CCCC", License.GetInstance(dir).Key);
            Assert.False(License.GetInstance(dir).Valid);
            Directory.Delete(dir, true);
        }
    }
}
