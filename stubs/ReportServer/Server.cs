// Stand-in for the company's report server. It answers the app's commands over TCP on 127.0.0.1
// from the files of its data folder (tab-separated; served with character 20 between columns, as
// the app reads them), and computes each report's PDF from the request. After Goodbye it always
// answers "Invalid auth info": this device is never authorised, so that check stays in force.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace ReportServer
{
    public class Server : IDisposable
    {
        // Tables whose header the app expects to be followed by a count line.
        static readonly string[] CountedTables = { "Client", "Category", "Product", "InventorySites", "Vendor" };
        static readonly string[] Headers = CountedTables.Concat(new[] { "Reason", "ReportCategoryReport", "ReportCategory", "Report" }).ToArray();

        readonly TcpListener listener;
        readonly string data;

        public Server(int port, string dataFolder)
        {
            data = dataFolder;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Dispose() => listener.Stop();

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var input = new BufferedStream(stream);
                string ReadLine()
                {
                    var line = new MemoryStream();
                    int b;
                    while ((b = input.ReadByte()) != -1 && b != '\n')
                        line.WriteByte((byte)b);
                    return b == -1 && line.Length == 0 ? null : Encoding.UTF8.GetString(line.ToArray());
                }
                void Write(string text)
                {
                    var bytes = Encoding.UTF8.GetBytes(text + "\n");
                    stream.Write(bytes, 0, bytes.Length);
                }
                void SendFile(byte[] file)
                {
                    Write((file?.Length ?? 0).ToString(CultureInfo.InvariantCulture));
                    if (file != null)
                        stream.Write(file, 0, file.Length);
                }

                try
                {
                    if (ReadLine() != "HELO")
                        return;
                    var device = ReadLine();
                    string command;
                    while ((command = ReadLine()) != null)
                    {
                        Console.WriteLine(device + ": " + command);
                        switch (command)
                        {
                            case "Employees":
                                SendFile(Encoding.UTF8.GetBytes(DataFile("employees.txt")));
                                break;
                            case "GetActiveSalesmenCommand":
                                SendFile(Encoding.UTF8.GetBytes(DataFile("salesmen.txt")));
                                break;
                            case "Clients":
                                ReadLine(); // the vendor id: every customer is served
                                SendFile(Zip(TablesFile("clients.txt")));
                                break;
                            case "Products":
                                SendFile(Zip(TablesFile("products.txt")));
                                break;
                            case "AvailableReportsCommand":
                                var employee = ReadLine();
                                SendFile(Encoding.UTF8.GetBytes(TablesFile("reports.txt")));
                                Write(ViewAllSalesmen(employee) ? "1" : "0");
                                break;
                            case "ReportParametersCommand":
                                Write(Parameters(ReadLine()) ?? string.Empty);
                                break;
                            case "ExecuteReportCommand":
                                var report = ReadLine();
                                SendFile(Pdf(report, ReadLine()));
                                break;
                            default:
                                if (!command.Equals("Goodbye", StringComparison.OrdinalIgnoreCase))
                                    Console.WriteLine("Unknown command, closing: " + command);
                                Write("Invalid auth info");
                                return;
                        }
                    }
                }
                catch (IOException)
                {
                    // The app closed the connection.
                }
            }
        }

        string DataFile(string name) => File.ReadAllText(Path.Combine(data, name)).Replace('\t', '\u0014');

        List<string[]> Rows(string name) => File.ReadAllLines(Path.Combine(data, name)).Where(x => x.Length > 0).Select(x => x.Split('\t')).ToList();

        /// <summary>
        /// The tables of a data file by header, in file order.
        /// </summary>
        List<(string Name, List<string[]> Rows)> Tables(string name)
        {
            var tables = new List<(string, List<string[]>)>();
            foreach (var row in Rows(name))
            {
                if (row.Length == 1 && Headers.Contains(row[0]))
                    tables.Add((row[0], new List<string[]>()));
                else
                    tables.Last().Item2.Add(row);
            }
            return tables;
        }

        List<string[]> Table(string file, string table) => Tables(file).First(x => x.Name == table).Rows;

        string TablesFile(string name)
        {
            var text = new StringBuilder();
            foreach (var table in Tables(name))
            {
                text.Append(table.Name).Append('\n');
                if (CountedTables.Contains(table.Name))
                    text.Append(table.Rows.Count.ToString(CultureInfo.InvariantCulture)).Append('\n');
                foreach (var row in table.Rows)
                    text.Append(string.Join("\u0014", row)).Append('\n');
            }
            return text.ToString();
        }

        static byte[] Zip(string text)
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
            using (var entry = new StreamWriter(archive.CreateEntry("data").Open()))
                entry.Write(text);
            return zip.ToArray();
        }

        bool ViewAllSalesmen(string employeeId)
        {
            var salesman = Rows("salesmen.txt").FirstOrDefault(x => x[0] == employeeId);
            return salesman != null && salesman.Length > 4 && salesman[4].Split('|').Contains("ViewAllSalesmen=1");
        }

        string Parameters(string reportId) => Rows("parameters.txt").FirstOrDefault(x => x[0] == reportId)?[1];

        /// <summary>
        /// The report's name and description, then each value received, with the names of the
        /// records that ids point to and dates in place of ticks. No file for a report that is
        /// unknown or marked unavailable.
        /// </summary>
        byte[] Pdf(string reportId, string values)
        {
            var report = Table("reports.txt", "Report").FirstOrDefault(x => x[0] == reportId);
            if (report == null || report.Length > 3 && report[3] == "unavailable")
                return null;

            var types = (Parameters(reportId) ?? string.Empty).Split('|').Select(x => x.Split(',')).Where(x => x.Length > 1).ToDictionary(x => x[0], x => x[1]);
            var lines = new List<string> { report[1], report[2], string.Empty };
            foreach (var pair in values.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var split = pair.IndexOf('=');
                var name = split < 0 ? pair : pair.Substring(0, split);
                var value = split < 0 ? string.Empty : pair.Substring(split + 1);
                lines.Add(name + ": " + Shown(name, value, types.TryGetValue(name, out var type) ? type : null));
            }

            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var page = builder.AddPage(PageSize.A4);
            var y = 800.0;
            foreach (var line in lines)
            {
                page.AddText(new string(line.Select(x => x < 256 ? x : '?').ToArray()), y == 800 ? 16 : 12, new PdfPoint(50, y), font);
                y -= 20;
                if (y < 40)
                {
                    page = builder.AddPage(PageSize.A4);
                    y = 800;
                }
            }
            return builder.Build();
        }

        string Shown(string name, string value, string type)
        {
            if (type == "DateTime" && long.TryParse(value, out var ticks))
                return new DateTime(ticks).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (type == "Bool")
                return value == "1" ? "yes" : "no";

            var records = Records(name.ToLowerInvariant());
            if (records == null)
                return value;
            if (value.Length == 0 || value == "0")
                return "All";
            if (value == "-1")
                return "Totals";

            return value + " (" + string.Join(", ", value.Split(',').Select(id => records.FirstOrDefault(x => x[0] == id)?[1] ?? "unknown id " + id)) + ")";
        }

        List<string[]> Records(string name)
        {
            if (name.StartsWith("salesmanid"))
                return Rows("salesmen.txt");
            if (name.StartsWith("customerid"))
                return Table("clients.txt", "Client");
            if (name.StartsWith("productid"))
                return Table("products.txt", "Product");
            if (name.StartsWith("categoryid"))
                return Table("products.txt", "Category");
            if (name.StartsWith("reasonid"))
                return Table("products.txt", "Reason");
            if (name.StartsWith("vendorid"))
                return Table("products.txt", "Vendor");
            if (name.Contains("site"))
                return Table("products.txt", "InventorySites");
            return null;
        }
    }
}
