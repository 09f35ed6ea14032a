/*
 * Checks the Dashboard tab. Accounts found as a guest or through the Search tab appear under the
 * signed-in mobile, stay listed after an offline restart and can be deleted, and each row opens
 * its history, bill and receipt. Phone.Opened records the URLs handed outside the app, while a
 * "web:" line is the in-app document viewer. Offline toggles the process-wide offline variable,
 * and Tree walks the element tree for properties the text render leaves out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace WaterBilling.Tests
{
    public class DashboardTest : AppTest
    {
        /// <summary>
        /// Only the report path is shared: each screen puts its own host in front of it and appends
        /// access parameters.
        /// </summary>
        const string BillReport = "Citizen/Reports/rptWaterBillreport.aspx?&PeriodId=2609&OnlineAccountNumber=";

        // Signed in: the Search tab finds the account (and links it to the mobile), Close, back to the Dashboard.
        void Link(string account)
        {
            // Tab 1 is Search, where a found account is saved and linked, and tab 0 returns to the
            // Dashboard.
            Phone.Do("tab 1");
            Tap("entry \"Online Account No.\"", account);
            Tap("button: Search");
            Tap("button: Close");
            Phone.Do("tab 0");
        }

        static void Offline(bool offline) => Environment.SetEnvironmentVariable("WATERBILLING_OFFLINE", offline ? "1" : null);

        /// <summary>
        /// Yields the element first, then its logical descendants depth first.
        /// </summary>
        static IEnumerable<Element> Tree(Element e) => e.LogicalChildren.SelectMany(Tree).Prepend(e);

        [Fact]
        public void DashboardListsGuestAndSearchedAccountsRefreshesAndKeepsThemOffline()
        {
            Start();
            // A guest Instant Pay search saves the account on the device, and after sign-in the
            // account is listed under the mobile.
            Tap("button: Instant Pay");
            Tap("entry \"Online Account No.\"", "HPSML0100002");
            Tap("button: Search");
            SignIn("9816000001");
            Assert.Contains("Accounts linked to mobile number 9816000001", Shown);
            Assert.Contains("row: HPSML0100002 | Sunita Devi | Set No. 4, Sanjauli, Shimla | Pay | Bill | Receipt | History | Clear", Shown);
            Assert.Contains("image button: downloadgrey.png (disabled)", Shown);

            Link("HPSML0100001");
            // Refresh reloads the list and stays on the Dashboard tab, and a bill that is due
            // shows as a pay button with its amount and period.
            Tap("refresh.png");
            Assert.Contains("tabs: [0 Dashboard]", Shown);
            Assert.Contains("row: HPSML0100001 | Ram Lal Sharma", Shown);
            Assert.Contains("button: Rs. 620.00 due by 31/12/2026 for Sep-2026 to Nov-2026. Pay now", Shown);
            Assert.Contains("image button: ic_receiptgrey.png (disabled)", Shown);

            // Restarting offline reads both rows from the data folder, which this test keeps.
            Offline(true);
            Start();
            Assert.Contains("row: HPSML0100001", Shown);
            Assert.Contains("row: HPSML0100002", Shown);
        }

        [Fact]
        public void DeleteUnlinksTheAccountOnlyAfterYes()
        {
            SignIn("9816000001");
            Link("HPSML0100001");
            Tap("ic_delete.png");
            Assert.Contains("Do you want to remove account number  HPSML0100001 from this device?", Shown);
            // No leaves the row in place, and only Yes removes it.
            Answer(false);
            Assert.Contains("row: HPSML0100001", Shown);

            Tap("ic_delete.png");
            Answer(true);
            Assert.Equal("! Water Bills: Account removed successfully. [Close]", LastAlert);
            Assert.Contains("tabs: [0 Dashboard]", Shown);
            Assert.Contains("No account is linked to mobile number 9816000001", Shown);
        }

        [Fact]
        public void DeleteOfACachedRowNotLinkedToThisMobileShowsTheServiceAnswer()
        {
            SignIn("9816000001");
            Link("HPSML0100001");
            Tap("ic_logout1.png");
            Answer(true);
            // Signing in offline keeps the row cached on the device. The delete then reaches the
            // service for a mobile that the account is not linked to, and the row stays.
            Offline(true);
            SignIn("9418000007");
            Offline(false);
            Tap("ic_delete.png");
            Answer(true);
            Assert.Equal("! Water Bills: This account is not linked with this mobile number [Close]", LastAlert);
            Assert.Contains("row: HPSML0100001", Shown);
        }

        [Fact]
        public void HistoryShowsBillsStatusComplaintsAndOpensTheBill()
        {
            SignIn("9816000001");
            Link("HPSML0100003");
            Tap("ic_rupeelistgreen.png");
            Assert.Contains("Account Number\nHPSML0100003", Shown);
            Assert.Contains("row: Bill Period | Sep-2026 to Nov-2026 | Bill Amount | 310.00 | Bill Status | Not Paid | Due Date | 31/12/2026", Shown);
            Assert.Contains("Complaint Description :    | Meter reading is higher than the actual use", Shown);
            Assert.Contains("Departmental Response :    | Meter checked on 28/09/2026, the reading is correct", Shown);
            // Two bills are due, each with its own Pay Bill button, and no bill offers View
            // Receipt.
            Assert.Equal(2, Shown.Split('\n').Count(l => l.EndsWith("button: Pay Bill")));
            Assert.DoesNotContain("View Receipt", Shown);
            // The status labels are found by their text through the element tree, because colors
            // are not rendered: unpaid shows in bright red and counter-paid in dark red.
            var status = Tree(Application.Current.MainPage).OfType<Label>().Where(l => l.Text != null && l.Text.Contains("Paid")).ToList();
            Assert.Equal(Color.FromHex("#F30000"), status.First(l => l.Text == "Not Paid").TextColor);
            Assert.Equal(Color.FromHex("#800000"), status.First(l => l.Text == "Paid(Counter)").TextColor);

            // The first Download shows the URL-encoded report in the in-app viewer, and the
            // viewer's Download opens the report URL itself.
            Tap("button: Download Bill");
            Assert.Contains("web: https://docs.google.com/viewer?url=https%3a%2f%2fportal.example%2fCitizen%2fReports%2frptWaterBillreport.aspx%3f%26PeriodId%3d2609%26OnlineAccountNumber%3dHPSML0100003", Shown);
            Tap("button: Download");
            Assert.Equal("https://portal.example/" + BillReport + "HPSML0100003&cAccessID=YOUR_ACCESS_ID&cAccessKey=YOUR_ACCESS_KEY", Phone.Opened.Last());
        }

        [Fact]
        public void BillOfARowOpensItsReportFromInstantPayDashboardAndSearch()
        {
            Start();
            Tap("button: Instant Pay");
            Tap("entry \"Online Account No.\"", "HPSML0100003");
            Tap("button: Search");
            Tap("button: Close");
            Tap("downloadgreen.png");
            // As a guest, the report opens straight from the row, using the guest screen's host
            // and access values.
            Assert.Equal("https://waterportal.example/" + BillReport + "HPSML0100003&cAccessID=ACCESS_ID_PLACEHOLDER&cAccessKey=ACCESS_KEY_PLACEHOLDER", Phone.Opened.Last());

            SignIn("9816000001");
            Tap("downloadgreen.png");
            string url = "https://waterbills.example/" + BillReport + "HPSML0100003&cAccessID=YOUR_ACCESS_ID&cAccessKey=YOUR_ACCESS_KEY";
            Assert.Equal(url, Phone.Opened.Last());

            Phone.Do("tab 1");
            Tap("downloadgreen.png");
            // On the Search tab, the row's bill goes through the viewer first, with embedded=true,
            // and then opens the same URL as on the Dashboard.
            Assert.Contains("web: https://docs.google.com/viewer?url=" + System.Web.HttpUtility.UrlEncode(url) + "&embedded=true", Shown);
            Tap("button: Download");
            Assert.Equal(url, Phone.Opened.Last());
        }

        [Fact]
        public void ReceiptsOfTheRowsPeriodListAndOpenTheReceiptReport()
        {
            SignIn("9816000001");
            Link("HPSML0100001");
            Link("HPSML0100002");
            // Tap takes the first green receipt icon on the screen, which here belongs to
            // HPSML0100002.
            Tap("ic_receiptgreen.png");
            Assert.Contains("Payment Details\nHPSML0100002", Shown);
            Assert.Contains("Receipt Number | RC2609000002 | Name | Sunita Devi | Amount | 340.00 | Amount Paid | 340.00 | Period | Sep-2026 to Nov-2026 | Bank Transaction Number | PUNB2612040038 | Date Of Payment | 04/12/2026", Shown);
            Tap("button: Download");
            Assert.Contains("rptWaterBillReceiptM.aspx%3f%26PeriodId%3d2609%26OnlineAccountNumber%3dHPSML0100002", Shown);
            Tap("button: Download");
            Assert.Equal("https://billing-portal.example/Citizen/Reports/rptWaterBillReceiptM.aspx?&PeriodId=2609&OnlineAccountNumber=HPSML0100002&cAccessID=ACCESS_ID_PLACEHOLDER&cAccessKey=ACCESS_KEY_PLACEHOLDER", Phone.Opened.Last());

            // The first history icon now leads to HPSML0100001, whose View Receipt shows the
            // receipt of an earlier period.
            Tap("button: Back");
            Tap("ic_rupeelistgreen.png");
            Tap("button: View Receipt");
            Assert.Contains("Payment Details\nHPSML0100001", Shown);
            Assert.Contains("Receipt Number | RC2606000001", Shown);
            Assert.Contains("Period | Jun-2026 to Aug-2026 | Bank Transaction Number | HDFC2609112290", Shown);
        }

        [Fact]
        public void OfflineReceiptsAndHistoryShowOnlyWhatWasFetchedBefore()
        {
            SignIn("9816000001");
            Link("HPSML0100002");
            Offline(true);
            // Nothing has been fetched yet, so offline the receipt tap gives the no internet alert
            // and then the no receipt found alert.
            Tap("ic_receiptgreen.png");
            Assert.Contains("! Water Bills: No internet connection. Please connect to the internet and try again. [Close]", Phone.Log);
            Assert.Equal("! Water Bills: No payment receipt found for account number HPSML0100002 [Close]", LastAlert);
            Tap("ic_rupeelistgreen.png");
            // History offline ends in the same no receipt alert, which makes two, and the app
            // stays on the Dashboard.
            Assert.Equal(2, Phone.Log.Count(l => l == "! Water Bills: No payment receipt found for account number HPSML0100002 [Close]"));
            Assert.Contains("tabs: [0 Dashboard]", Shown);

            Offline(false);
            // Opening the receipt and the history once while online stores them, and offline they
            // are then shown from that store.
            Tap("ic_receiptgreen.png");
            Tap("ic_home.png");
            Tap("ic_rupeelistgreen.png");
            Tap("ic_home.png");
            Offline(true);
            Tap("ic_receiptgreen.png");
            Assert.Contains("Receipt Number | RC2609000002", Shown);
            Tap("ic_home.png");
            Tap("ic_rupeelistgreen.png");
            Assert.Contains("row: Bill Period | Sep-2026 to Nov-2026 | Bill Amount | 340.00 | Bill Status | Paid(Online-Web-Portal)", Shown);
        }
    }
}
