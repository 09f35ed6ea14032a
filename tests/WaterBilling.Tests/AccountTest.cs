/*
 * Exercises sign-in, sign-out, language choice, the About tab and the WUser lookups through the
 * AppTest helpers. Each test opens the app with Start or SignIn, taps controls by their label (a
 * second argument types text into an entry), and then checks the screen text in Shown, the last
 * alert, or the UserMaster rows kept on the device. A second Start within a test checks what the
 * next launch shows.
 */
using System.Linq;
using System.Threading.Tasks;
using Billing.Client.Data.Repositories.Impl;
using Billing.Client.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace WaterBilling.Tests
{
    public class AccountTest : AppTest
    {
        /// <summary>
        /// Reads the mobile number of every UserMaster row, so the tests can see whether sign-in
        /// stored the user and sign-out removed it.
        /// </summary>
        static string[] SavedMobiles() =>
            new UserMasterDatabase().GetUserMaster("Select * from UserMaster").Select(u => u.MobileNo).ToArray();

        [Fact]
        public void SignInOpensTheDashboardAndTheNextStartSkipsSignIn()
        {
            Start();
            Tap("button: Login");
            Tap("Enter Mobile Number", "9816000001");
            Tap("Confirm Mobile Number", "9816000001");
            Tap("button: Sign In");
            Assert.Contains("tabs: [0 Dashboard]", Shown);
            Assert.Equal(new[] { "9816000001" }, SavedMobiles());

            // The number saved above must carry the next launch straight to the dashboard.
            Start();
            Assert.Contains("tabs: [0 Dashboard]", Shown);
        }

        [Fact]
        public void SignInRefusesAWrongNumber()
        {
            Start();
            Tap("button: Login");
            // A null argument leaves that entry untouched, so the text typed in an earlier attempt
            // stays in it.
            void Try(string mobile, string confirm, string message)
            {
                if (mobile != null) Tap("Enter Mobile Number", mobile);
                if (confirm != null) Tap("Confirm Mobile Number", confirm);
                Tap("button: Sign In");
                Assert.Equal($"! Water Bills: {App.GetLabelByKey(message)} [Close]", LastAlert);
            }
            // The cases follow the order of the checks. A nine-digit number gives 10digitmob,
            // 5999999999 is refused as invalid in either field, and two valid but different
            // numbers give conmobvalid.
            Try(null, null, "entermob");
            Try("9816000001", null, "enconmob");
            Try("981600000", "9816000001", "10digitmob");
            Try("5999999999", "5999999999", "invalidmob");
            Try("9816000001", "981600000", "10digitmobcon");
            Try("9816000001", "5999999999", "invalidmob");
            Try("9816000001", "9816000002", "conmobvalid");
            // After every refusal the sign-in screen is still shown and nothing is saved.
            Assert.Contains("Sign In", Shown);
            Assert.Empty(SavedMobiles());
        }

        [Fact]
        public void SignOutAsksWithTheNumberAndNoKeepsTheUser()
        {
            SignIn("9816000001");
            Tap("toolbar: ic_logout1.png");
            Assert.Contains("sign out mobile number 9816000001", Shown);
            // Declining the confirmation keeps both the dashboard and the stored row.
            Answer(false);
            Assert.Contains("tabs: [0 Dashboard]", Shown);
            Assert.NotEmpty(SavedMobiles());

            Tap("toolbar: ic_logout1.png");
            Answer(true);
            Assert.Contains("button: Login", Shown);
            Assert.Empty(SavedMobiles());
        }

        [Fact]
        public void ChangeLanguageToHindiIsKeptAndEnglishComesBack()
        {
            Start();
            Tap("button: Change Language");
            Tap("हिन्दी");
            Assert.Equal(1, App.Language);
            // Each label is compared only up to its first line break.
            foreach (var key in new[] { "appname", "deptt", "footer", "login", "instantpay", "vwconnstatus", "appdesc", "changelanguage", "rptleakage", "compstsleakage" })
                Assert.Contains(App.GetLabelByKey(key).Split('\n')[0], Shown);
            Assert.DoesNotContain("Login", Shown);

            // The Hindi choice must still be in effect on the next launch.
            Start();
            Assert.Contains("button: लॉगिन", Shown);
            Tap("भाषा बदलें");
            Tap("English");
            Assert.Equal(0, App.Language);
            Assert.Contains("button: Login", Shown);
        }

        [Fact]
        public void HindiSelectsTheHindiDueMessageInTheAccountLists()
        {
            SignIn("9816000001");
            Phone.Do("tab 1");
            Tap("entry \"Online", "HPSML0100001");
            Tap("button: Search");
            Assert.Contains("Rs. 620.00 due by 31/12/2026", Shown);
            Phone.Do("tab 2");
            Tap("हिन्दी");
            // Changing the language on tab 2 must also redraw the due message in the list already
            // loaded on tab 1.
            Assert.Contains("₹620.00 का बिल", Shown);
            Phone.Do("tab 1");
            Assert.Contains("₹620.00 का बिल", Shown);
        }

        [Fact]
        public async Task AboutShowsTheAppAndHandsEachContactToTheLauncher()
        {
            SignIn("9816000001");
            Phone.Do("tab 3");
            Assert.Contains("Water Bills\nVersion 1.0\nJal Shakti Vibhag", Shown);
            Tap("tap: Call Us");
            Tap("tap: Website");
            Tap("tap: Email");
            Assert.Equal("department@mail.example", await Clipboard.GetTextAsync());
            Phone.Do("5");
            Phone.Do("6");
            // The first three entries come from the three taps, in order, and the last two come
            // from the two Phone actions.
            Assert.Equal(new[] { "tel:+10000000001", "https://department.example/", "mailto:department@mail.example",
                "tel:+10000000002", "mailto:helpdesk@mail.example" }, Phone.Opened);
            // The later Phone action has replaced the clipboard text copied by the Email tap.
            Assert.Equal("helpdesk@mail.example", await Clipboard.GetTextAsync());
        }

        [Fact]
        public void WUserFindsAndDeletesUsersOfTheAppDatabase()
        {
            var users = new WUser();
            // The rows are inserted straight through the connection, and the apostrophe in
            // "d'souza" checks that every lookup handles a quote in the name.
            DependencyService.Get<ISQLite>().GetConnection().Insert(new User { Id = "6", UserName = "ram" });
            DependencyService.Get<ISQLite>().GetConnection().Insert(new User { Id = "7", UserName = "d'souza" });
            Assert.Equal("7", users.GetByUserName("d'souza").Id);
            Assert.Equal("d'souza", users.GetByUserByUserId("7").UserName);
            Assert.Equal("7", users.GetByForgotPasswordUserName("d'souza").Id);
            Assert.True(users.DeleteByUserName("d'souza"));
            Assert.Null(users.GetByUserName("d'souza"));
            // A second delete finds no row and reports false.
            Assert.False(users.DeleteByUserName("d'souza"));
        }
    }
}
