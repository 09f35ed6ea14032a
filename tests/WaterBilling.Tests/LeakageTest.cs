/*
 * Tests the water leakage report and the complaint status list. Take Photo gives a picture and a
 * location, and setting WATERBILLING_GPS to "no fix" makes the location fail. Texts are read
 * through App.GetLabelByKey, so the checks follow the app's own labels. FillReport types the
 * report fields, and Alerts submits and checks the latest alert.
 */
using System;
using Xunit;

namespace WaterBilling.Tests
{
    public class LeakageTest : AppTest
    {
        void FillReport(string mobile, string name, string address, string location, string remarks)
        {
            // A null mobile leaves the field as it is, as when the user is signed in and the entry
            // is disabled.
            if (mobile != null) Tap("Enter Mobile Number", mobile);
            Tap("Enter Name", name);
            Tap("Enter Address", address);
            Tap("Enter the location", location);
            Tap("Enter Remarks", remarks);
        }

        void Alerts(string text)
        {
            Tap("button: Submit");
            Assert.Contains(text, LastAlert);
        }

        [Fact]
        public void ReportsALeakageWithPhotoAndLocationAndItShowsInTheStatusList()
        {
            SignIn("9816000001");
            Tap("Report Water Leakage");
            Assert.Contains("entry \"Enter Mobile Number\": 9816000001 (disabled)", Shown);
            Tap("Take Photo");
            Assert.Contains("Latitude: 31.1048\nLongitude: 77.1734\nAccuracy (m): 10", Shown);
            // Tapping the picture opens a popup whose map icon opens a map search at the photo's
            // coordinates.
            Tap("tap: image: (picture)");
            Tap("img_gmap");
            Assert.Contains("https://www.google.com/maps/search/?api=1&query=31.1048,77.1734", Phone.Opened);
            Tap("button: Close");
            FillReport(null, "Ram Lal Sharma", "House 12 Lakkar Bazar Shimla", "Below the bus stand", "Water flowing on the road");
            // The division is chosen from a list of rows, and its first sub-division is then
            // selected.
            Tap("Select JSV Division");
            Tap("row: Shimla Division");
            Assert.Contains("*0 Dhalli Sub-Division*", Shown);
            Tap("button: Submit");
            // The service already holds complaint 1001 for this mobile, so this one gets 1002, and
            // the list then shows two complaints with one pending.
            Assert.Contains("Complaint No. 1002", LastAlert);

            Tap("View Complaint Status");
            // Search runs without any typing, because the mobile is filled in from the sign-in.
            Tap("button: Search");
            Assert.Contains("Total: 2, Pending: 1", Shown);
            Assert.Contains("Complaint ID | 1002 | Description | Water flowing on the road | Location | Below the bus stand", Shown);
        }

        [Fact]
        public void ShowsTheComplaintsOfAMobileWithTheirPhotoAndOfflineTheCachedList()
        {
            Start();
            Tap("View Complaint Status");
            Tap("Enter Mobile Number", "9816000001");
            Tap("button: Search");
            Assert.Contains("Total: 1, Pending: 0", Shown);
            Assert.Contains("row: Complaint ID | 1001 | Description | Water flowing on the road | Location | Pipe joint below the Lakkar Bazar bus stop"
                + " | Complaint Date | 02/11/2026 09:40 | Remarks | Resolved, joint replaced on 04/11/2026", Shown);
            Tap("img_viewimage");
            Assert.Contains("image: (picture)", Shown);

            // After an offline restart, the page lists the complaints kept from the last search.
            Environment.SetEnvironmentVariable("WATERBILLING_OFFLINE", "1");
            Start();
            Tap("View Complaint Status");
            Assert.Contains("row: Complaint ID | 1001", Shown);
        }

        [Fact]
        public void ReportNeedsAPhotoAndAFreshLocation()
        {
            Start();
            Tap("Report Water Leakage");
            // Submitting without a photo is the first check.
            Alerts(App.GetLabelByKey("kindlyuploadimage"));
            Tap("Take Photo");
            try
            {
                // A second Take Photo with no GPS fix shows the failure and leaves no fetching
                // text, and submit is then refused because there is no GPS location.
                Environment.SetEnvironmentVariable("WATERBILLING_GPS", "no fix");
                Tap("Take Photo");
                Assert.Contains(App.GetLabelByKey("unablefetchlocation"), LastAlert);
                Assert.DoesNotContain(App.GetLabelByKey("fetchgeocoor"), Shown);
                Alerts(App.GetLabelByKey("nogps"));
            }
            finally
            {
                // The variable is process-wide, so finally clears it even when an assert fails.
                Environment.SetEnvironmentVariable("WATERBILLING_GPS", null);
            }
        }

        [Fact]
        public void ReportChecksEachField()
        {
            Start();
            Tap("Report Water Leakage");
            Tap("Take Photo");
            // Each value breaks one rule, so each fix below brings up the next check: mobile
            // length, mobile validity, name, address, location, division, remarks.
            FillReport("98160", "Mohan 2", "House 5, Mall Road", "Near #5 church", "Leak 2");
            Alerts("Please enter a 10 digit mobile number");
            Tap("Enter Mobile Number", "5816000002");
            Alerts("Please enter a valid mobile number");
            Tap("Enter Mobile Number", "9816000002");
            Alerts("Only letters and spaces are allowed in Name");
            Tap("Enter Name", "Mohan Lal");
            Alerts("Only letters, numbers and spaces are allowed in Address");
            Tap("Enter Address", "House 5 Mall Road");
            Alerts("Only letters, numbers and spaces are allowed in Location of Water Leakage");
            Tap("Enter the location", "Near the church");
            Alerts("Select JSV Division");
            Tap("Select JSV Division");
            Tap("row: Mandi Division");
            Alerts("Only letters and spaces are allowed in Remarks");
        }

        [Fact]
        public void StatusChecksTheMobileAndTellsWhenNothingIsFiled()
        {
            Start();
            Tap("View Complaint Status");
            Tap("button: Search");
            Assert.Contains("Please enter a 10 digit mobile number", LastAlert);
            Tap("Enter Mobile Number", "5816000001");
            Tap("button: Search");
            Assert.Contains("Please enter a valid mobile number", LastAlert);
            Tap("Enter Mobile Number", "9816000002");
            Tap("button: Search");
            Assert.Contains("No leakage complaint found for this mobile number", LastAlert);
            // The not-found alert leaves no rows on the page.
            Assert.DoesNotContain("row:", Shown);
        }
    }
}
