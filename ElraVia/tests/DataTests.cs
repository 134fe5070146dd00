/*
 * Drives DataAccess, Config and Logger against files in the temporary folder, then checks the
 * shared static lists and saved settings. DataFile builds a data file from readable rows, and the
 * load test runs under a comma-decimal locale. The other tests cover the extra-property helpers, a
 * zip round trip, saved settings, data removal and log roll-over. All of these classes keep their
 * state in statics, so each test sees what earlier tests left behind.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ElraVia.Classes;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace ElraVia.Tests
{
    public class DataTests
    {
        static string DataFile(params string[] lines)
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, lines.Select(x => x.Replace('|', '\u0014')));
            return file;
        }

        [Fact]
        public void LoadDataReadsEveryTableAndDropsBadRows()
        {
            // Each table opens with its name line, and some tables follow it with a row count. Bad
            // rows are mixed in: the salesman with 'no' as a flag, the product with id 'x' and the
            // client row with only three fields must all be dropped.
            var file = DataFile(
                "Salesmen", "1|Ann|R1|ann@mail.example|pw|0|3|555", "2|Bad|R2|b@mail.example|pw|no|3|555",
                "Reason", "1|Damaged",
                "Category", "2", "10|Juices|0", "11|Cold juices|x",
                "Product", "2", "5|Tea", "x|Broken",
                "Vendor", "1", "3|Fresh Farms|V-3||||true|12.5",
                "InventorySites", "1", "4|Main|W-1|False|51.5|-0.25",
                "Lot", "1", "5|2026-12-01|L-1",
                "Client", "2", "1|Shop|Addr|1|||||C1|10.5|2", "2|Short|Addr",
                "ReportCategoryReport", "1|7|100",
                "ReportCategory", "7|Sales|0",
                "Report", "100|Summary|Desc", "101|Loose|No category");
            // The phone's locale writes decimals with a comma; the server's data does not.
            var deviceLocale = typeof(CultureInfo).GetField("s_userDefaultCulture", BindingFlags.NonPublic | BindingFlags.Static);
            // The test puts de-DE, which uses a comma as its decimal separator, in place of the
            // user default culture, so 12.5 and -0.25 come out right only if they are parsed
            // culture-invariantly.
            var previous = deviceLocale.GetValue(null);
            deviceLocale.SetValue(null, new CultureInfo("de-DE"));
            try
            {
                // Loading twice checks that a reload replaces each list instead of adding to it;
                // otherwise the single-element asserts would fail.
                DataAccess.LoadData(file);
                DataAccess.LoadData(file);
            }
            finally
            {
                // Restored in finally, so a failed load cannot leave the locale changed for later
                // tests.
                deviceLocale.SetValue(null, previous);
            }

            Assert.Equal(new[] { "Ann" }, Salesman.List.Select(x => x.Name));
            Assert.Equal(new[] { "Damaged" }, Reason.Reasons.Select(x => x.Description));
            // Both categories are kept: the row whose parent is 'x' loads with ParentId 0 and is
            // not dropped.
            Assert.Equal(new[] { 0, 0 }, Category.Categories.Select(x => x.ParentId));
            Assert.Equal(new[] { "Tea" }, Product.Products.Select(x => x.Name));
            var vendor = Assert.Single(Vendor.VendorList);
            // The vendor row leaves three fields empty after its original id; 'true' becomes
            // IsActive and 12.5 becomes OpenBalance.
            Assert.True(vendor.Name == "Fresh Farms" && vendor.IsActive && vendor.OpenBalance == 12.5m);
            var site = Assert.Single(InventorySite.InventorySiteList);
            Assert.True(site.Name == "Main" && site.Latitude == 51.5m && site.Longitude == -0.25m);
            var client = Assert.Single(Client.Clients);
            // The first client row gives OpenBalance 10.5 and CategoryId 2 from its last field;
            // the second row has too few fields and is dropped.
            Assert.True(client.ClientName == "Shop" && client.OpenBalance == 10.5 && client.CategoryId == 2);
            Assert.Equal("Sales", Assert.Single(ReportCategory.ReportCategories).Name);
            // Report 100 gets category 7 through the link row '1|7|100'; report 101 has no link,
            // so its CategoryId stays null.
            Assert.Equal(new int?[] { 7, null }, Report.ReportsList.Select(x => x.CategoryId));
        }

        [Fact]
        public void LoadDataFailsOnACustomerCountThatIsNoNumber()
        {
            // A row count that is not a number stops the whole load with FormatException, unlike a
            // bad row, which is only skipped.
            Assert.Throws<FormatException>(() => DataAccess.LoadData(DataFile("Client", "many", "1|Shop")));
        }

        [Fact]
        public void ClientExtraPropertiesKeepPairsOnly()
        {
            var client = new Client();
            // A new client has an empty ExtraProperties, not null, because Assert.Empty fails on
            // null.
            Assert.Empty(client.ExtraProperties);
            // The entry 'broken' has no '=' and is left out; the other pairs keep their order and
            // are split at '=' into key and value.
            client.ExtraPropertiesAsString = "route=north|broken|day=monday";
            client.NonVisibleExtraPropertiesAsString = "credit=500";

            Assert.Equal(new[] { Tuple.Create("route", "north"), Tuple.Create("day", "monday") }, client.ExtraProperties);
            Assert.Equal(Tuple.Create("credit", "500"), Assert.Single(client.NonVisibleExtraProperties));
        }

        [Fact]
        public void ExtraPropertyHelpersSetAddAndRemoveKeys()
        {
            // SyncSingleUDF replaces the value of an existing key in place, or appends 'key=' with
            // an empty value when the value is null; RemoveSingleUDF leaves the string unchanged
            // when the key is missing.
            Assert.Equal("a=1|b=5", DataAccess.SyncSingleUDF("b", "5", "a=1|b=2"));
            Assert.Equal("a=1|c=", DataAccess.SyncSingleUDF("c", null, "a=1"));
            Assert.Equal("b=2", DataAccess.RemoveSingleUDF("a", "a=1|b=2"));
            Assert.Equal("b=2", DataAccess.RemoveSingleUDF("c", "b=2"));
            // Only the part between the first and second '=' becomes the value, so 'k=a=b' gives
            // 'a'; an entry with no '=' throws IndexOutOfRangeException.
            Assert.Equal("a", DataAccess.ExplodeExtraProperties("k=a=b").Single().Value);
            Assert.Throws<IndexOutOfRangeException>(() => DataAccess.ExplodeExtraProperties("novalue"));
        }

        [Fact]
        public void ZipFileAndUnzipFileRoundTrip()
        {
            var source = Path.GetTempFileName();
            // The text is 23,890 characters long (18,890 digits and 5,000 ';'), which is larger
            // than the 10240 passed to ZipFile.
            File.WriteAllText(source, string.Concat(Enumerable.Range(0, 5000).Select(x => x + ";")));
            var zip = Path.GetTempFileName();
            var target = Path.GetTempFileName();

            DataAccess.ZipFile(source, zip, 6, 10240);
            DataAccess.UnzipFile(zip, target);

            Assert.Equal(File.ReadAllText(source), File.ReadAllText(target));
            // A missing source gives FileNotFoundException, and unzipping a file that is not a zip
            // gives SharpZipLib's ZipException.
            Assert.Throws<FileNotFoundException>(() => DataAccess.ZipFile(source + ".missing", zip, 6, 10240));
            Assert.Throws<ZipException>(() => DataAccess.UnzipFile(source, target));
        }

        [Fact]
        public void ConfigSettingsAreSavedOnlyWhenEveryPieceParses()
        {
            Config.Initialize();
            Config.SetConfigSettings("CanSelectSalesmanKey=1|RoundKey=3|LanKey=lan.example|SSIDKey=");
            // The failing calls come after the good one. The asserts after the reload show that
            // neither a bad number nor a piece without '=' overwrote the saved RoundKey of 3.
            Assert.Throws<FormatException>(() => Config.SetConfigSettings("RoundKey=x"));
            Assert.Throws<IndexOutOfRangeException>(() => Config.SetConfigSettings("RoundKey"));

            // Initialize reads back what was saved, so the asserts check the stored settings and
            // not just the values in memory.
            Config.Initialize();

            Assert.True(Config.CanSelectSalesman);
            Assert.Equal(3, Config.Round);
            Assert.Equal("lan.example", Config.LanAddress);
        }
    

        [Fact]
        public void RemoveAllDataDeletesTheStoredFilesAndTheirLists()
        {
            Directory.CreateDirectory(Config.DataPath);
            File.WriteAllLines(Config.ProductStoreFile, new[] { "Product", "1", "7\u0014Tea" });
            File.WriteAllLines(Config.ClientStoreFile, new[] { "Client", "1", "1\u0014Shop\u0014Addr\u00141\u0014\u0014\u0014\u0014\u0014C1\u00140\u00142" });
            DataAccess.Initialize();
            Assert.NotEmpty(Product.Products);
            Assert.NotEmpty(Client.Clients);

            DataAccess.RemoveAllData();

            Assert.False(File.Exists(Config.ProductStoreFile) || File.Exists(Config.ClientStoreFile));
            Assert.Empty(Product.Products);
            Assert.Empty(Client.Clients);
        }

        [Fact]
        public void LoggerStartsANewLogWhenTheLogIsLarge()
        {
            Directory.CreateDirectory(Config.DataPath);
            // One byte over MaxLogSize (1024 * 1024), so the next write rolls the log over.
            File.WriteAllText(Config.LogFile, new string('x', 1024 * 1024 + 1));

            Logger.CreateLog("after the roll-over");

            // The old log moves whole to LogFilePrevious, and the new log ends with the new
            // timestamped line.
            Assert.Equal(1024 * 1024 + 1, new FileInfo(Config.LogFilePrevious).Length);
            Assert.EndsWith(" after the roll-over" + Environment.NewLine, File.ReadAllText(Config.LogFile));
        }
    }
}
