using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Scan;
using Belrario.Driver.Core.Util;
using Microsoft.Win32;
using Xunit;

namespace Belrario.Tests
{
    public class ScanTests : IDisposable
    {
        private const string NetGuid = "{4d36e972-e325-11ce-bfc1-08002be10318}";
        private readonly HttpListener server = new HttpListener();
        private readonly string url;
        private string request;

        public ScanTests()
        {
            // One network adapter with its driver, as Windows keeps them, in the tests' own registry (tests.runsettings).
            Assert.NotNull(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"));
            Registry.LocalMachine.DeleteSubKeyTree("System", false);
            using (RegistryKey device = Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\Enum\PCI\VEN_10EC&DEV_8168\4&1"))
            {
                device.SetValue("HardwareID", new[] { @"PCI\VEN_10EC&DEV_8168&REV_06", @"PCI\VEN_10EC&DEV_8168" }, RegistryValueKind.MultiString);
                device.SetValue("ClassGUID", NetGuid);
                device.SetValue("Class", "Net");
                device.SetValue("DeviceDesc", "@net8168.inf,%desc%;Realtek PCIe GbE");
                device.SetValue("Driver", NetGuid + @"\0001");
            }
            using (RegistryKey driver = Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\Control\Class\" + NetGuid + @"\0001"))
            {
                driver.SetValue("DriverDate", "5-1-2019");
                driver.SetValue("DriverVersion", "10.1");
                driver.SetValue("MatchingDeviceId", @"PCI\VEN_10EC&DEV_8168");
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/NtordeVik/GetNtordeVik/";
            probe.Stop();
            server.Prefixes.Add(url);
            server.Start();
        }

        public void Dispose()
        {
            server.Close();
            Registry.LocalMachine.DeleteSubKeyTree("System", false);
        }

        private void Answer(string body)
        {
            server.BeginGetContext(ar =>
            {
                HttpListenerContext context = server.EndGetContext(ar);
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    request = Encryption.Decrypt(reader.ReadToEnd());
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }, null);
        }

        private ScanResult Scan(out DetectDeviceFinishEventArgs devices)
        {
            ScanManager manager = new ScanManager(url, new QueryNtordeVikBuilder());
            DetectDeviceFinishEventArgs detected = null;
            ScanResult result = null;
            // Without a UI thread both events come on pool threads, in either order.
            CountdownEvent done = new CountdownEvent(2);
            manager.DetectDeviceFinished += (sender, e) => { detected = e; done.Signal(); };
            manager.ScanCompeleted += (sender, e) => { result = e.Result; done.Signal(); };
            manager.StartScan();
            Assert.True(done.Wait(30000));
            devices = detected;
            return result;
        }

        [Fact]
        public void TheServersNewerDriverReachesTheScanResult()
        {
            Answer(Encryption.Encrypt("<Drivers><Driver><MatchedDeviceNo>0</MatchedDeviceNo><MatchedDeviceId>PCI\\VEN_10EC&amp;DEV_8168</MatchedDeviceId>"
                + "<DeviceName>Realtek PCIe GbE Family Controller</DeviceName><FilePath>/drivers/rtl8168.zip</FilePath><FileSize>2048</FileSize>"
                + "<Date>3/4/2021</Date><Version>10.50</Version><MfgFilePath></MfgFilePath><Provider>Realtek</Provider><InfStruSize>0</InfStruSize>"
                + "<InfStruLocation></InfStruLocation><ClassGuid>" + NetGuid + "</ClassGuid><SignerInformation></SignerInformation></Driver></Drivers>"));

            DetectDeviceFinishEventArgs devices;
            ScanResult result = Scan(out devices);

            Assert.Equal(1, devices.DeviceCount);
            Assert.Contains("<Desc>Realtek PCIe GbE</Desc>", request);
            Assert.Null(result.Exception);
            NtordeVik driver = Assert.Single(result.NtordeVikList);
            Assert.Equal("10.50", driver.Version);
            Assert.Equal("Realtek PCIe GbE", driver.MatchedDevice.Desc);
            Assert.Equal(new DateTime(2019, 5, 1), driver.MatchedDevice.Driver.Date);
            Assert.Equal(1, result.Report.NtordeVikNum);
        }

        [Fact]
        public void AServerErrorReachesTheScanResult()
        {
            Answer("result=error");

            DetectDeviceFinishEventArgs devices;
            ScanResult result = Scan(out devices);

            Assert.IsType<IOException>(result.Exception);
            Assert.Null(result.NtordeVikList);
        }
    }
}
