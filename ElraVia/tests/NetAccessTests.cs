/*
 * Tests the NetAccess wire format and the Commands that use it, each against a Loopback server
 * that sends a fixed reply and records the lines the app writes. The constructor starts a Phone
 * before each test, so the app's statics are set up first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ElraVia.Tests
{
    public class NetAccessTests
    {
        public NetAccessTests()
        {
            new Phone.Phone().Start();
        }

        [Fact]
        public void StringsAndFilesAreFramedByLines()
        {
            // The reply is a UTF-8 line, then a file of length 5 holding 'hello', then a zero
            // length, which ReceiveFile answers by writing nothing.
            var server = new Loopback("größe\n5\nhello0\n");
            var file = Path.GetTempFileName();
            var none = file + ".none";
            using (var net = new NetAccess())
            {
                net.OpenConnection();
                net.WriteStringToNetwork("HELO");
                net.WriteStringToNetwork("dévice=1");

                Assert.Equal("größe", net.ReadStringFromNetwork());
                Assert.Equal(5, net.ReceiveFile(file));
                Assert.Equal(0, net.ReceiveFile(none));
            }

            Assert.Equal("hello", File.ReadAllText(file));
            Assert.False(File.Exists(none));
            // Received holds only what the app wrote: both lines decoded from UTF-8, with their
            // '\n' removed.
            Assert.Equal(new[] { "HELO", "dévice=1" }, server.Received);
        }

        [Fact]
        public void OpenConnectionToNoServerThrowsConnectionException()
        {
            new Loopback(string.Empty);
            // Switches to port 1, or to 2 if the Loopback happened to get 1, where no server is
            // expected to listen, so Connect fails.
            Config.Port = Config.Port == 1 ? 2 : 1;
            Assert.Throws<ConnectionException>(() => new NetAccess().OpenConnection());
        }

        [Fact]
        public void ReportParametersKeepThreePartEntriesOfKnownTypes()
        {
            // Of the five entries, 'Kind' has the unknown type Money and 'From' lacks a third
            // part, so only three are kept; the empty description of 'Name' still counts as a
            // part.
            var server = new Loopback("Top,Int,How many|Kind,Money,x|From,DateTime|Name,String,|On,Bool,yes\n");

            var parameters = Commands.ExecuteReportParametersCommand(4);

            Assert.Equal(new[] { "Top", "Name", "On" }, parameters.Select(x => x.Item1));
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(bool) }, parameters.Select(x => x.Item2));
            // The two lines sent before the command are skipped here; 'Goodbye' ends the session.
            Assert.Equal(new[] { "ReportParametersCommand", "4", "Goodbye" }, server.Received.Skip(2));
        }

        [Fact]
        public void ReportValuesSendBoolsAsDigitsAndDatesAsTicks()
        {
            var server = new Loopback("0\n");
            var day = new DateTime(2026, 12, 1);

            var pdf = Commands.ExecuteGetPdfReportCommand(7, new List<Tuple<string, object>>
            {
                Tuple.Create("On", (object)true), Tuple.Create("Off", (object)false), Tuple.Create("Day", (object)day), Tuple.Create("Top", (object)5),
            });

            Assert.Equal(string.Empty, pdf);
            Assert.Equal("On=1|Off=0|Day=" + day.Ticks + "|Top=5", server.Received[4]);
        }
    }
}
