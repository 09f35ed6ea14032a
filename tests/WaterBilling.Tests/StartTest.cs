/*
 * Checks that the app opens on the guest home without tabs, then on the dashboard once a stored
 * user is marked signed in.
 */
using Xunit;

namespace WaterBilling.Tests
{
    public class StartTest : AppTest
    {
        [Fact]
        public void StartsOnGuestHomeOrOnTheDashboardWhenSignedIn()
        {
            Start();
            Assert.Contains("button: Instant Pay", Shown);
            Assert.DoesNotContain("tabs:", Shown);

            // The user is stored with no linked account, so the dashboard shows the no-account
            // message for that number.
            new UserMasterDatabase().AddUserMaster(new UserMaster { MobileNo = "9816000001", islogin = "Y" });
            Start();
            Assert.Contains("tabs: [0 Dashboard]", Shown);
            Assert.Contains("No account is linked to mobile number 9816000001", Shown);
        }
    }
}
