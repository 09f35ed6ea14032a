/*
 * Tests account search on the signed-in Search tab and on the guest Instant Pay page, by account
 * number, by mobile, or by name with a division and sub-division. A found account is saved on the
 * device and, when signed in, linked to the mobile, and guest-saved accounts are linked at the
 * next sign-in. AssertChecks tries one failing input per check and expects exactly one alert for
 * each.
 */
using System.Linq;
using Xunit;

namespace WaterBilling.Tests
{
    public class SearchTest : AppTest
    {
        const string AccountEntry = "entry \"Online Account No.\"";

        void SignInOnSearchTab(string mobile)
        {
            SignIn(mobile);
            Phone.Do("tab 1");
        }

        /// <summary>
        /// A name search needs a division, chosen by typing into a searchable list and tapping its
        /// row, and a sub-division picked by index.
        /// </summary>
        void PickSubDivision(string name, string division, string subDivisionIndex)
        {
            Tap("( ) Name");
            Tap("entry \"Enter Name\"", name);
            Tap("editor \"Select JSV Division\"");
            Tap("search \"Type the division name\"", division);
            Tap("row: " + division);
            Tap("picker JSV Sub Division", subDivisionIndex);
        }

        [Fact]
        public void SignedInSearchByAccountSavesLinksAndListsIt()
        {
            SignInOnSearchTab("9816000002");
            Tap(AccountEntry, "HPSML0100077");
            Tap("button: Search");
            Assert.Equal("! Water Bills: " + App.GetLabelByKey("noaccount") + " [Close]", LastAlert);

            // A lower-case number is accepted and listed in upper case.
            Tap(AccountEntry, "hpsml0100002");
            Tap("button: Search");
            // The result popup row has no Clear, while the saved list row shown after Close does,
            // and the app stays on the Search tab.
            Assert.Contains("row: HPSML0100002 | Sunita Devi | Set No. 4, Sanjauli, Shimla | Pay | Bill | Receipt | History\n", Shown);
            Tap("button: Close");
            Assert.Contains("tabs: 0 Dashboard [1 Search]", Shown);
            Assert.Contains("row: HPSML0100002 | Sunita Devi | Set No. 4, Sanjauli, Shimla | Pay | Bill | Receipt | History | Clear", Shown);
            Assert.DoesNotContain("button: Close", Shown);
            Phone.Do("tab 0");
            Assert.Contains("Accounts linked to mobile number 9816000002", Shown);
            Assert.Contains("row: HPSML0100002 | Sunita Devi", Shown);
        }

        [Fact]
        public void SignedInSearchByNameSavesAndLinksTheTickedAccounts()
        {
            SignInOnSearchTab("9816000001");
            PickSubDivision("sunita", "Shimla Division", "1");
            Tap("button: Search");
            Assert.Contains("Matching accounts found: 2 for sunita", Shown);
            Tap("button: Save Selection");
            // Saving with nothing ticked asks a question, and No keeps the result list.
            Assert.Contains(App.GetLabelByKey("norcsel"), Shown);
            Answer(false);
            // The filter hides the other match, and tapping a row ticks it.
            Tap("search \"Search\"", "dhalli");
            Assert.DoesNotContain("HPSML0100002", Shown);
            Tap("row: Online Account No. | HPSML0100003");
            Tap("button: Save Selection");

            // The count of saved accounts comes before the label text.
            Assert.Equal("! Water Bills: 1" + App.GetLabelByKey("accadded") + " [Close]", LastAlert);
            Assert.Contains("tabs: 0 Dashboard [1 Search]", Shown);
            Assert.Contains("row: HPSML0100003 | Sunita Devi | Village Dhalli Khurd, Shimla | Pay | Bill | Receipt | History | Clear", Shown);
            // The unticked account was not saved.
            Assert.DoesNotContain("HPSML0100002", Shown);
            Phone.Do("tab 0");
            Assert.Contains("row: HPSML0100003 | Sunita Devi", Shown);
        }

        [Fact]
        public void GuestInstantPaySavesFoundAccountsThatTheDashboardLinksAfterSignIn()
        {
            Start();
            Tap("button: Instant Pay");
            // A mobile search as a guest saves every account it finds, here two.
            Tap("( ) Mobile");
            Tap("entry \"Enter Mobile Number\"", "9418000007");
            Tap("button: Search");
            Tap("button: Close");
            Assert.Contains("row: HPDHM0100007 | Rajesh Katoch | Kotwali Bazar, Dharamshala | Pay | Bill | Receipt | History | Clear", Shown);
            Assert.Contains("row: HPDHM0300008 | Meena Katoch | Village Bundla, Palampur | Pay | Bill | Receipt | History | Clear", Shown);

            PickSubDivision("kamal", "Shimla Division", "0");
            Tap("button: Search");
            Tap("row: Online Account No. | HPSML0200004");
            Tap("button: Save Selection");
            // After saving, the guest is back on Instant Pay with the new row.
            Assert.Contains("Instant Pay", Shown);
            Assert.Contains("row: HPSML0200004 | Kamal Thakur", Shown);

            // Sign-in links all three guest-saved accounts to the mobile.
            SignIn("9816000001");
            Assert.Contains("Accounts linked to mobile number 9816000001", Shown);
            Assert.Contains("row: HPDHM0100007 | Rajesh Katoch", Shown);
            Assert.Contains("row: HPDHM0300008 | Meena Katoch", Shown);
            Assert.Contains("row: HPSML0200004 | Kamal Thakur", Shown);
        }

        [Fact]
        public void ClearAsksAndRemovesTheAccountFromTheSavedList()
        {
            Start();
            Tap("button: Instant Pay");
            Tap(AccountEntry, "HPSML0100001");
            Tap("button: Search");
            Tap("button: Close");
            // Clear asks first, naming the account, and No keeps the row.
            Tap("image button: ic_redcross.png");
            Assert.Contains(App.GetLabelByKey("delacc") + "HPSML0100001", Shown);
            Answer(false);
            Assert.Contains("row: HPSML0100001", Shown);
            Tap("image button: ic_redcross.png");
            Answer(true);
            Assert.DoesNotContain("row: HPSML0100001", Shown);

            // When signed in, Clear works the same way and the Search tab stays selected.
            SignInOnSearchTab("9816000004");
            Tap(AccountEntry, "HPSML0200004");
            Tap("button: Search");
            Tap("button: Close");
            Tap("image button: ic_redcross.png");
            Answer(true);
            Assert.Contains("tabs: 0 Dashboard [1 Search]", Shown);
            Assert.DoesNotContain("row: HPSML0200004", Shown);
        }

        [Fact]
        public void BothSearchPagesShowTheLabelsOfTheirChecks()
        {
            Start();
            Tap("button: Instant Pay");
            AssertChecks();
            SignInOnSearchTab("9816000001");
            AssertChecks();
        }

        void AssertChecks()
        {
            // Alerts already in the log are counted, so the final check can require exactly one
            // new alert per failing input.
            int alerts = Phone.Log.Count(l => l.StartsWith("!"));
            void Shows(string key) => Assert.Equal("! Water Bills: " + App.GetLabelByKey(key) + " [Close]", LastAlert);
            // The value has eleven characters, one short of the twelve the account check expects.
            Tap(AccountEntry, "HPSML010000");
            Tap("button: Search");
            Shows("12digitacc");
            Tap("( ) Mobile");
            // Nine digits fail the length check, and ten digits starting with 5 fail the validity
            // check below.
            Tap("entry \"Enter Mobile Number\"", "941800000");
            Tap("button: Search");
            Shows("10digitmob");
            Tap("entry \"Enter Mobile Number\"", "5999999999");
            Tap("button: Search");
            Shows("invalidmob");
            Tap("( ) Name");
            // Two letters fail the minimum name length.
            Tap("entry \"Enter Name\"", "Ka");
            Tap("button: Search");
            Shows("minname");
            Tap("entry \"Enter Name\"", "Kamal");
            Tap("button: Search");
            Shows("selectjsvdiv");
            // Text typed into the division editor, with no row chosen, passes the division check,
            // so the sub-division check comes next.
            Tap("editor \"Select JSV Division\"", "Shimla");
            Tap("button: Search");
            Shows("selectjsvsubdiv");
            Assert.Equal(alerts + 6, Phone.Log.Count(l => l.StartsWith("!")));
        }
    }
}
