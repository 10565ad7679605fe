using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Service;
using Xunit;

namespace Belrario.Tests
{
    public class DownloadTests
    {
        [Fact]
        public void AStruPackagesFilesLandInTheDriversFolder()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            string inf = "[Version]\r\nClass=Net\r\n", sys = "MZ net driver";
            // The loader takes the site up to its ".com": the structure and its files lie under it.
            Dictionary<string, string> served = new Dictionary<string, string>
            {
                { "/site.com/net.infstru", "<Files Path=\"net\" ExeFileId=\"0\" TotalFiles=\"2\" TotalFilesSize=\"" + (inf.Length + sys.Length) + "\">"
                    + "<File><ServerLocation>net/net.inf</ServerLocation><LocalLocation>net.inf</LocalLocation><FileSize>" + inf.Length + "</FileSize><Sha2Char/></File>"
                    + "<File><ServerLocation>net/net.sys</ServerLocation><LocalLocation>net.sys</LocalLocation><FileSize>" + sys.Length + "</FileSize><Sha2Char/></File></Files>" },
                { "/site.com/net/net.inf", inf },
                { "/site.com/net/net.sys", sys },
            };
            DriverFile driverFile = new DriverFile { FileName = "net.zip", DownloadPath = url + "net.zip", IsInfstru = true, InfStruLocation = url + "site.com/net.infstru", TotalFileSize = inf.Length + sys.Length };
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                Task.Run(() =>
                {
                    for (int i = 0; i < served.Count; i++)
                    {
                        HttpListenerContext context = server.GetContext();
                        byte[] bytes = Encoding.UTF8.GetBytes(served[context.Request.Url.AbsolutePath]);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
                // As DriverDownloader starts it, at the free speed limit.
                driverFile.CreateLocalPath(Path.Combine(Path.GetTempPath(), "drivers"));
                DownloadHelper download = new DownloadHelper(driverFile, 1);
                CompletedEventArgs completed = null;
                ManualResetEvent done = new ManualResetEvent(false);
                download.Completed += (sender, e) => { completed = e; done.Set(); };
                download.StartDownload();
                Assert.True(done.WaitOne(30000));
                Assert.Null(completed.Error);
            }

            Assert.Equal(inf, File.ReadAllText(Path.Combine(driverFile.InfFileLocalPath, "net.inf")));
            Assert.Equal(sys, File.ReadAllText(Path.Combine(driverFile.InfFileLocalPath, "net.sys")));
            driverFile.UpdateProgressFromLocal();
            Assert.Equal(100, driverFile.DownloadProgress);
            Directory.Delete(driverFile.InfFileLocalPath, true);
        }
    }
}
