/*
 * Drives the four-step application for a new water connection (basic details, address, connection
 * details, documents) and the connection status lookup. Choose writes a small file with a PDF
 * header into a temporary folder and names it in WATERBILLING_PICK_FILE, and the Choose File tap
 * takes its file from there. The helper steps fill each page with valid values and press Continue,
 * so a test can stop at any step and check that page's messages.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xunit;

namespace WaterBilling.Tests
{
    public class ConnectionTest : AppTest
    {
        readonly string folder = Directory.CreateTempSubdirectory("documents").FullName;

        /// <summary>
        /// The variable is process-wide, so it is cleared to keep a file chosen in an earlier test
        /// from being picked up.
        /// </summary>
        public ConnectionTest() => Environment.SetEnvironmentVariable("WATERBILLING_PICK_FILE", null);

        // The Apply buttons are hidden, so the application is opened the way btn_apply_Clicked opens it.
        void OpenApply()
        {
            // A new NavigationPage starts a fresh stack, and Pump lets the page finish opening,
            // including its load from the service, before the screen is read.
            Application.Current.MainPage = new NavigationPage(new ApplyForNewConnPage1());
            Phone.Pump();
        }

        void BasicDetails()
        {
            Tap("Applicant Name", "Mohan Lal");
            // The closing quote matches only the entry whose label ends with these words, because
            // the render puts each entry label in quotes.
            Tap("Guardian Name\"", "Shyam Lal");
            Tap("Enter Mobile Number", "9816000009");
            Tap("Domestic");
            Tap("button: Continue");
        }

        void Address(string area)
        {
            Tap("Enter Locality", "Lakkar Bazar");
            Tap(area);
            // Urban asks for a ward and any other area asks for a village, and the same text goes
            // into whichever field is shown.
            Tap(area == "Urban" ? "Enter Ward" : "Enter Village", "Dhalli 2");
            Tap("Enter Post Office", "Shimla");
            Tap("Enter Tehsil", "Shimla");
            // Typing an index into a picker selects that item, so 0 is the first district.
            Tap("Select District", "0");
            Tap("name of the house", "Rose Villa");
            Tap("Year of Construction", "1999");
            Tap("owner of the building", "Mohan Lal");
            Tap("Khasra", "12/3");
            Tap("button: Continue");
        }

        void ConnectionDetails()
        {
            Tap("Owner");
            Tap("New");
            Tap("Yes");
            Tap("communication pipe\"", "15 mm");
            Tap("flushing distance\"", "10 m");
            Tap("existing fitting", "None");
            Tap("Pin Code", "171001");
            Tap("correspondence\"", "Rose Villa Lakkar Bazar Shimla");
            Tap("Select JSV Division", "2");
            Tap("button: Continue");
        }

        void Choose(string name, int bytes = 16)
        {
            var file = Path.Combine(folder, name);
            // The buffer holds `bytes` zeros, and the 9-byte PDF header is copied over its start,
            // so `bytes` must be at least 9 or CopyTo throws.
            var content = new byte[bytes];
            "%PDF-1.4\n"u8.CopyTo(content);
            File.WriteAllBytes(file, content);
            Environment.SetEnvironmentVariable("WATERBILLING_PICK_FILE", file);
            Tap("Choose File");
        }

        [Fact]
        public void AppliesForANewConnectionInFourSteps()
        {
            Start();
            OpenApply();
            BasicDetails();
            Address("Urban");
            ConnectionDetails();
            // With an Urban address, the three files chosen below are enough to submit.
            Assert.Contains("Copy of the approved building plan", Shown);
            Choose("noc.pdf");
            Choose("plan.pdf");
            Choose("patwari.pdf");
            Tap("Submit");

            // Group 1 drops the WC/ prefix, because the status page's number entry is filled with
            // only the part after it.
            var number = Regex.Match(LastAlert, @"Application No\.: Your application number is WC/(\d{4}/\d\d/\d+)");
            Assert.True(number.Success, LastAlert);
            Tap("View Connection Status");
            Tap("yyyy", number.Groups[1].Value);
            Tap("Enter Mobile Number", "9816000009");
            Tap("Search");
            Assert.Contains("Rose Villa Lakkar Bazar Shimla", Shown);

            OpenApply();
            // An empty Applicant Name after reopening shows that the submitted form kept no
            // values.
            Assert.Contains("entry \"Applicant Name\": \n", Shown);
        }

        [Fact]
        public void ChecksTheStatusOfAnApplication()
        {
            Start();
            Tap("View Connection Status");
            Tap("yyyy", "2020/11/0042");
            Tap("Enter Mobile Number", "9816000001");
            Tap("Search");
            Assert.Contains("Date of Submission\n12/11/2020\nName\nRam Lal Sharma\nAddress\nHouse No. 12, Lakkar Bazar, Shimla 171001\n" +
                "Status of Application\nApproved, connection sanctioned", Shown);
            // Text colors do not appear in the render, so the status label is read from the
            // current page by its name.
            var page = ((NavigationPage)Application.Current.MainPage).CurrentPage;
            Assert.Equal(Color.DarkGreen, page.FindByName<Label>("lbl_status").TextColor);

            Tap("yyyy", "2020/11/0043");
            Tap("Search");
            Assert.EndsWith("No application found for this application number and mobile number [Close]", LastAlert);
        }

        [Fact]
        public void StatusChecksTheApplicationNumberAndMobile()
        {
            Start();
            Tap("View Connection Status");
            Tap("yyyy", "2020/11/0042");
            Tap("Enter Mobile Number", "98160");
            Tap("Search");
            Assert.EndsWith("Please enter a 10 digit mobile number [Close]", LastAlert);
            // Ten digits pass the length check, but this number is still refused as invalid.
            Tap("Enter Mobile Number", "5816000001");
            Tap("Search");
            Assert.EndsWith("Please enter a valid mobile number [Close]", LastAlert);

            SignIn("9816000001");
            Tap("View Connection Status");
            // Once signed in, the status page fills the mobile entry with the signed-in mobile and
            // disables it.
            Assert.Contains("entry \"Enter Mobile Number\": 9816000001 (disabled)", Shown);
            Tap("Search");
            Assert.EndsWith("Enter Application Number [Close]", LastAlert);
            Tap("yyyy", "2020-11");
            Tap("Search");
            Assert.EndsWith("The application number may contain only digits and / [Close]", LastAlert);
        }

        [Fact]
        public void BasicDetailsLoadFromTheServiceAndAreChecked()
        {
            Start();
            // Offline is set before opening, so the page's load from the service fails with the no
            // internet alert.
            Environment.SetEnvironmentVariable("WATERBILLING_OFFLINE", "1");
            OpenApply();
            Assert.Contains("No internet", LastAlert, StringComparison.OrdinalIgnoreCase);
            Environment.SetEnvironmentVariable("WATERBILLING_OFFLINE", null);
            OpenApply();
            // Once the service is reached, the relation picker is filled and its first item is
            // selected.
            Assert.Contains("picker Select Relation: *0 Son of* | 1 Daughter of | 2 Wife of | 3 Care of", Shown);

            // The checks run in field order, so each fix below brings up the next message: name,
            // letters only, mobile length, connection type, then email.
            Tap("button: Continue");
            Assert.EndsWith("Please enter the applicant name [Close]", LastAlert);
            Tap("Applicant Name", "Mohan 2");
            Tap("button: Continue");
            Assert.EndsWith("Only letters and spaces are allowed in Applicant Name [Close]", LastAlert);
            Tap("Applicant Name", "Mohan Lal");
            Tap("Guardian Name\"", "Shyam Lal");
            Tap("Enter Mobile Number", "98160");
            Tap("button: Continue");
            Assert.EndsWith("Please enter a 10 digit mobile number [Close]", LastAlert);
            Tap("Enter Mobile Number", "9816000009");
            Tap("button: Continue");
            Assert.EndsWith("Please select the connection type [Close]", LastAlert);
            Tap("Commercial");
            Tap("entry \"Email", "mohan@");
            Tap("button: Continue");
            Assert.EndsWith("Please enter a valid email address [Close]", LastAlert);
        }

        [Fact]
        public void AddressAndConnectionStepsCheckTheirFields()
        {
            Start();
            OpenApply();
            BasicDetails();
            Tap("button: Continue");
            Assert.EndsWith("! Water Bills: Enter Locality [Close]", LastAlert);
            Tap("Enter Locality", "Lakkar Bazar");
            Tap("Urban");
            Tap("button: Continue");
            Assert.EndsWith("! Water Bills: Enter Ward [Close]", LastAlert);
            Address("Urban");
            // Back returns to the address page with its values kept. The year must lie between
            // 1800 and the current year, and using next year keeps the test valid in any year.
            Tap("Back");
            Tap("Year of Construction", "1700");
            Tap("button: Continue");
            Assert.EndsWith("The year of construction cannot be earlier than 1800 [Close]", LastAlert);
            Tap("Year of Construction", (DateTime.Now.Year + 1).ToString());
            Tap("button: Continue");
            Assert.Contains("The year of construction cannot be later than the current year", LastAlert);
            Tap("Year of Construction", "1999");
            Tap("button: Continue");

            // The previous Continue reached the connection page, and pressing Continue again on
            // the empty page gives that page's first message.
            Tap("button: Continue");
            Assert.EndsWith("Please select: Person desiring to have the connection [Close]", LastAlert);
            ConnectionDetails();
            Tap("Back");
            Tap("Pin Code", "17100A");
            Tap("button: Continue");
            Assert.Contains("Only numbers are allowed in Pin Code", LastAlert);
        }

        [Fact]
        public void DocumentsFollowTheAreaAndBackKeepsEachStep()
        {
            Start();
            OpenApply();
            BasicDetails();
            Address("Rural");
            ConnectionDetails();
            // With a Rural address, a fourth document, the affidavit, is asked for, so the file
            // buttons are numbered 2 to 5.
            Assert.Contains("No Objection Certificate (NOC)\n[2] button: Choose File...\nCopy of the approved building plan\n" +
                "[3] button: Choose File...\nPatwari Report\n[4] button: Choose File...\nAffidavit\n[5] button: Choose File...", Shown);
            // The content is the same PDF header as in an accepted file, so only the name differs.
            Choose("noc.txt");
            Assert.EndsWith("Please choose a PDF file only. [Close]", LastAlert);
            // Exactly 1 MB (1,048,576 bytes) is refused, because the file must be smaller than
            // that.
            Choose("noc.pdf", 1024 * 1024);
            Assert.EndsWith("The file must be smaller than 1 MB. [Close]", LastAlert);
            Choose("noc.pdf");
            Choose("plan.pdf");
            Choose("patwari.pdf");
            Tap("Submit");
            Assert.EndsWith("Please upload: Affidavit [Close]", LastAlert);

            // Each Back returns to the previous step with its entries and choices still set.
            Tap("Back");
            Assert.Contains("picker Select JSV Division: 0 Dharamshala Division | 1 Mandi Division | *2 Shimla Division*", Shown);
            Assert.Contains("Rose Villa Lakkar Bazar Shimla", Shown);
            Tap("Back");
            Assert.Contains("(x) Rural", Shown);
            Assert.Contains("entry \"Enter Village\": Dhalli 2", Shown);
            Tap("Back");
            Assert.Contains("entry \"Applicant Name\": Mohan Lal", Shown);
            Assert.Contains("(x) Domestic", Shown);
            Tap("button: Continue");
            // Choosing Non-SADA on the address page changes the document list to the Gram
            // Panchayat report, the patwari report and the affidavit.
            Tap("Non-SADA");
            Tap("button: Continue");
            // The connection page kept its values, so Continue passes straight through to the
            // documents.
            Tap("button: Continue");
            Assert.Contains("Report of the Gram Panchayat Pradhan\n[2] button: Choose File...\nPatwari Report\n" +
                "[3] button: Choose File...\nAffidavit\n[4] button: Choose File...\n[5] button:  ⬅️ Back", Shown);
        }
    }
}
