/*
 * End-to-end tests that drive a Phone through text commands against the report server of the
 * tests, then read back screens, stored lists and generated PDFs. Phones.Started points Config at
 * that server, and Phones.LoggedIn adds a login that must land on the categories screen. PdfText
 * finds the path the PDF page's web view shows and extracts its words with PdfPig, so report
 * contents can be checked as text.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UglyToad.PdfPig;
using Xunit;

namespace ElraVia.Tests
{
    public class ServerTests
    {
        /// <summary>
        /// The words of the PDF that the screen's web view shows, joined by spaces.
        /// </summary>
        internal static string PdfText(string screen)
        {
            // Exactly one screen line must start with 'WebView: ', since Single throws otherwise;
            // the rest of that line, trimmed, is the path of the PDF.
            var path = screen.Split('\n').Single(x => x.StartsWith("WebView: ")).Substring("WebView: ".Length).Trim();
            using (var pdf = PdfDocument.Open(path))
                return string.Join(" ", pdf.GetPages().SelectMany(x => x.GetWords()).Select(x => x.Text));
        }

        [Fact]
        public void LoginChecksTheUserThenDownloadsTheDataAndOpensTheCategories()
        {
            var phone = Phones.Started();
            // Set to false first, so the assert after login shows that the login download turned
            // it on.
            Config.ViewAllSalesmen = false;

            Assert.Contains("Username Required", phone.Do("tap LOGIN"));
            Assert.Contains("Invalid Username or Password", phone.Do("type username john", "type password 12345", "tap LOGIN"));
            // 'answer OK' dismisses the error alert before the password is retyped; only the
            // correct password opens the categories.
            Assert.StartsWith("== Categories", phone.Do("answer OK", "type password 1234", "tap LOGIN"));

            Assert.Equal(3, Employee.Employees.Count);
            Assert.Equal(3, Client.Clients.Count());
            Assert.Equal(3, Product.Products.Count);
            Assert.Equal(10, Report.ReportsList.Count);
            Assert.Equal(1, Config.VendorId);
            Assert.True(Config.ViewAllSalesmen);
            // The available-reports call with 2 succeeds and clears ViewAllSalesmen again after
            // the login had set it.
            Assert.True(Commands.ExecuteAvailableReportsCommand(2));
            Assert.False(Config.ViewAllSalesmen);
        }

        [Fact]
        public void LoginWithTheServerStoppedShowsTheConnectionAlert()
        {
            var phone = Phones.Started();
            // A listener is started and stopped only to get a free port that then has no server
            // behind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Config.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Assert.Contains("Error openning connection.", phone.Do("type username john", "type password 1234", "tap LOGIN"));
        }

        [Fact]
        public void CategoriesListActiveCategoriesThenReports()
        {
            var phone = Phones.LoggedIn();
            var screen = phone.Screen();
            // Carriage returns are removed so the expected lines match under any newline style;
            // the Archive category must not be listed.
            Assert.Contains("1. Sales (icon)\n2. Inventory (icon)\n3. Administration (icon)\n", screen.Replace("\r", ""));
            Assert.DoesNotContain("Archive", screen);

            Assert.Contains("== Sales\n1. Customers (icon)\n2. Salesman Summary", phone.Do("tap Sales").Replace("\r", ""));
            Assert.Contains("1. Customer Visits", phone.Do("tap Customers"));
            Assert.StartsWith("== Sales", phone.Do("back"));
        }

        [Fact]
        public void ReportsOpenWithOneCellPerParameterFilledFromTheData()
        {
            var phone = Phones.LoggedIn();

            var screen = phone.Do("tap Sales", "tap Salesman Summary");
            // The star marks the preselected item: Totals in this report, and 'All Categories' in
            // the next one.
            Assert.Contains("Salesman: *Totals, All Salesmen, John Smith, Peter Brown", screen);
            // Date parameters default to today, shown as yyyy-MM-dd, and bool parameters default
            // to off.
            Assert.Contains("FromDate: " + DateTime.Today.ToString("yyyy-MM-dd"), screen);
            Assert.Contains("Detailed: off", screen);
            Assert.Contains("Category: Totals, *All Categories, Juices, Water", phone.Do("back", "tap Customer Balances"));

            screen = phone.Do("back", "back", "tap Administration", "tap Selections");
            Assert.Contains("Customer: *All Customers, Corner Shop, Main Street Market, Harbour Deli", screen);
            // Only the presence of the Main Site cell is checked, not its value.
            Assert.Contains("Main Site: ", phone.Do("back", "back", "tap Inventory", "tap Product Movement"));
        }

        [Fact]
        public void GeneratePdfSendsTheValuesAndOpensTheComputedPdf()
        {
            var phone = Phones.LoggedIn();

            var screen = phone.Do("tap Sales", "tap Salesman Summary", "pick Salesman John Smith", "set FromDate 2026-12-01", "set Detailed on", "tap Generate PDF");
            Assert.StartsWith("== PDF", screen);
            var pdf = PdfText(screen);
            Assert.Contains("Salesman Summary", pdf);
            // The PDF repeats each value the app sent, with the name of the picked item, so this
            // checks the salesman id and the date that went over the wire.
            Assert.Contains("SalesmanId: 1 (John Smith) FromDate: 2026-12-01", pdf);
            Assert.Contains("Detailed: yes", pdf);

            // A Top value that is not an integer is rejected with a type alert.
            Assert.Contains("Parameter Top must be of type Integer", phone.Do("back", "back", "back", "tap Inventory", "tap Product Movement", "set Top 12a", "tap Generate PDF"));
            // Each alert is dismissed with 'answer OK' before the next step; Stock Forecast shows
            // the could-not-load alert, while Stock on Hand in the same category opens a PDF.
            Assert.Contains("Report Stock Forecast could not be load", phone.Do("answer OK", "back", "tap Stock Forecast", "tap Generate PDF"));
            Assert.Contains("Stock on Hand", PdfText(phone.Do("answer OK", "back", "tap Stock on Hand", "tap Generate PDF")));
            // With its role picker left at the default, Payments sends SalesmanRoleId 0, the id of
            // the 'All' entry.
            Assert.Contains("SalesmanRoleId: 0", PdfText(phone.Do("back", "back", "tap Payments", "tap Generate PDF")));
        }

        [Fact]
        public void EmployeesAndAuthorizationCalls()
        {
            Phones.Started();
            // Cleared first so only the refresh below can set it; the flag is polled for up to 5
            // seconds, so it need not be set when RefreshAuthorization returns.
            Config.AuthorizationFailed = false;

            Commands.ExecuteEmployeesCommand();
            DataAccess.RefreshAuthorization();

            Assert.Equal(3, Employee.Employees.Single(x => x.Name == "Maria Lopez").Roles);
            Assert.True(SpinWait.SpinUntil(() => Config.AuthorizationFailed, 5000));
        }

        [Fact]
        public void MultiPickersSendEveryItemWhenAllIsSelected()
        {
            var phone = Phones.LoggedIn();

            var screen = phone.Do("tap Administration", "tap Selections");
            Assert.Contains("Open", screen);
            // The OrderStatus picker lists Open but not Cancelled.
            Assert.DoesNotContain("Cancelled", screen);

            var pdf = PdfText(phone.Do("tap Generate PDF"));
            // With 'All' selected, each multi-picker sends every item: customers and order
            // statuses as ids, payment methods by their names.
            Assert.Contains("CustomerIds: 1,2,3 (Corner Shop, Main Street Market, Harbour Deli)", pdf);
            Assert.Contains("MethodofPaymentIds: Cash,Check,CreditCard", pdf);
            Assert.Contains("OrderStatusIds: 1,2,3", pdf);
        }
    }
}
