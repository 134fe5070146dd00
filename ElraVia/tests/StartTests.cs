using System;
using System.Collections;
using System.IO;
using System.Linq;
using ElraVia.Pages;
using Xamarin.Forms;
using Xunit;

namespace ElraVia.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLoginPageWithSettingsAndStoredDataLoaded()
        {
            Directory.CreateDirectory(Config.DataPath);
            // A product table in the store file's format: header, row count, then one row whose
            // columns are split by character 20. It is deleted right after Start so other tests do
            // not load it.
            File.WriteAllLines(Config.ProductStoreFile, new[] { "Product", "1", "7\u0014Stored tea" });

            var screen = new Phone.Phone().Start();
            File.Delete(Config.ProductStoreFile);

            Assert.Equal(new[] { "== Login", "Entry Enter your username: ", "Entry Enter your password: ", "[Sign Up]", "[LOGIN]", "(toolbar) Menu" },
                screen.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
            Assert.Contains(Product.Products, x => x.Name == "Stored tea");
            Assert.False(string.IsNullOrEmpty(Config.DeviceId));
        }

        [Fact]
        public void BackFromLoginShowsTheMainPageCounter()
        {
            var phone = new Phone.Phone();
            phone.Start();

            Assert.Contains("[Click Me]", phone.Do("back"));
            // The second tap finds the button by part of its new text. The first click changed the
            // text, so the name Click Me no longer matches.
            Assert.Contains("[You clicked 2 times.]", phone.Do("tap Click Me", "tap You clicked"));
        }

        [Fact]
        public void ConfigurationPopupSavesServerAndPort()
        {
            var phone = new Phone.Phone();
            phone.Start();

            // The port 12a is rejected with an alert, which must be answered before any other
            // command. The popup stays open until Set Values gets a valid number.
            var screen = phone.Do("tap Menu", "answer Configuration", "set Server localhost", "set Port 12a", "tap Set Values");
            Assert.Contains("Port is not a valid number", screen);
            Assert.DoesNotContain("-- popup --", phone.Do("answer OK", "set Port 4321", "tap Set Values"));

            // A fresh Phone and App must read back the values the popup saved.
            phone = new Phone.Phone();
            phone.Start();
            screen = phone.Do("tap Menu", "answer Configuration");
            Assert.Contains("Server: localhost", screen);
            Assert.Contains("Port: 4321", screen);

            // Closing the popup by tapping outside also checks the values: a bad port raises the
            // alert, and a valid one lets the popup close.
            Assert.Contains("-- popup --", phone.Do("set Port 12a", "outside", "answer OK"));
            Assert.DoesNotContain("-- popup --", phone.Do("set Port 4321", "set Server 2", "outside"));
            // After Server was saved as 2, the next start has to end up with this gateway host.
            new Phone.Phone().Start();
            Assert.Equal("demo.syncserver.example", Config.IPAddressGateway);
        }

        [Fact]
        public void SendLogComposesAMailWithTheSettingsAndTheLog()
        {
            var phone = new Phone.Phone();
            phone.Start();
            // The composed mail is expected as a file in an Outbox folder under the user's home.
            // Cancel in the menu must leave that folder empty.
            var outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Outbox");
            Directory.CreateDirectory(outbox);

            phone.Do("tap Menu", "answer Cancel");
            Assert.Empty(Directory.GetFiles(outbox));
            phone.Do("tap Menu", "answer Send Log");

            var mail = File.ReadAllText(Assert.Single(Directory.GetFiles(outbox)));
            Assert.Contains("To: iphonelog@reports.example", mail);
            Assert.Contains("Subject: Elmetro iphone log for iphone", mail);
            Assert.Contains("DeviceId=" + Config.DeviceId, mail);
            Assert.Contains("IOS Main Menu Send Log", mail);
        }

        [Fact]
        public void AlternateScreensOpenWhenCreated()
        {
            new Phone.Phone().Start();

            var menu = new LoginSideMenu();
            // The side menu must list exactly these two entries, in this order.
            Assert.Equal(new[] { "Configuration", "Send Log" }, ((IEnumerable)menu.FindByName<ListView>("listView").ItemsSource).Cast<TextCell>().Select(x => x.Text));
            var configuration = new ConfigurationPage();
            Assert.Equal(2, ((IList)configuration.FindByName<ListView>("listView").ItemsSource).Count);
            Assert.Equal("Categories", new CategoriesPage(0).Title);
        }
    }
}
