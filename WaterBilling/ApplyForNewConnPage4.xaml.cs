/*
 * Handles the final step of a new water connection application: the user attaches up to four PDF
 * documents, and the whole application is then submitted to a web service. The constructor reads
 * the draft saved by earlier steps from the local ApplyForNewConnection table. It uses the draft's
 * U_R and S_N codes to decide which document slots are shown and what each is called. Each upload
 * button goes through PickAndShow, which stores an accepted PDF as a Base64 string in doc1 to
 * doc4. Submit runs checkvalidation against the same codes; SaveApplication then rereads the draft
 * row, encrypts and posts every field with the documents, and marks the local draft as submitted
 * when the reply carries the expected status.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplyForNewConnPage4 : ContentPage
    {
        /// <summary>
        /// Base64 text of the picked PDFs, one per slot. Null means the slot has not been picked
        /// yet, which is what checkvalidation tests. The constructor sets doc4 to an empty string
        /// when the draft needs only three slots, so the POST sends an empty fourth field.
        /// </summary>
        string doc1, doc2, doc3, doc4;
        ApplyForNewConnectionDatabase applyForNewConnectionDatabase;
        List<ApplyForNewConnection> applyForNewConnectionslist;
        /// <summary>
        /// ruralurb and sadanonsada copy U_R and S_N from the first draft row. They drive both the
        /// slot captions here and the required-document checks in checkvalidation. islogin takes
        /// the first user row's flag, or "N" when the usermaster table has no rows.
        /// </summary>
        String ruralurb, sadanonsada, islogin;
        UserMasterDatabase userMasterDatabase;
        List<UserMaster> userMasterslist;
        public ApplyForNewConnPage4()
        {
            InitializeComponent();
            applyForNewConnectionDatabase = new ApplyForNewConnectionDatabase();
            userMasterDatabase = new UserMasterDatabase();
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            lbl_heading.Text = App.GetLabelByKey("uploaddoc");
            // The four document captions start as generic "Doc 1" to "Doc 4" text and are replaced
            // below once the draft's codes are known.
            lbl_doc1.Text = App.GetLabelByKey("Doc") + " 1";
            lbl_pdf1.Text = App.GetLabelByKey("pdfsuccess");
            btn_uploaddoc1.Text = App.GetLabelByKey("ChooseFile");

            lbl_doc2.Text = App.GetLabelByKey("Doc") + " 2";
            lbl_pdf2.Text = App.GetLabelByKey("pdfsuccess");
            btn_uploaddoc2.Text = App.GetLabelByKey("ChooseFile");

            lbl_doc3.Text = App.GetLabelByKey("Doc") + " 3";
            lbl_pdf3.Text = App.GetLabelByKey("pdfsuccess");
            btn_uploaddoc3.Text = App.GetLabelByKey("ChooseFile");

            lbl_doc4.Text = App.GetLabelByKey("Doc") + " 4";
            lbl_pdf4.Text = App.GetLabelByKey("pdfsuccess");
            btn_uploaddoc4.Text = App.GetLabelByKey("ChooseFile");
            back_Btn.Text = " ⬅️ " + App.GetLabelByKey("Back");
            btn_submit.Text = " 💾 " + App.GetLabelByKey("Submit");
            // The PDF notice labels start hidden. A successful pick in PickAndShow keeps its
            // slot's label hidden and turns that slot's button green instead.
            lbl_pdf1.IsVisible = false;
            lbl_pdf2.IsVisible = false;
            lbl_pdf3.IsVisible = false;
            lbl_pdf4.IsVisible = false;
            // Only the first user row is read; an empty table makes the page treat the user as not
            // logged in.
            userMasterslist = userMasterDatabase.GetUserMaster("Select * from usermaster").ToList();
            if (userMasterslist.Any())
            {
                islogin = userMasterslist.ElementAt(0).islogin;
            }
            else
            {
                islogin = "N";
            }
            // The page needs at least one draft row saved by the earlier steps. ElementAt(0) on an
            // empty list throws ArgumentOutOfRangeException, so the page cannot be built without
            // that row.
            applyForNewConnectionslist = applyForNewConnectionDatabase.GetApplyForNewConnection("Select * from ApplyForNewConnection").ToList();

            ruralurb = applyForNewConnectionslist.ElementAt(0).U_R;
            sadanonsada = applyForNewConnectionslist.ElementAt(0).S_N;
            // Chooses one of three layouts. Urban shows three slots captioned by the noc, apprcopy
            // and patwarirpt keys. Rural with S shows all four slots, adding Affidavit. Rural with
            // N shows three slots captioned Pradhanrpt, patwarirpt and Affidavit. Any other
            // combination keeps the generic captions. For example, U_R "R" with S_N "N" hides
            // stack_4 and relabels slot 1 with the Pradhanrpt text.
            if (ruralurb.Equals("U"))
            {
                stack_4.IsVisible = false;
                lbl_doc1.Text = App.GetLabelByKey("noc");
                lbl_doc2.Text = App.GetLabelByKey("apprcopy");
                lbl_doc3.Text = App.GetLabelByKey("patwarirpt");
                // The fourth slot is hidden, so doc4 is pre-set to an empty string and is sent as
                // an empty fuDoc4 value.
                lbl_doc4.Text = "";
                doc4 = "";
            }
            else if(ruralurb.Equals("R")&&sadanonsada.Equals("S"))
            {
                stack_4.IsVisible = true;
                lbl_doc1.Text = App.GetLabelByKey("noc");
                lbl_doc2.Text = App.GetLabelByKey("apprcopy");
                lbl_doc3.Text = App.GetLabelByKey("patwarirpt");
                lbl_doc4.Text = App.GetLabelByKey("Affidavit");
            }
            else if (ruralurb.Equals("R") && sadanonsada.Equals("N"))
            {
                stack_4.IsVisible = false;
                lbl_doc1.Text = App.GetLabelByKey("Pradhanrpt");
                lbl_doc2.Text = App.GetLabelByKey("patwarirpt");
                lbl_doc3.Text = App.GetLabelByKey("Affidavit");
                lbl_doc4.Text = "";
                doc4 = "";
            }
        }

        /// <summary>
        /// Checks the slots in order against the same U_R and S_N branches as the constructor. It
        /// stops at the first null slot, alerts with that slot's caption key, and returns false.
        /// For example, an urban draft with doc1 and doc3 set but doc2 null reports the apprcopy
        /// label. A combination matching no branch skips every check and returns true.
        /// </summary>
        private async Task<bool> checkvalidation()
        {
            try
            {

                // ruralurb is tested first, so sadanonsada is read only for drafts that are not
                // urban. A null sadanonsada there throws inside the try and is handled by the
                // catch below.
                if(ruralurb.Equals("U"))
                {
                    if (doc1 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("noc"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (doc2 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("apprcopy"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (doc3 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("patwarirpt"), App.GetLabelByKey("close"));
                        return false;
                    }
                }
                else if(ruralurb.Equals("R") && sadanonsada.Equals("S"))
                {
                    // Rural S is the only case whose check includes doc4.
                    if (doc1 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("noc"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (doc2 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("apprcopy"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (doc3 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("patwarirpt"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (doc4 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("Affidavit"), App.GetLabelByKey("close"));
                        return false;
                    }
                }
                else if (ruralurb.Equals("R") && sadanonsada.Equals("N"))
                {
                    // The captions differ in this case: doc1 is the Pradhanrpt document and doc3
                    // is the affidavit, matching the constructor's relabeling.
                    if (doc1 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("Pradhanrpt"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (doc2 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("patwarirpt"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (doc3 == null)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("upload") + " " + App.GetLabelByKey("Affidavit"), App.GetLabelByKey("close"));
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception during the checks is shown to the user and counts as failed
                // validation, so SaveApplication does not go on to post.
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, App.GetLabelByKey("close"));
                return false;
            }
            return true;
        }

        private void back_Btn_Clicked(object sender, EventArgs e)
        {
            // Replaces the whole main page with a fresh navigation stack rooted at step 3 instead
            // of popping. This page and its picked documents are therefore dropped.
            Application.Current.MainPage = new NavigationPage(new ApplyForNewConnPage3()) { BarBackgroundColor = Color.FromHex("#2196f3"), BarTextColor = Color.WhiteSmoke };
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The toolbar's home action uses the same app-wide helper that SaveApplication calls
            // after a confirmed submit.
            App.sethomeclickonpages();
        }
        public async void btn_uploaddoc1_Clicked(object sender, EventArgs e)
        {
            // Each of the four upload buttons calls PickAndShow with default picker options and
            // its slot number. The handlers ignore the returned FileResult.
            await PickAndShow(PickOptions.Default,1);
        }
        async void btn_uploaddoc2_Clicked(object sender, EventArgs e)
        {
            await PickAndShow(PickOptions.Default,2);
        }
        async void btn_uploaddoc3_Clicked(object sender, EventArgs e)
        {
            await PickAndShow(PickOptions.Default,3);
        }
        async void btn_uploaddoc4_Clicked(object sender, EventArgs e)
        {
            await PickAndShow(PickOptions.Default,4);
        }
        /// <summary>
        /// Opens the system file picker and accepts only names ending in pdf, in any letter case,
        /// that are under 1 MiB. An accepted file is stored as Base64 in the slot given by
        /// docnumber, and that button turns green with the Uploaded caption. A rejected file leaves
        /// the slot's earlier value unchanged. The method returns the picked file, even when it is
        /// rejected, or null when the picker is dismissed or an exception occurs.
        /// </summary>
        async Task<FileResult> PickAndShow(PickOptions options,int docnumber)
        {
            try
            {
                var result = await Xamarin.Essentials.FilePicker.PickAsync(options);
                // A null result means the picker was dismissed; nothing changes on the page.
                if (result != null)
                {
                    // The test is on the end of the name with case ignored, so "plan.PDF" passes
                    // while "plan.jpg" gets the onlypdf alert.
                    if (result.FileName.EndsWith("pdf", StringComparison.OrdinalIgnoreCase))
                    {
                       using Stream docstream = await result.OpenReadAsync();
                      
                        // Integer division by 1024 gives whole KiB, and a file is refused once
                        // that reaches 1024. For example, 1,048,576 bytes gives 1024 and is
                        // refused, while 1,048,575 bytes gives 1023 and is accepted.
                        if((docstream.Length / 1024) >= 1024)
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("filesize"), App.GetLabelByKey("close"));
                        }
                        else
                        {
                            // docnumber picks the field and button to update. A number outside 1
                            // to 4 stores nothing.
                            if (docnumber == 1)
                            {
                                doc1 = App.ConvertToBase64(docstream);
                                lbl_pdf1.IsVisible = false;
                                btn_uploaddoc1.BackgroundColor = Color.Green;
                                btn_uploaddoc1.TextColor = Color.White;
                                btn_uploaddoc1.Text = App.GetLabelByKey("Uploaded");
                            }
                            else if (docnumber == 2)
                            {
                                doc2 = App.ConvertToBase64(docstream);
                                lbl_pdf2.IsVisible = false;
                                btn_uploaddoc2.BackgroundColor = Color.Green;
                                btn_uploaddoc2.TextColor = Color.White;
                                btn_uploaddoc2.Text = App.GetLabelByKey("Uploaded");
                            }
                            else if (docnumber == 3)
                            {
                                doc3 = App.ConvertToBase64(docstream);
                                lbl_pdf3.IsVisible = false;
                                btn_uploaddoc3.BackgroundColor = Color.Green;
                                btn_uploaddoc3.TextColor = Color.White;
                                btn_uploaddoc3.Text = App.GetLabelByKey("Uploaded");
                            }
                            else if (docnumber == 4)
                            {
                                doc4 = App.ConvertToBase64(docstream);
                                lbl_pdf4.IsVisible = false;
                                btn_uploaddoc4.BackgroundColor = Color.Green;
                                btn_uploaddoc4.TextColor = Color.White;
                                btn_uploaddoc4.Text = App.GetLabelByKey("Uploaded");
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlypdf"), App.GetLabelByKey("close"));
                    }
                }
                return result;
            }
            catch(Exception ex)
            {
                // The full exception text goes to the console, and its message goes to the user,
                // both prefixed with the exchfl label.
                Console.WriteLine(App.GetLabelByKey("exchfl") + ex.ToString());
                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("exchfl") + ex.Message, App.GetLabelByKey("close"));
            }

            return null;
        }
        private async void btn_submit_Clicked(object sender, EventArgs e)
        {
            // Submit delegates to SaveApplication, which validates before anything is sent.
            await SaveApplication();
        }
        /// <summary>
        /// Runs only after checkvalidation passes. It shows the spinner and rereads the first draft
        /// row from the local table, so the posted values are those stored now rather than those
        /// read when the page was built. It posts only when the device reports internet access.
        /// Each outcome of the network branch, including errors and the offline alert, hides the
        /// spinner again.
        /// </summary>
        private async Task SaveApplication()
        {
            if (await checkvalidation())
            {
                Loading_activity.IsVisible = true;
                lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("savingappdtls");
                applyForNewConnectionslist = applyForNewConnectionDatabase.GetApplyForNewConnection("Select * from ApplyForNewConnection").ToList();

                string applicantname = applyForNewConnectionslist.ElementAt(0).applicantname;
                string guardianname = applyForNewConnectionslist.ElementAt(0).guardianname;
                string mobile_number = applyForNewConnectionslist.ElementAt(0).mobile_number;
                string connectiontype = applyForNewConnectionslist.ElementAt(0).connectiontype;
                string U_R = applyForNewConnectionslist.ElementAt(0).U_R;
                string relation_code = applyForNewConnectionslist.ElementAt(0).relation_code;
                string ward_name = applyForNewConnectionslist.ElementAt(0).ward_name;
                string village_name = applyForNewConnectionslist.ElementAt(0).village_name;
                string S_N = applyForNewConnectionslist.ElementAt(0).S_N;
                string email = applyForNewConnectionslist.ElementAt(0).email;
                string po_name = applyForNewConnectionslist.ElementAt(0).po_name;
                string tehsil_name = applyForNewConnectionslist.ElementAt(0).tehsil_name;
                string district_code = applyForNewConnectionslist.ElementAt(0).district_code;
                string HouseName = applyForNewConnectionslist.ElementAt(0).HouseName;
                string Locality = applyForNewConnectionslist.ElementAt(0).Locality;
                string ConstYear = applyForNewConnectionslist.ElementAt(0).ConstYear;
                string OwnerName = applyForNewConnectionslist.ElementAt(0).OwnerName;
                string KhasraNo = applyForNewConnectionslist.ElementAt(0).KhasraNo;
                string OwnerOrTenant = applyForNewConnectionslist.ElementAt(0).OwnerOrTenant;
                string NewOrOldConst = applyForNewConnectionslist.ElementAt(0).NewOrOldConst;
                string WhetherApproved = applyForNewConnectionslist.ElementAt(0).WhetherApproved;
                string CommPipeSize = applyForNewConnectionslist.ElementAt(0).CommPipeSize;
                string FlushingDist = applyForNewConnectionslist.ElementAt(0).FlushingDist;
                string ExistingFitting = applyForNewConnectionslist.ElementAt(0).ExistingFitting;
                string PinCode = applyForNewConnectionslist.ElementAt(0).PinCode;
                string CorrespondenceAddress = applyForNewConnectionslist.ElementAt(0).CorrespondenceAddress;
                string DivisionId = applyForNewConnectionslist.ElementAt(0).DivisionId;
                string SubDivid = applyForNewConnectionslist.ElementAt(0).SubDivid;
                string ipaddress = applyForNewConnectionslist.ElementAt(0).ipaddress;

                // Without internet the request is not attempted: the user gets the nointernet
                // alert and the draft stays unsubmitted.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The catch clauses after this block split errors by type.
                    // OperationCanceledException, which also covers the TaskCanceledException that
                    // HttpClient raises on timeout, and TimeoutException both show RequestTimeout.
                    // SocketException shows SocketClosed, and anything else shows its own message.
                    // Each one also hides the spinner.
                    try
                    {
                        // The client is disposed when the try block ends. BaseAddress is set to
                        // the full endpoint URL, which PostAsync then uses directly as the target.
                        using var httpClient = new System.Net.Http.HttpClient();

                        httpClient.BaseAddress = new Uri(App.Method_Name + "/savenewConnectionApplicationdetailswithemail");
                        // Every applicant field goes through App.Encrypt and then URL encoding, as
                        // do the S action code and the access id and key. The four document
                        // strings are only URL encoded. Each key name is part of what the endpoint
                        // receives, so renaming one changes the request.
                        var vContent = "&Maction=" + System.Web.HttpUtility.UrlEncode(App.Encrypt("S")) + "&Application_code=" + System.Web.HttpUtility.UrlEncode(App.Encrypt("")) + "&relation_code=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(relation_code)) + "&guardianname=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(guardianname)) + "&applicantname=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(applicantname)) + "&U_R=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(U_R)) + "&connectiontype=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(connectiontype)) + "&village_name=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(village_name)) + "&ward_name=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ward_name)) + "&S_N=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(S_N)) + "&po_name=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(po_name)) + "&tehsil_name=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(tehsil_name)) + "&district_code=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(district_code)) + "&mobile_number=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(mobile_number)) + "&HouseName=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(HouseName)) + "&Locality=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Locality)) + "&ConstYear=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ConstYear)) + "&OwnerName=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(OwnerName)) + "&KhasraNo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(KhasraNo)) + "&OwnerOrTenant=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(OwnerOrTenant)) + "&NewOrOldConst=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(NewOrOldConst)) + "&WhetherApproved=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(WhetherApproved)) + "&CommPipeSize=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(CommPipeSize)) + "&FlushingDist=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(FlushingDist)) + "&ExistingFitting=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ExistingFitting)) + "&PinCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(PinCode)) + "&CorrespondenceAddress=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(CorrespondenceAddress)) + "&DivisionId=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(DivisionId)) + "&SubDivid=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(SubDivid)) + "&ipaddress=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ipaddress)) + "&fuDoc1=" + System.Web.HttpUtility.UrlEncode(doc1) + "&fuDoc2=" + System.Web.HttpUtility.UrlEncode(doc2) + "&fuDoc3=" + System.Web.HttpUtility.UrlEncode(doc3) + "&fuDoc4=" + System.Web.HttpUtility.UrlEncode(doc4) + "&email_id=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(email)) + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey));
                        // The body is sent as UTF-8 application/x-www-form-urlencoded, which is
                        // why each value was URL encoded above.
                        StringContent stringContent = new StringContent(vContent, Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await httpClient.PostAsync(httpClient.BaseAddress, stringContent);

                        // A non-success status hides the spinner and shows the status code's name
                        // with the unconnect and tryagain labels. The local draft is left as it
                        // is.
                        if (!response.IsSuccessStatusCode)
                        {
                            Loading_activity.IsVisible = false;
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{response.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            var result = await response.Content.ReadAsStringAsync();
                            // A body containing "//tempuri" is treated as a service fault rather
                            // than JSON. It is reported with errsaveconnection instead of being
                            // parsed.
                            if (result.Contains("//tempuri"))
                            {
                                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("errsaveconnection"), App.GetLabelByKey("Close"));
                                Loading_activity.IsVisible = false;
                            }
                            else
                            {
                                // Otherwise the body must be a JSON object. JObject.Parse throws
                                // on anything else, and that lands in the general catch below.
                                var parsed = JObject.Parse(result);
                                if (parsed.HasValues)
                                {
                                    foreach (var item in parsed)
                                    {
                                        // Only the savenewConnectionApplicationdetails key is
                                        // acted on; other keys in the reply are ignored.
                                        if (item.Key == "savenewConnectionApplicationdetails")
                                        {
                                            // This test searches the whole body text, not just
                                            // this array. When "Column1" is absent, nothing is
                                            // shown and the draft is not marked submitted.
                                            if (result.Contains("Column1"))
                                            {
                                                // Column1 of the array's first element holds the
                                                // encrypted status, which is decrypted and appended
                                                // to the savingappmsg text. An empty array makes the
                                                // index throw, and the general catch reports it.
                                                var aplStatus = App.Decrypt((parsed["savenewConnectionApplicationdetails"][0]["Column1"]).ToString());
                                                await DisplayAlert(App.GetLabelByKey("appname"),App.GetLabelByKey("savingappmsg")+aplStatus, App.GetLabelByKey("close"));
                                                // Flips every draft row from D to S, so a draft
                                                // counts as submitted only after the service returns
                                                // a status. The user is then sent to the home page.
                                                applyForNewConnectionDatabase.UpdateCustomquery("update applyForNewConnection set formstatus = 'S' where formstatus = 'D'");
                                                App.sethomeclickonpages();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Hides the spinner on the paths that reach here, such as a confirmed save
                        // or a reply without the expected key.
                        Loading_activity.IsVisible = false;
                    }
                    catch (OperationCanceledException ex) { await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close")); Loading_activity.IsVisible = false; }
                    catch (TimeoutException ex) { await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close")); Loading_activity.IsVisible = false; }
                    catch (SocketException ex) { await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close")); Loading_activity.IsVisible = false; }
                    catch (Exception ex) { await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close")); Loading_activity.IsVisible = false; }
                }
                else
                {
                    // The alert is shown on the current main page, and the spinner shown earlier
                    // is hidden again.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
        }
    }
}
