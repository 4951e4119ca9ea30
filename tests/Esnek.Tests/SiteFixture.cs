/*
 * Starts the site once for the test classes in the "site" collection and gives them an HTTP
 * client, sqlite access and helpers that sign users in through the site's own pages. The
 * constructor picks a free loopback port, finds the folder with start.sh and runs it in a new
 * session with PORT set. It captures the script's output and polls / until the answer is neither
 * 502 nor 504. Register and SignIn post Register.aspx and Login.aspx through PostBack, which
 * replays each page's hidden fields. Dispose stops the script's whole process group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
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
    /// <summary>
    /// xUnit builds one SiteFixture for this collection, shares it among classes marked
    /// [Collection("site")] and disposes it after they finish.
    /// </summary>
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
            // Binding to port 0 lets the OS choose a free port, which is released again before
            // start.sh binds it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/')) ?? throw new Exception("start.sh not found");

            // setsid makes the script lead a new session, so its process id is also the group id
            // that Dispose signals with "-- -id".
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
            // The handlers run on other threads, hence the lock. The collected text goes into the
            // exception if startup fails.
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
                    // Any other status, even 500, counts as started. Exceptions such as refused
                    // connections are swallowed and the poll retries every 500 ms.
                    if (status != 502 && status != 504) break;
                }
                catch (Exception) { }
                // Gives up when the script has exited or after 120 seconds, stopping the process
                // group before throwing.
                if (process.HasExited || DateTime.UtcNow > deadline)
                {
                    Dispose();
                    lock (output) throw new Exception("site did not start:\n" + output);
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// The response is returned with the status and body so callers can read its headers.
        /// </summary>
        public (HttpStatusCode Status, string Body, HttpResponseMessage Response) Get(string path)
        {
            var response = Client.GetAsync(path).Result;
            return (response.StatusCode, response.Content.ReadAsStringAsync().Result, response);
        }

        /// <summary>Runs SQL on the site's database with the sqlite3 command and gives its output.</summary>
        public string Sql(string sql)
        {
            // The query is wrapped in double quotes on the command line, so SQL strings use single
            // quotes, as the tests do. The database path is relative to Root, and output is
            // trimmed, so a COUNT yields "0".
            var info = new ProcessStartInfo("sqlite3", "Esnek/web/App_Data/Esnek.db \"" + sql + "\"")
                { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>A client that keeps its cookies and does not follow redirects.</summary>
        public HttpClient NewClient() =>
            new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = BaseAddress };

        /// <summary>Posts the page's form back with its hidden fields and the given values, as a browser does.</summary>
        public HttpResponseMessage PostBack(HttpClient client, string path, Func<string, Dictionary<string, string>> fields)
        {
            string page = client.GetStringAsync(path).Result;
            // Matches only hidden inputs whose attributes come in the order type, name, id, value,
            // and HTML-decodes the values. ToDictionary throws if a name appears twice.
            var form = Regex.Matches(page, "type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            // The given fields override hidden fields of the same name.
            foreach (var f in fields(page)) form[f.Key] = f.Value;
            return client.PostAsync(path, new FormUrlEncodedContent(form)).Result;
        }

        /// <summary>Registers a new user with the given roles through Register.aspx; its password is "Gizli-1".</summary>
        public string Register(HttpClient client, params string[] roles)
        {
            // The clock ticks give each call a distinct user name.
            string name = "w" + DateTime.Now.Ticks;
            RegisterAs(client, name, roles);
            return name;
        }

        /// <summary>Registers the named user with the given roles and gives the page Register.aspx answers.</summary>
        public string RegisterAs(HttpClient client, string name, params string[] roles) =>
            PostBack(client, "/Register.aspx", page =>
            {
                // The first five text or password inputs, in page order, get the name, two fixed
                // names, an address built from the name, and the password Gizli-1.
                var inputs = Regex.Matches(page, "type=\"(?:text|password)\" name=\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
                var values = new Dictionary<string, string>
                {
                    ["__EVENTTARGET"] = Regex.Match(page, "__doPostBack\\(&#39;([^&]+)&#39;").Groups[1].Value,
                    [inputs[0]] = name, [inputs[1]] = "Ayşe", [inputs[2]] = "Kaya", [inputs[3]] = name + "@example.org", [inputs[4]] = "Gizli-1",
                };
                foreach (string role in roles)
                    values[Regex.Match(page, "name=\"([^\"]+)\" value=\"" + role + "\"").Groups[1].Value] = role;
                return values;
            }).Content.ReadAsStringAsync().Result;

        /// <summary>
        /// The field names are fixed. SignedIn does not inspect the response, so a failed sign-in
        /// only shows up in later requests.
        /// </summary>
        public HttpResponseMessage SignIn(HttpClient client, string name, string password) =>
            PostBack(client, "/Login.aspx?ReturnUrl=%2fhakkimizda.aspx", page => new Dictionary<string, string>
                { ["SignIn$UserName"] = name, ["SignIn$Password"] = password, ["SignIn$LoginButton"] = "Log In" });

        /// <summary>A client signed in as a new user who has the given roles.</summary>
        public HttpClient SignedIn(params string[] roles)
        {
            var client = NewClient();
            SignIn(client, Register(client, roles), "Gizli-1");
            return client;
        }

        public void Dispose()
        {
            Client?.Dispose();
            // Sends TERM to the whole group and waits up to 20 seconds, then sends KILL if the
            // script is still running.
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
