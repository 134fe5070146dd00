/*
 * Two phone-driven checks in a logged-in session: the icon beside a report opens an alert with its
 * description, and a text parameter whose value contains a space reaches the report whole.
 */
using Xunit;

namespace ElraVia.Tests
{
    public class SlipTests
    {
        [Fact]
        public void ReportIconShowsTheReportDescription()
        {
            var phone = Phones.LoggedIn();

            var screen = phone.Do("tap Sales", "icon Salesman Summary");

            Assert.Contains("-- alert: Description --", screen);
            Assert.Contains("Sales of each salesman between two dates", screen);
        }

        [Fact]
        public void TextParameterWithAMultiWordNameIsSent()
        {
            var phone = Phones.LoggedIn();

            var screen = phone.Do("tap Sales", "tap Customer Notes", "set CustomerName corner shop", "tap Generate PDF");

            Assert.Contains("CustomerName: corner shop", ServerTests.PdfText(screen));
        }
    }
}
