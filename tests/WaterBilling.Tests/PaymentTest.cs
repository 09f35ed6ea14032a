/*
 * Tests paying a bill. An account found on Instant Pay or the Search tab opens a popup asking
 * about a concern, then the payment page as an in-app web view, and Back from that page opens the
 * rating page. An account with no bill due pays an advance amount instead. A complaint raised in
 * the popup is registered before paying and shows in the bill history.
 */
using System;
using Xunit;

namespace WaterBilling.Tests
{
    public class PaymentTest : AppTest
    {
        /// <summary>
        /// Only the fixed start of the URL is compared, because the transaction number after WB
        /// changes.
        /// </summary>
        const string BillPage = "web: https://payments.example/Citizen/WaterBillPaymentMobile.aspx?id=HPSML0100001&transactionno=WB";

        void FindAsGuestAndPay(string account)
        {
            Start();
            Tap("button: Instant Pay");
            Tap("entry \"Online Account No.", account);
            Tap("button: Search");
            // The rupee icon of the found row starts the payment.
            Tap("ic_rupeelargegreen");
        }

        // From the concern popup of a bill that is due: Yes, a complaint, Pay.
        void RaiseComplaintAndPay()
        {
            Tap("button: Yes");
            Tap("Enter Complaint", "Meter reading is wrong");
            Tap("button: Pay");
            Assert.Contains("Your complaint has been registered", LastAlert);
            Assert.Contains(BillPage, Shown);
        }

        [Fact]
        public void PaysTheCurrentBillAndBackOpensTheRating()
        {
            FindAsGuestAndPay("HPSML0100001");
            Assert.Contains("Do you want to raise a concern?", Shown);
            Tap("button: No");
            Assert.Contains(BillPage, Shown);
            Tap("button: Back");
            Assert.Contains("Tap to select a rating", Shown);
        }

        [Fact]
        public void PaysInAdvanceOnlyANumericAmountWhenNoBillIsDue()
        {
            FindAsGuestAndPay("HPMND0200006");
            // Here Yes and Pay ask for an amount, which must be given and contain only digits, so
            // a letter O in place of a zero is refused.
            Tap("button: Yes");
            Tap("button: Pay");
            Assert.Contains(": Enter Amount [", LastAlert);
            Tap("Enter Amount", "5OO");
            Tap("button: Pay");
            Assert.Contains("Only digits are allowed", LastAlert);
            Tap("Enter Amount", "500");
            Tap("button: Pay");
            // The amount reaches the advance payment page as advanceamount.
            Assert.Matches(@"web: https://payments\.example/Citizen/WaterBillPaymentAdvance\.aspx\?id=HPMND0200006&transactionno=WB\d+&advanceamount=500", Shown);
        }

        [Fact]
        public void RaisesABillComplaintThenPaysAndTheComplaintIsInTheHistory()
        {
            FindAsGuestAndPay("HPSML0100001");
            RaiseComplaintAndPay();
            // Back opens the rating, Skip returns home, and the history row for the period holds
            // the complaint text.
            Tap("button: Back");
            Tap("button: Skip");
            Tap("ic_rupeelistgreen");
            Assert.Matches(@"Sep-2026 to Nov-2026 \|[^\n]*\| Meter reading is wrong \|", Shown);
        }

        [Fact]
        public void TheSearchTabPaysWithAComplaintForAnAccountSavedUnderAnotherMobile()
        {
            SignIn("9816000001");
            Phone.Do("tab 1");
            Tap("entry \"Online Account No.", "HPSML0100001");
            Tap("button: Search");
            // The account stays saved on the device after logout, so the Search tab of the second
            // mobile still lists it.
            Tap("toolbar: ic_logout1.png");
            Answer(true);
            SignIn("9816000002");
            Phone.Do("tab 1");
            Tap("ic_rupeelargegreen");
            RaiseComplaintAndPay();
        }

        [Fact]
        public void AComplaintMustBeGivenInLettersAndNumbers()
        {
            FindAsGuestAndPay("HPSML0100001");
            Tap("button: Yes");
            Tap("button: Pay");
            Assert.Contains("Please enter the complaint", LastAlert);
            Tap("Enter Complaint", "Bill too high!");
            Tap("button: Pay");
            Assert.Contains("Only letters, numbers and spaces are allowed in Complaint", LastAlert);
            Assert.DoesNotContain("web:", Shown);
        }

        [Fact]
        public void PaymentPageOfflineOpensNoPaymentUrl()
        {
            FindAsGuestAndPay("HPSML0100001");
            // Offline is set after the popup appears, so only the opening of the payment page is
            // affected.
            Environment.SetEnvironmentVariable("WATERBILLING_OFFLINE", "1");
            Tap("button: No");
            Assert.Contains("No internet connection", LastAlert);
            Assert.DoesNotContain("payments.example", Shown);
        }

        [Fact]
        public void RatesTheAppFromTheDashboard()
        {
            SignIn("9816000001");
            Tap("tap: Feedback");
            Assert.Contains("entry \"Enter Mobile Number\": 9816000001 (disabled)", Shown);
            // The first tappable element is the first star of the rating.
            Tap("tap:");
            Tap("Enter Feedback", "Easy to pay bills");
            Tap("button: Submit");
            Assert.Contains("Thank you! Your feedback has been saved.", LastAlert);
            Assert.Contains("tabs: [0 Dashboard]", Shown);
        }

        [Fact]
        public void ARatingNeedsAStarAValidMobileAndATextAndSkipGoesHome()
        {
            FindAsGuestAndPay("HPSML0100001");
            Tap("button: No");
            Tap("button: Back");
            // Submit checks the rating, then the mobile length, the mobile validity and the
            // feedback text, showing one message at a time.
            Tap("button: Submit");
            Assert.Contains("Please select a rating", LastAlert);
            Tap("tap:");
            Tap("Enter Mobile Number", "98160");
            Tap("button: Submit");
            Assert.Contains("Please enter a 10 digit mobile number", LastAlert);
            Tap("Enter Mobile Number", "5816000001");
            Tap("button: Submit");
            Assert.Contains("Please enter a valid mobile number", LastAlert);
            Tap("Enter Mobile Number", "9816000001");
            Tap("button: Submit");
            Assert.Contains("Enter Feedback / Suggestion", LastAlert);
            Tap("button: Skip");
            // Skip from the rating returns to the Instant Pay search page.
            Assert.Contains("button: Search", Shown);
        }
    }
}
