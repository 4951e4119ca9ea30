using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Esnek.Tests
{
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    public class SiteFixture : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        public Uri BaseAddress { get; }
        public string Root { get; }
        public HttpClient Client { get; }

        public SiteFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/')) ?? throw new Exception("start.sh not found");

            var info = new ProcessStartInfo("setsid", "./start.sh")
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["PORT"] = port.ToString();
            Root = root;
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
            Client = new HttpClient { BaseAddress = BaseAddress, Timeout = TimeSpan.FromSeconds(60) };
            var deadline = DateTime.UtcNow.AddSeconds(120);
            while (true)
            {
                try
                {
                    var status = (int)Client.GetAsync("/").Result.StatusCode;
                    if (status != 502 && status != 504) break;
                }
                catch (Exception) { }
                if (process.HasExited || DateTime.UtcNow > deadline)
                {
                    Dispose();
                    lock (output) throw new Exception("site did not start:\n" + output);
                }
                Thread.Sleep(500);
            }
        }

        public (HttpStatusCode Status, string Body, HttpResponseMessage Response) Get(string path)
        {
            var response = Client.GetAsync(path).Result;
            return (response.StatusCode, response.Content.ReadAsStringAsync().Result, response);
        }

        public void Dispose()
        {
            Client?.Dispose();
            if (!process.HasExited)
            {
                Process.Start("kill", "-TERM -- -" + process.Id).WaitForExit();
                if (!process.WaitForExit(20000))
                    Process.Start("kill", "-KILL -- -" + process.Id).WaitForExit();
            }
            process.WaitForExit();
        }
    }
}
