using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The app keeps its state in statics (Config, the data lists, Forms' Application), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElraVia.Tests
{
    static class TestHome
    {
        /// <summary>
        /// The app's files and preferences go to a new home folder, as on a new phone.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            var home = Path.Combine(Path.GetTempPath(), "elravia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }

    static class Phones
    {
        static ReportServer.Server server;

        public static int ServerPort => (server ??= new ReportServer.Server(0, Path.Combine(AppContext.BaseDirectory, "data"))).Port;

        /// <summary>
        /// A started phone whose app is pointed at the report server of the tests.
        /// </summary>
        public static Phone.Phone Started()
        {
            var phone = new Phone.Phone();
            phone.Start();
            Config.IPAddressGateway = "localhost";
            Config.Port = ServerPort;
            return phone;
        }

        public static Phone.Phone LoggedIn(string user = "john", string password = "1234")
        {
            var phone = Started();
            phone.Command("type username " + user);
            phone.Command("type password " + password);
            Assert.StartsWith("== Categories", phone.Command("tap LOGIN"));
            return phone;
        }

        /// <summary>
        /// Runs the commands one after another and returns the last screen.
        /// </summary>
        public static string Do(this Phone.Phone phone, params string[] commands)
        {
            var screen = string.Empty;
            foreach (var command in commands)
                screen = phone.Command(command);
            return screen;
        }
    }

    /// <summary>
    /// A one-connection server on loopback: it sends the reply, then keeps each line it receives
    /// until the app closes the connection. Config is pointed at it.
    /// </summary>
    sealed class Loopback
    {
        readonly Task<List<string>> received;

        public Loopback(string reply)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Config.IPAddressGateway = "localhost";
            Config.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            received = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    listener.Stop();
                    var bytes = Encoding.UTF8.GetBytes(reply);
                    stream.Write(bytes, 0, bytes.Length);
                    var lines = new List<string>();
                    var reader = new StreamReader(stream, Encoding.UTF8);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        lines.Add(line);
                    return lines;
                }
            });
        }

        public List<string> Received => received.Result;
    }
}
