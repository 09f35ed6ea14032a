/*
 * Fetches consumer account records from the server's searchforconsumers endpoint and moves them
 * into local tables that back the page's lists. GetBillDetails runs a search built from the page's
 * entry fields. With the consumer-name option checked, the rows go to the searched-bill table and
 * a result page opens. Otherwise each row is upserted into the saved account list and copied into
 * a freshly cleared temporary list shown in a popup, and the saved list is reloaded.
 * GetBillDetailsforsaved asks for one account number, updates the matching saved row and reloads
 * the saved list. Both methods share the request format, the 50-row limit, the field decryption
 * with its spelling fallback, and the alert-based error handling, and both toggle Loading_activity
 * around the work.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    public partial class InstantPayPage : ContentPage
    {
        /// <summary>
        /// Posts a search built from M_N, the mobile number, subdivisonid, the consumer name and
        /// the online account number, then routes the decrypted result rows by which radio option
        /// is checked. Failures of the request, of JSON parsing or of decryption are reported to
        /// the user through an alert rather than thrown to the caller, so awaiting this method
        /// never surfaces an exception from these steps.
        /// </summary>
        private async Task GetBillDetails()
        {
            // The spinner and its text are set before the connectivity check, so the user sees
            // feedback even when the method ends straight away with the no-internet alert.
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchaccdtls"); 
            // Only full internet access proceeds. Any other NetworkAccess value, such as
            // local-only or constrained access, takes the else branch at the end and sends
            // nothing.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient httpClient = new HttpClient();
                    // The endpoint URL is stored as BaseAddress and then passed again to
                    // PostAsync, so the request goes to exactly App.Method_Name followed by
                    // /searchforconsumers.
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/searchforconsumers");
                    // Each value, including the access id and key, goes through App.Encrypt and
                    // then UrlEncode, so whatever characters the encrypted text contains survive
                    // the application/x-www-form-urlencoded body. Fields are sent in the order
                    // they are concatenated here.
                    HttpContent content = new StringContent("M_N=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(M_N)) + "&mobileno=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(entry_conmobnumber.Text)) + "&subdivid=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(subdivisonid)) + "&nameofconsumer=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(entry_conname.Text)) + "&onlineaccountno=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(entry_onlineaccountno.Text)) + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, content);
                    // A non-success status stops here and no local table is changed. The alert
                    // text starts with the status code's enum name, for example NotFound, followed
                    // by a dash and the localized unconnect and tryagain messages.
                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), response.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // A reply containing the text //tempuri is answered with the norcf label
                        // and never reaches JObject.Parse.
                        if (result.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            // JObject.Parse throws on text that is not a JSON object. That
                            // exception lands in the general catch below, which shows its message.
                            JObject parsed = JObject.Parse(result);
                            if (parsed.HasValues)
                            {
                                // Only the searchforconsumers property is acted on and other
                                // top-level properties are skipped. If it is absent, the method
                                // ends without touching any table.
                                foreach (var keypair in parsed)
                                {
                                    if (keypair.Key == "searchforconsumers")
                                    {
                                        var jarr = keypair.Value;
                                        // The searched-bill table is emptied before the size
                                        // check, so it is also left empty after a result that is
                                        // too large, for example one with 51 entries.
                                        searchedBillDetailsDatabase.DeleteSearchedBillDetails();
                                        // Count() counts the children of the searchforconsumers
                                        // token, which for an array is its element count. A 50-row
                                        // reply is processed; 51 or more rows produce the refine
                                        // alert, and nothing is stored.
                                        if (parsed["searchforconsumers"].Count() > 50)
                                        {
                                            Loading_activity.IsVisible = false;
                                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("refine"), App.GetLabelByKey("Close"));
                                        }
                                        else if (rb_consumername.IsChecked)
                                        {
                                            // On the consumer-name path each row is decrypted
                                            // field by field into a SearchedBillDetails record and
                                            // appended to the just-cleared table. The saved and
                                            // temporary lists are not touched on this path.
                                            foreach (var rs in jarr)
                                            {
                                                var details = new SearchedBillDetails();
                                                // Only the account number is trimmed after
                                                // decryption; the other fields keep any surrounding
                                                // whitespace they decrypt to.
                                                details.onlineaccountno = App.Decrypt(rs["onlineaccountno"].ToString()).Trim();
                                                details.ConsumerName = App.Decrypt(rs["ConsumerName"].ToString());
                                                details.address = App.Decrypt(rs["address"].ToString());
                                                details.whetherpaymenthistoryavailable = App.Decrypt(rs["whetherpaymenthistoryavailable"].ToString());
                                                details.billspresentforpayment = App.Decrypt(rs["billspresentforpayment"].ToString());
                                                details.receiptavailable = App.Decrypt(rs["receiptavailable"].ToString());
                                                details.periodofbillid = App.Decrypt(rs["periodofbillid"].ToString());
                                                details.WhetherLinkedtomobileapp = App.Decrypt(rs["WhetherLinkedtomobileapp"].ToString());
                                                details.mobileno = App.Decrypt(rs["mobileno"].ToString());
                                                // The server may spell this field BilldueMessage or
                                                // BillDueMessage. JObject lookups are
                                                // case-sensitive, so a missing first spelling yields
                                                // null, its ToString throws, and the catch retries
                                                // with the second spelling. If both are missing, the
                                                // second attempt throws out to the outer catch and
                                                // the whole search reports an error.
                                                try
                                                {
                                                    details.billduemessage = App.Decrypt(rs["BilldueMessage"].ToString());
                                                }
                                                catch
                                                {
                                                    details.billduemessage = App.Decrypt(rs["BillDueMessage"].ToString());
                                                }
                                                // Same two-spelling fallback, here for the
                                                // second-language due message.
                                                try
                                                {
                                                    details.BillDueMessageHi = App.Decrypt(rs["BilldueMessageHi"].ToString());
                                                }
                                                catch
                                                {
                                                    details.BillDueMessageHi = App.Decrypt(rs["BillDueMessageHi"].ToString());
                                                }
                                                
                                                // Rows are inserted one at a time as they are
                                                // decoded, so an exception on a later row leaves the
                                                // earlier rows already in the table.
                                                searchedBillDetailsDatabase.AddSearchedBillDetails(details);
                                                Loading_activity.IsVisible = false;
                                            }
                                            // The list page is pushed with the argument N after
                                            // the loop, even when the array is empty; in that case
                                            // the searched-bill table stays empty.
                                            await Navigation.PushAsync(new SearchedAccountDetailList("N"));
                                        }
                                        else
                                        {

                                            // On the non-name path the temporary list is cleared
                                            // first, so the popup below shows only this search's
                                            // rows, while the saved account list keeps its rows
                                            // from earlier searches.
                                            tempShowListDatabase.DeleteTempShowList();
                                            foreach (var rs in jarr)
                                            {
                                                // Rows inserted into the saved list below carry this
                                                // trimmed value, so later lookups on onlineaccountno
                                                // compare trimmed numbers with trimmed numbers.
                                                string onlineaccountno = App.Decrypt(rs["onlineaccountno"].ToString()).Trim();
                                                string ConsumerName = App.Decrypt(rs["ConsumerName"].ToString());
                                                string address = App.Decrypt(rs["address"].ToString());
                                                string whetherpaymenthistoryavailable = App.Decrypt(rs["whetherpaymenthistoryavailable"].ToString());
                                                string billspresentforpayment = App.Decrypt(rs["billspresentforpayment"].ToString());
                                                string receiptavailable = App.Decrypt(rs["receiptavailable"].ToString());
                                                string periodofbillid = App.Decrypt(rs["periodofbillid"].ToString());
                                                string WhetherLinkedtomobileapp = App.Decrypt(rs["WhetherLinkedtomobileapp"].ToString());
                                                string mobileno = App.Decrypt(rs["mobileno"].ToString());
                                                // Every row this path writes to the saved list is
                                                // tagged with searchedfrom I, on insert as well as
                                                // on update.
                                                string searchedfrom = "I";
                                                string billduemessage ;
                                                // Same spelling fallback as on the consumer-name
                                                // path. A row lacking both spellings aborts the loop
                                                // through the outer catch, leaving the earlier rows
                                                // already written.
                                                try
                                                {
                                                    billduemessage = App.Decrypt(rs["BilldueMessage"].ToString());
                                                }
                                                catch
                                                {
                                                    billduemessage = App.Decrypt(rs["BillDueMessage"].ToString());
                                                }
                                                string BillDueMessageHi;
                                                try
                                                {
                                                    BillDueMessageHi = App.Decrypt(rs["BilldueMessageHi"].ToString());
                                                }
                                                catch
                                                {
                                                    BillDueMessageHi = App.Decrypt(rs["BillDueMessageHi"].ToString());
                                                }
                                                // This is an upsert keyed on onlineaccountno: the
                                                // lookup decides between updating the existing saved
                                                // row and inserting a new one. Searching the same
                                                // account twice in a row therefore leaves one saved
                                                // row, not two. Values pass through EscapeSql before
                                                // being placed between the single quotes of the
                                                // literal.
                                                savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList where onlineaccountno ='" + EscapeSql(onlineaccountno) + "'").ToList();
                                                if (savedAccountLst.Any())
                                                {
                                                    // Every column is overwritten with the latest server
                                                    // values. This includes onlineaccountno itself,
                                                    // which is set to the same value it was matched on.
                                                    savedAccountListDatabase.updateSavedAccountListCustom("update savedAccountList set onlineaccountno='" + EscapeSql(onlineaccountno) + "',ConsumerName='" + EscapeSql(ConsumerName) + "', address='" + EscapeSql(address) + "', whetherpaymenthistoryavailable='" + EscapeSql(whetherpaymenthistoryavailable) + "' ,billspresentforpayment='" + EscapeSql(billspresentforpayment) + "', receiptavailable='" + EscapeSql(receiptavailable) + "', periodofbillid='" + EscapeSql(periodofbillid) + "',WhetherLinkedtomobileapp='" + EscapeSql(WhetherLinkedtomobileapp) + "',mobileno='" + EscapeSql(mobileno) + "', searchedfrom='" + searchedfrom + "' ,billduemessage='" + EscapeSql(billduemessage) + "',billduemessagehi='" + EscapeSql(BillDueMessageHi) + "'  where onlineaccountno ='" + EscapeSql(onlineaccountno) + "'");
                                                }
                                                else
                                                {
                                                    // When no saved row exists for this account, a new
                                                    // SavedAccountList record is built from the same
                                                    // decrypted values and inserted.
                                                    var savedaccountlist = new SavedAccountList();
                                                    savedaccountlist.onlineaccountno = onlineaccountno;
                                                    savedaccountlist.ConsumerName = ConsumerName;
                                                    savedaccountlist.address = address;
                                                    savedaccountlist.whetherpaymenthistoryavailable = whetherpaymenthistoryavailable;
                                                    savedaccountlist.billspresentforpayment = billspresentforpayment;
                                                    savedaccountlist.receiptavailable = receiptavailable;
                                                    savedaccountlist.periodofbillid = periodofbillid;
                                                    savedaccountlist.WhetherLinkedtomobileapp = WhetherLinkedtomobileapp;
                                                    savedaccountlist.mobileno = mobileno;
                                                    savedaccountlist.searchedfrom = searchedfrom;
                                                    savedaccountlist.billduemessage = billduemessage;
                                                    savedaccountlist.billduemessagehi = BillDueMessageHi;

                                                    savedAccountListDatabase.AddSavedAccountList(savedaccountlist);
                                                }

                                                // Every returned row also goes into the temporary
                                                // list, whether it was inserted into the saved list
                                                // or updated there; the temporary record has no
                                                // searchedfrom value set.
                                                var tempshowlist = new TempShowList();
                                                tempshowlist.onlineaccountno = onlineaccountno;
                                                tempshowlist.ConsumerName = ConsumerName;
                                                tempshowlist.address = address;
                                                tempshowlist.whetherpaymenthistoryavailable = whetherpaymenthistoryavailable;
                                                tempshowlist.billspresentforpayment = billspresentforpayment;
                                                tempshowlist.receiptavailable = receiptavailable;
                                                tempshowlist.periodofbillid = periodofbillid;
                                                tempshowlist.WhetherLinkedtomobileapp = WhetherLinkedtomobileapp;
                                                tempshowlist.mobileno= mobileno;
                                                tempshowlist.billduemessage = billduemessage;
                                                tempshowlist.billduemessagehi = BillDueMessageHi;
                                                tempShowListDatabase.AddTempShowList(tempshowlist);
                                                Loading_activity.IsVisible = false;
                                            }
                                            // Builds the popup's display rows directly in SQL.
                                            // App.Language is formatted into the query as a
                                            // number: 0 selects billduemessage and any other value
                                            // selects billduemessagehi, so Language 1 yields case
                                            // when 1 =0, which is false. Localized captions are
                                            // inlined as quoted literals. Each Y flag picks string
                                            // values for visibility, image file and hex colour;
                                            // for example, receiptavailable Y gives 'true',
                                            // ic_receiptgreen.png and #008000, and anything else
                                            // gives 'false', ic_receiptgrey.png and #a9a9a9.
                                            var sql = "Select distinct onlineaccountno,ConsumerName,address," +
                                                string.Format("(case when {0} =0 then billduemessage else billduemessagehi end) billduemessage,",App.Language) +
                                                "'" + App.GetLabelByKey("pay") + "' as paytext,'" + App.GetLabelByKey("bill") + "' as billtext,'" + App.GetLabelByKey("receipt") + "' as receipttext,'" + App.GetLabelByKey("History") + "' as historytext,'" + App.GetLabelByKey("Clear") + "' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from tempShowList  order by onlineaccountno ASC";
                                            // The query result is materialised with ToList before
                                            // binding, and the popup holding the current results
                                            // is then made visible.
                                            listView_currentaccountdetails.ItemsSource = tempShowListDatabase.GetTempShowList(sql).ToList();
                                            popupcurrentrecord.IsVisible = true;


                                            // After the popup is filled, the whole saved list is
                                            // read again. stack_saved is shown only when that list
                                            // holds at least one row.
                                            savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList").ToList();
                                            if (savedAccountLst.Any())
                                            {
                                                // Same projection as the popup query, read from
                                                // savedAccountList instead of tempShowList, so both
                                                // list views bind to identical column names such as
                                                // paytext, receiptimage and historytextcolor.
                                                sql = "Select distinct onlineaccountno,ConsumerName,address, "+string.Format("(case when {0} =0 then billduemessage else billduemessagehi end) billduemessage,",App.Language) +
                                                   "'" + App.GetLabelByKey("pay") + "' as paytext,'" + App.GetLabelByKey("bill") + "' as billtext,'" + App.GetLabelByKey("receipt") + "' as receipttext,'" + App.GetLabelByKey("History") + "' as historytext,'" + App.GetLabelByKey("Clear") + "' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from savedAccountList order by onlineaccountno asc";
                                                listView_savedaccountdetails.ItemsSource = savedAccountListDatabase.GetSavedAccountList(sql).ToList();
                                                stack_saved.IsVisible = true;
                                            }
                                            else
                                            {
                                                stack_saved.IsVisible = false;
                                            }
                                            // The spinner is hidden here as well, because the
                                            // hides inside the loop do not run when the array is
                                            // empty.
                                            Loading_activity.IsVisible = false;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                catch (OperationCanceledException e)
                {

                    // HttpClient reports an elapsed timeout as TaskCanceledException, which
                    // derives from OperationCanceledException, so a timed-out post lands here. The
                    // specific handlers must stay above the Exception handler for the compiler to
                    // accept them.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {

                    // Shows the same RequestTimeout alert as a cancelled request, then hides the
                    // spinner after the alert is dismissed.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    // A socket failure gets its own SocketClosed title but the same noserver text.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception ex)
                {
                    // Any other failure shows the raw exception message, for example a JSON parse
                    // error or a due message missing in both spellings. Tables written before the
                    // failure keep those rows.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {

                // Without internet no request is made and no table is changed.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }

        }

        /// <summary>
        /// Refreshes the saved row for accno by posting a search with M_N set to O and only the
        /// account number filled. The matching saved row is updated in place; when no saved row
        /// matches accno nothing is inserted. The temporary list and popup are left untouched, and
        /// the saved list view is reloaded after the rows are processed.
        /// </summary>
        private async Task GetBillDetailsforsaved(string accno)
        {
            Loading_activity.IsVisible = true;
            // Same spinner pattern as GetBillDetails, but with the updccdtls message.
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("updccdtls"); 
            // Only full internet access proceeds; any other state skips the request and ends with
            // the no-internet alert.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient httpClient = new HttpClient();
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/searchforconsumers");
                    // Same body layout as the search. Empty fields are still encrypted and
                    // URL-encoded rather than left out, so the server receives every field name.
                    HttpContent content = new StringContent("M_N=" + System.Web.HttpUtility.UrlEncode(App.Encrypt("O")) + "&mobileno=" + System.Web.HttpUtility.UrlEncode(App.Encrypt("")) + "&subdivid=" + System.Web.HttpUtility.UrlEncode(App.Encrypt("")) + "&nameofconsumer=" + System.Web.HttpUtility.UrlEncode(App.Encrypt("")) + "&onlineaccountno=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(accno)) + "&cAccessID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accessid)) + "&cAccessKey=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, content);
                    // A non-success status shows the status code's enum name with the unconnect
                    // text and leaves the saved list as it was.
                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), response.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                    else
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // A reply containing //tempuri is reported with the norcf label and is
                        // never parsed.
                        if (result.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            // A non-JSON reply throws here and is reported by the general catch
                            // with its message.
                            JObject parsed = JObject.Parse(result);
                            if (parsed.HasValues)
                            {
                                foreach (var keypair in parsed)
                                {
                                    if (keypair.Key == "searchforconsumers")
                                    {
                                        var jarr = keypair.Value;
                                        // This clears the searched-bill table even though this
                                        // method never writes to it, so a refresh also discards
                                        // any earlier consumer-name results.
                                        searchedBillDetailsDatabase.DeleteSearchedBillDetails();
                                        // Same 50-element limit as the search: a larger reply
                                        // shows the refine alert and leaves the saved list
                                        // unchanged.
                                        if (parsed["searchforconsumers"].Count() > 50)
                                        {
                                            Loading_activity.IsVisible = false;
                                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("refine"), App.GetLabelByKey("Close"));
                                        }
                                        else
                                        {
                                            foreach (var rs in jarr)
                                            {
                                                // Decoded the same way as in GetBillDetails, with
                                                // the account number trimmed.
                                                string onlineaccountno = App.Decrypt(rs["onlineaccountno"].ToString()).Trim();
                                                string ConsumerName = App.Decrypt(rs["ConsumerName"].ToString());
                                                string address = App.Decrypt(rs["address"].ToString());
                                                string whetherpaymenthistoryavailable = App.Decrypt(rs["whetherpaymenthistoryavailable"].ToString());
                                                string billspresentforpayment = App.Decrypt(rs["billspresentforpayment"].ToString());
                                                string receiptavailable = App.Decrypt(rs["receiptavailable"].ToString());
                                                string periodofbillid = App.Decrypt(rs["periodofbillid"].ToString());
                                                string WhetherLinkedtomobileapp = App.Decrypt(rs["WhetherLinkedtomobileapp"].ToString());
                                                string mobileno = App.Decrypt(rs["mobileno"].ToString());
                                                string searchedfrom = "I";
                                                string billduemessage;
                                                // Same BilldueMessage/BillDueMessage fallback; a row
                                                // lacking both spellings ends the loop through the
                                                // outer catch.
                                                try
                                                {
                                                    billduemessage = App.Decrypt(rs["BilldueMessage"].ToString());
                                                }
                                                catch
                                                {
                                                    billduemessage = App.Decrypt(rs["BillDueMessage"].ToString());
                                                }
                                                string BillDueMessageHi;
                                                // Same fallback for the second-language message.
                                                try
                                                {
                                                    BillDueMessageHi = App.Decrypt(rs["BilldueMessageHi"].ToString());
                                                }
                                                catch
                                                {
                                                    BillDueMessageHi = App.Decrypt(rs["BillDueMessageHi"].ToString());
                                                }

                                                var savedaccountlist = new SavedAccountList();
                                                savedaccountlist.onlineaccountno = onlineaccountno;
                                                savedaccountlist.ConsumerName = ConsumerName;
                                                savedaccountlist.address = address;
                                                savedaccountlist.whetherpaymenthistoryavailable = whetherpaymenthistoryavailable;
                                                savedaccountlist.billspresentforpayment = billspresentforpayment;
                                                savedaccountlist.receiptavailable = receiptavailable;
                                                savedaccountlist.periodofbillid = periodofbillid;
                                                savedaccountlist.WhetherLinkedtomobileapp = WhetherLinkedtomobileapp;
                                                savedaccountlist.mobileno = mobileno;
                                                savedaccountlist.searchedfrom = searchedfrom;
                                                savedaccountlist.billduemessage = billduemessage;
                                                savedaccountlist.billduemessagehi = BillDueMessageHi;
                                                // The lookup and the update's where clause both use
                                                // accno, the number that was requested, while the
                                                // update writes back the row's own trimmed account
                                                // number and searchedfrom I.
                                                savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList where onlineaccountno ='" + EscapeSql(accno) + "'").ToList();
                                                if (savedAccountLst.Any())
                                                {
                                                    savedAccountListDatabase.updateSavedAccountListCustom("update savedAccountList set onlineaccountno='" + EscapeSql(onlineaccountno) + "',ConsumerName='" + EscapeSql(ConsumerName) + "', address='" + EscapeSql(address) + "', whetherpaymenthistoryavailable='" + EscapeSql(whetherpaymenthistoryavailable) + "' ,billspresentforpayment='" + EscapeSql(billspresentforpayment) + "', receiptavailable='" + EscapeSql(receiptavailable) + "', periodofbillid='" + EscapeSql(periodofbillid) + "',WhetherLinkedtomobileapp='" + EscapeSql(WhetherLinkedtomobileapp) + "',mobileno='" + EscapeSql(mobileno) + "', searchedfrom='" + searchedfrom + "' ,billduemessage='" + EscapeSql(billduemessage) + "' ,billduemessagehi='" + EscapeSql(BillDueMessageHi) + "' where onlineaccountno ='" + EscapeSql(accno) + "'");
                                                }
                                                // The spinner is hidden per row and again after the
                                                // loop, which covers an empty array.
                                                Loading_activity.IsVisible = false;
                                            }
                                            // The saved list is read again so the view shows the
                                            // refreshed values; stack_saved is shown only when at
                                            // least one saved row exists.
                                            savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList").ToList();
                                            if (savedAccountLst.Any())
                                            {
                                                // Same projection as in GetBillDetails, with
                                                // App.Language choosing billduemessage when it is 0
                                                // and billduemessagehi otherwise, and each Y flag
                                                // picking the green or grey image and colour.
                                                var sql = "Select distinct onlineaccountno,ConsumerName,address, "+string.Format(" (case when {0} =0 then billduemessage else billduemessagehi end)billduemessage,",App.Language)+
                                                    "'"+App.GetLabelByKey("pay")+"' as paytext,'"+App.GetLabelByKey("bill")+"' as billtext,'"+App.GetLabelByKey("receipt")+"' as receipttext,'"+App.GetLabelByKey("History")+"' as historytext,'"+App.GetLabelByKey("Clear")+"' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from savedAccountList order by onlineaccountno asc";
                                                // Results are materialised with ToList before being
                                                // bound to listView_savedaccountdetails.
                                                listView_savedaccountdetails.ItemsSource = savedAccountListDatabase.GetSavedAccountList(sql).ToList();
                                                stack_saved.IsVisible = true;
                                            }
                                            else
                                            {
                                                stack_saved.IsVisible = false;
                                            }
                                            Loading_activity.IsVisible = false;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                catch (OperationCanceledException e)
                {

                    // The same handlers as in GetBillDetails: a cancelled or timed-out request
                    // shows RequestTimeout. The spinner is hidden only after the alert is
                    // dismissed.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {

                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    // A socket failure gets the SocketClosed title with the noserver text.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception ex)
                {
                    // Any other failure shows its exception message. Saved rows updated before the
                    // failure keep their new values.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {

                // Without internet the refresh is skipped and the saved row keeps its old values.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }
    }
}
