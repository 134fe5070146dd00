// Starts the report server stand-in on 127.0.0.1; the port is the first argument (9999 if none).
using System;
using System.Globalization;
using System.IO;
using System.Threading;

var port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 9999;
using var server = new ReportServer.Server(port, Path.Combine(AppContext.BaseDirectory, "data"));
Console.WriteLine("Report server listening on 127.0.0.1:" + server.Port + " (Ctrl+C stops it)");
Thread.Sleep(Timeout.Infinite);
