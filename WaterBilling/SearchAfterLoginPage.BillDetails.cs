/*
 * Searches the billing service for consumer accounts and keeps the local account tables in step
 * with what it returns. GetBillDetails posts the search form built from the page inputs and
 * decrypts each returned record. Depending on the search mode, it either refills the searched-bill
 * table and opens a result page, or upserts each record into savedAccountList, fills tempShowList
 * and binds both lists on this page. GetBillDetailsforsaved makes the same service call for one
 * stored account number and only refreshes a row that already exists before rebinding the saved
 * list. Both methods share the savedAccountLst field, the local database wrappers and the
 * Loading_activity indicator, which is shown first and hidden on every error path and after
 * records are processed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WaterBilling
{
    public partial class SearchAfterLoginPage : ContentPage
    {
        /// <summary>
        /// Doubles every single quote so a value can sit inside a single-quoted SQL literal: O'Neil
        /// becomes O''Neil. A null value comes back as null through the null-conditional operator.
        /// Every decrypted value that is spliced into hand-built SQL below passes through here.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Runs the consumer search from the page's input fields and routes the decrypted results
        /// by search mode. The reply must be a JSON object; only its searchforconsumers array is
        /// used and any other key is ignored. When more than 50 records come back, nothing is
        /// stored and the user is asked to refine the search.
        /// </summary>
        private async Task GetBillDetails()
        {
            // The indicator goes on before the connectivity check so the user sees progress at
            // once; every error exit below hides it again.
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchaccdtls");
            // Only a full internet connection reported by Xamarin.Essentials proceeds;
            // constrained, local-only or unknown access falls to the no-internet alert at the end.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient client = new HttpClient();
                    // The endpoint path is appended to App.Method_Name and stored as BaseAddress,
                    // and PostAsync then posts to that same absolute address.
                    client.BaseAddress = new Uri(App.Method_Name + "/searchforconsumers");
                    // Each field is encrypted with App.Encrypt first and then URL-encoded, so any
                    // reserved characters in the encrypted text survive form encoding; the order
                    // must stay encrypt-then-encode. The mode comes from M_N, the search values
                    // come from the entry boxes and subdivisonid, and the app access ID and key
                    // are sent with every request.
                    string postData = "M_N=" + HttpUtility.UrlEncode(App.Encrypt(M_N))
                        + "&mobileno=" + HttpUtility.UrlEncode(App.Encrypt(entry_conmobnumber.Text))
                        + "&subdivid=" + HttpUtility.UrlEncode(App.Encrypt(subdivisonid))
                        + "&nameofconsumer=" + HttpUtility.UrlEncode(App.Encrypt(entry_conname.Text))
                        + "&onlineaccountno=" + HttpUtility.UrlEncode(App.Encrypt(entry_onlineaccountno.Text))
                        + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                        + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey));
                    // Declares the body as a UTF-8 form post, matching the key=value&key=value
                    // string built above.
                    StringContent content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage message = await client.PostAsync(client.BaseAddress, content);
                    // A non-2xx reply hides the indicator and shows the status code in front of
                    // the connection message, then returns without touching any local table. For
                    // example, a 500 reply shows as InternalServerError followed by the unconnect
                    // text.
                    if (!message.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), message.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                        return;
                    }
                    else
                    {
                        string contents = await message.Content.ReadAsStringAsync();
                        // A body containing //tempuri never reaches JObject.Parse; the norcf
                        // message is shown and the method returns with local tables unchanged.
                        if (contents.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                            return;
                        }
                        // JObject.Parse throws on a body that is not a JSON object, and that
                        // exception lands in the general Exception handler, which shows the parser
                        // message.
                        var parsed = JObject.Parse(contents);
                        if (parsed.HasValues)
                        {
                            foreach (var v in parsed)
                            {
                                // Only the searchforconsumers property is processed; its value is
                                // expected to be an array of encrypted records.
                                if (v.Key == "searchforconsumers")
                                {
                                    var e = v.Value;
                                    // The searched-bill table is cleared before the size check, so
                                    // a reply with more than 50 records also leaves that table
                                    // empty.
                                    searchedBillDetailsDatabase.DeleteSearchedBillDetails();
                                    // Count() counts the direct children of the token, which for
                                    // the record array is the number of records. A reply of 51 or
                                    // more triggers the refine message, and no record is stored or
                                    // shown.
                                    if (parsed["searchforconsumers"].Count() > 50)
                                    {
                                        Loading_activity.IsVisible = false;
                                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("refine"), App.GetLabelByKey("Close"));
                                    }
                                    else if (rb_consumername.IsChecked)
                                    {
                                        // Consumer-name mode: each record is decrypted into a
                                        // SearchedBillDetails row and stored, and then a separate
                                        // page is pushed instead of filling this page's lists.
                                        foreach (var f in e)
                                        {
                                            SearchedBillDetails searchedBillDetails = new SearchedBillDetails();
                                            // Every field arrives encrypted and is decrypted one
                                            // at a time. The account number is trimmed because
                                            // later lookups match on it exactly. A missing key
                                            // makes the JObject indexer return null, so ToString
                                            // throws and the whole search ends in the general
                                            // Exception handler.
                                            searchedBillDetails.onlineaccountno = App.Decrypt(f["onlineaccountno"].ToString()).Trim();
                                            searchedBillDetails.ConsumerName = App.Decrypt(f["ConsumerName"].ToString());
                                            searchedBillDetails.address = App.Decrypt(f["address"].ToString());
                                            searchedBillDetails.whetherpaymenthistoryavailable = App.Decrypt(f["whetherpaymenthistoryavailable"].ToString());
                                            searchedBillDetails.billspresentforpayment = App.Decrypt(f["billspresentforpayment"].ToString());
                                            searchedBillDetails.receiptavailable = App.Decrypt(f["receiptavailable"].ToString());
                                            searchedBillDetails.periodofbillid = App.Decrypt(f["periodofbillid"].ToString());
                                            searchedBillDetails.WhetherLinkedtomobileapp = App.Decrypt(f["WhetherLinkedtomobileapp"].ToString());
                                            searchedBillDetails.mobileno = App.Decrypt(f["mobileno"].ToString());
                                            // The due message is read first as BilldueMessage. If
                                            // that lookup or its decryption throws, it is read as
                                            // BillDueMessage, so either casing from the service is
                                            // accepted. If both reads fail, the exception reaches
                                            // the outer handler.
                                            try
                                            {
                                                searchedBillDetails.billduemessage = App.Decrypt(f["BilldueMessage"].ToString());
                                            }
                                            catch
                                            {
                                                searchedBillDetails.billduemessage = App.Decrypt(f["BillDueMessage"].ToString());
                                            }
                                            // Same two-casing fallback, applied to the second
                                            // due-message field.
                                            try
                                            {
                                                searchedBillDetails.BillDueMessageHi = App.Decrypt(f["BilldueMessageHi"].ToString());
                                            }
                                            catch
                                            {
                                                searchedBillDetails.BillDueMessageHi = App.Decrypt(f["BillDueMessageHi"].ToString());
                                            }
                                            searchedBillDetailsDatabase.AddSearchedBillDetails(searchedBillDetails);
                                            Loading_activity.IsVisible = false;
                                        }
                                        // The page is pushed only after the loop, so it opens with
                                        // every record already written to the searched-bill table.
                                        await Navigation.PushAsync(new SearchedAccountDetailList("Y"));
                                    }
                                    else
                                    {
                                        // Other modes: the temporary display table is emptied
                                        // first so the popup lists only this search's records,
                                        // while savedAccountList keeps rows from earlier searches.
                                        tempShowListDatabase.DeleteTempShowList();
                                        foreach (var f in e)
                                        {
                                            // Decrypted the same way as in the consumer-name
                                            // branch, but held in locals because each record feeds
                                            // two tables.
                                            string onlineaccountno = App.Decrypt(f["onlineaccountno"].ToString()).Trim();

                                            string ConsumerName = App.Decrypt(f["ConsumerName"].ToString());

                                            string address = App.Decrypt(f["address"].ToString());

                                            string whetherpaymenthistoryavailable = App.Decrypt(f["whetherpaymenthistoryavailable"].ToString());

                                            string billspresentforpayment = App.Decrypt(f["billspresentforpayment"].ToString());

                                            string receiptavailable = App.Decrypt(f["receiptavailable"].ToString());

                                            string periodofbillid = App.Decrypt(f["periodofbillid"].ToString());

                                            string WhetherLinkedtomobileapp = App.Decrypt(f["WhetherLinkedtomobileapp"].ToString());

                                            string mobileno = App.Decrypt(f["mobileno"].ToString());

                                            string billduemessage;

                                            try
                                            {
                                                billduemessage = App.Decrypt(f["BilldueMessage"].ToString());
                                            }
                                            catch
                                            {
                                                billduemessage = App.Decrypt(f["BillDueMessage"].ToString());

                                            }

                                            string billduemessagehi;

                                            try
                                            {
                                                billduemessagehi = App.Decrypt(f["BilldueMessageHi"].ToString());
                                            }
                                            catch
                                            {
                                                billduemessagehi = App.Decrypt(f["BillDueMessageHi"].ToString());

                                            }
                                            // Looks up a saved row with the same trimmed account
                                            // number; the value is passed through EscapeSql
                                            // because the query is assembled as text.
                                            savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList where onlineaccountno ='" + EscapeSql(onlineaccountno) + "'").ToList();
                                            if (savedAccountLst.Any())
                                            {
                                                // For an existing account, every column is
                                                // overwritten in place, keyed on onlineaccountno, so
                                                // a repeated search refreshes the saved row instead
                                                // of adding a second one.
                                                savedAccountListDatabase.updateSavedAccountListCustom("update savedAccountList set onlineaccountno='" + EscapeSql(onlineaccountno) + "',ConsumerName='" + EscapeSql(ConsumerName) + "', address='" + EscapeSql(address) + "', whetherpaymenthistoryavailable='" + EscapeSql(whetherpaymenthistoryavailable) + "' ,billspresentforpayment='" + EscapeSql(billspresentforpayment) + "', receiptavailable='" + EscapeSql(receiptavailable) + "', periodofbillid='" + EscapeSql(periodofbillid) + "',WhetherLinkedtomobileapp='" + EscapeSql(WhetherLinkedtomobileapp) + "',mobileno='" + EscapeSql(mobileno) + "',billduemessage='" + EscapeSql(billduemessage) + "' ,billduemessagehi='" + EscapeSql(billduemessagehi) + "'  where onlineaccountno ='" + EscapeSql(onlineaccountno) + "'");
                                            }
                                            else
                                            {
                                                // For a new account, a row is inserted, so any
                                                // account this search finds becomes a saved account.
                                                SavedAccountList savedAccount = new SavedAccountList();
                                                savedAccount.onlineaccountno = onlineaccountno;
                                                savedAccount.ConsumerName = ConsumerName;
                                                savedAccount.address = address;
                                                savedAccount.whetherpaymenthistoryavailable = whetherpaymenthistoryavailable;
                                                savedAccount.billspresentforpayment = billspresentforpayment;
                                                savedAccount.receiptavailable = receiptavailable;
                                                savedAccount.periodofbillid = periodofbillid;
                                                savedAccount.WhetherLinkedtomobileapp = WhetherLinkedtomobileapp;
                                                savedAccount.mobileno = mobileno;
                                                savedAccount.billduemessage = billduemessage;
                                                savedAccount.billduemessagehi = billduemessagehi;
                                                savedAccountListDatabase.AddSavedAccountList(savedAccount);
                                            }

                                            // Every record, whether it was saved before or not, is
                                            // also copied into tempShowList, and that table is
                                            // what the popup displays.
                                            TempShowList tempShowList = new TempShowList();
                                            tempShowList.onlineaccountno = onlineaccountno;
                                            tempShowList.ConsumerName = ConsumerName;
                                            tempShowList.address = address;
                                            tempShowList.whetherpaymenthistoryavailable = whetherpaymenthistoryavailable;
                                            tempShowList.billspresentforpayment = billspresentforpayment;
                                            tempShowList.receiptavailable = receiptavailable;
                                            tempShowList.periodofbillid = periodofbillid;
                                            tempShowList.WhetherLinkedtomobileapp = WhetherLinkedtomobileapp;
                                            tempShowList.mobileno = mobileno;
                                            tempShowList.billduemessage = billduemessage;
                                            tempShowList.billduemessagehi = billduemessagehi;
                                            tempShowListDatabase.AddTempShowList(tempShowList);
                                            Loading_activity.IsVisible = false;
                                        }

                                        // Builds the popup rows with display-ready columns
                                        // computed in SQL. string.Format puts App.Language into
                                        // the case test: 0 selects billduemessage and any other
                                        // number selects billduemessagehi. Captions from
                                        // GetLabelByKey are embedded as literals. For the receipt,
                                        // history and download columns, Y gives 'true', a green
                                        // image and #008000; anything else gives 'false', a grey
                                        // image and #a9a9a9. For example, receiptavailable='Y'
                                        // yields 'true', ic_receiptgreen.png and #008000.
                                        // duemessagevisibility is 'false' when billduemessage is
                                        // null or empty.
                                        string query = "Select distinct onlineaccountno,ConsumerName,address," + string.Format("(case when {0} =0 then billduemessage else billduemessagehi end) billduemessage,", App.Language) + "'" + App.GetLabelByKey("pay") + "' as paytext,'" + App.GetLabelByKey("bill") + "' as billtext,'" + App.GetLabelByKey("receipt") + "' as receipttext,'" + App.GetLabelByKey("History") + "' as historytext,'" + App.GetLabelByKey("Clear") + "' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from tempShowList  order by onlineaccountno ASC";
                                        // The result is materialised with ToList before binding,
                                        // and the popup is shown even when the reply held no
                                        // records.
                                        listView_currentaccountdetails.ItemsSource = tempShowListDatabase.GetTempShowList(query).ToList();
                                        popupcurrentrecord.IsVisible = true;

                                        // Reloads every saved account, including rows just
                                        // inserted or updated, into the shared savedAccountLst
                                        // field.
                                        savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList").ToList();
                                        if (savedAccountLst.Any())
                                        {
                                            // Applies the same column mapping as the popup query
                                            // to savedAccountList for the saved section, ordered
                                            // by account number.
                                            query = "Select distinct onlineaccountno,ConsumerName,address," + string.Format("(case when {0} =0 then billduemessage else billduemessagehi end) billduemessage,", App.Language) + "'" + App.GetLabelByKey("pay") + "' as paytext,'" + App.GetLabelByKey("bill") + "' as billtext,'" + App.GetLabelByKey("receipt") + "' as receipttext,'" + App.GetLabelByKey("History") + "' as historytext,'" + App.GetLabelByKey("Clear") + "' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from savedAccountList order by onlineaccountno asc";
                                            listView_savedaccountdetails.ItemsSource = savedAccountListDatabase.GetSavedAccountList(query).ToList();
                                            stack_saved.IsVisible = true;
                                            // Each saved account number is passed to
                                            // AddanewAccountNo in turn. Each call is awaited
                                            // before the next starts, in the order
                                            // GetSavedAccountList returned the rows.
                                            for (int i = 0; i < savedAccountLst.Count(); i++)
                                            {
                                                var item = savedAccountLst.ElementAt(i).onlineaccountno;
                                                await AddanewAccountNo(item);
                                            }
                                        }
                                        else
                                        {
                                            stack_saved.IsVisible = false;
                                        }
                                        // Hides the indicator even when the record loop above ran
                                        // zero times.
                                        Loading_activity.IsVisible = false;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // HttpClient reports its own timeout as a TaskCanceledException, which derives
                    // from OperationCanceledException, so a timeout is shown here. Unlike the
                    // non-success path, these handlers hide the indicator only after the alert is
                    // dismissed.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (SocketException ex)
                {
                    // Socket-level failures that surface as SocketException get their own alert
                    // title.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception ex)
                {
                    // Anything else shows the raw exception message, including JSON parse errors,
                    // missing record fields and exceptions thrown during decryption.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                // No request is made without internet access, and local tables and lists stay as
                // they were.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }

        /// <summary>
        /// Refreshes one saved account by sending "O" as M_N with only the account number as search
        /// input. Unlike GetBillDetails, it never inserts: a returned record updates the saved row
        /// only if one already exists for accno, and the saved list is then rebound. There is no
        /// 50-record limit here.
        /// </summary>
        private async Task GetBillDetailsforsaved(string accno)
        {
            Loading_activity.IsVisible = true;
            // The updccdtls label sets a wait text that differs from the search's.
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("updccdtls");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(App.Method_Name + "/searchforconsumers");
                    // The other search fields are sent as encrypted empty strings, so the account
                    // number is the only criterion.
                    string postData = "M_N=" + HttpUtility.UrlEncode(App.Encrypt("O"))
                        + "&mobileno=" + HttpUtility.UrlEncode(App.Encrypt(""))
                        + "&subdivid=" + HttpUtility.UrlEncode(App.Encrypt(""))
                        + "&nameofconsumer=" + HttpUtility.UrlEncode(App.Encrypt(""))
                        + "&onlineaccountno=" + HttpUtility.UrlEncode(App.Encrypt(accno))
                        + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid))
                        + "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey));
                    StringContent content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage message = await client.PostAsync(client.BaseAddress, content);
                    if (!message.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), message.StatusCode + "-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                        return;
                    }
                    else
                    {
                        string contents = await message.Content.ReadAsStringAsync();
                        // Same guard as in GetBillDetails: a //tempuri reply shows norcf and stops
                        // before parsing, leaving the saved list untouched.
                        if (contents.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                            return;
                        }
                        var parsed = JObject.Parse(contents);
                        if (parsed.HasValues)
                        {
                            foreach (var v in parsed)
                            {
                                if (v.Key == "searchforconsumers")
                                {
                                    // Every returned record is processed, but the lookup and
                                    // update below are keyed on accno, not on the record's own
                                    // account number.
                                    foreach (var f in v.Value)
                                    {
                                        // Fields are decrypted as in the search method, and the
                                        // due messages use the same two-casing key fallback.
                                        string onlineaccountno = App.Decrypt(f["onlineaccountno"].ToString()).Trim();

                                        string ConsumerName = App.Decrypt(f["ConsumerName"].ToString());

                                        string address = App.Decrypt(f["address"].ToString());

                                        string whetherpaymenthistoryavailable = App.Decrypt(f["whetherpaymenthistoryavailable"].ToString());

                                        string billspresentforpayment = App.Decrypt(f["billspresentforpayment"].ToString());

                                        string receiptavailable = App.Decrypt(f["receiptavailable"].ToString());

                                        string periodofbillid = App.Decrypt(f["periodofbillid"].ToString());

                                        string WhetherLinkedtomobileapp = App.Decrypt(f["WhetherLinkedtomobileapp"].ToString());

                                        string mobileno = App.Decrypt(f["mobileno"].ToString());

                                        string billduemessage;

                                        try
                                        {
                                            billduemessage = App.Decrypt(f["BilldueMessage"].ToString());
                                        }
                                        catch
                                        {
                                            billduemessage = App.Decrypt(f["BillDueMessage"].ToString());

                                        }
                                        string billduemessagehi;

                                        try
                                        {
                                            billduemessagehi = App.Decrypt(f["BilldueMessageHi"].ToString());
                                        }
                                        catch
                                        {
                                            billduemessagehi = App.Decrypt(f["BillDueMessageHi"].ToString());

                                        }
                                        SavedAccountList savedAccount = new SavedAccountList();
                                        savedAccount.onlineaccountno = onlineaccountno;
                                        savedAccount.ConsumerName = ConsumerName;
                                        savedAccount.address = address;
                                        savedAccount.whetherpaymenthistoryavailable = whetherpaymenthistoryavailable;
                                        savedAccount.billspresentforpayment = billspresentforpayment;
                                        savedAccount.receiptavailable = receiptavailable;
                                        savedAccount.periodofbillid = periodofbillid;
                                        savedAccount.WhetherLinkedtomobileapp = WhetherLinkedtomobileapp;
                                        savedAccount.mobileno = mobileno;
                                        savedAccount.billduemessage = billduemessage;
                                        savedAccount.billduemessagehi = billduemessagehi;
                                        // The existence check uses the requested accno, escaped
                                        // for the SQL text.
                                        savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList where onlineaccountno ='" + EscapeSql(accno) + "'").ToList();
                                        if (savedAccountLst.Any())
                                        {
                                            // Overwrites every column of the row matching accno,
                                            // including onlineaccountno itself, which is set to
                                            // the trimmed value from the reply.
                                            savedAccountListDatabase.updateSavedAccountListCustom("update savedAccountList set onlineaccountno='" + EscapeSql(onlineaccountno) + "',ConsumerName='" + EscapeSql(ConsumerName) + "', address='" + EscapeSql(address) + "', whetherpaymenthistoryavailable='" + EscapeSql(whetherpaymenthistoryavailable) + "' ,billspresentforpayment='" + EscapeSql(billspresentforpayment) + "', receiptavailable='" + EscapeSql(receiptavailable) + "', periodofbillid='" + EscapeSql(periodofbillid) + "',WhetherLinkedtomobileapp='" + EscapeSql(WhetherLinkedtomobileapp) + "',mobileno='" + EscapeSql(mobileno) + "' ,billduemessage='" + EscapeSql(billduemessage) + "' ,billduemessagehi='" + EscapeSql(billduemessagehi) + "'  where onlineaccountno ='" + EscapeSql(accno) + "'");
                                        }
                                        // When no row matches accno, nothing is written for that
                                        // record, and the loop moves on.
                                        Loading_activity.IsVisible = false;
                                    }
                                    // The saved list is re-read and rebound after the loop whether
                                    // or not any row changed, and the saved section is hidden when
                                    // the table is empty.
                                    savedAccountLst = savedAccountListDatabase.GetSavedAccountList("Select * from savedAccountList").ToList();
                                    if (savedAccountLst.Any())
                                    {
                                        // Same display mapping as in GetBillDetails: App.Language
                                        // 0 shows billduemessage and any other value shows
                                        // billduemessagehi.
                                        string query = "Select distinct onlineaccountno,ConsumerName,address," + string.Format(" (case when {0} =0 then billduemessage else billduemessagehi end)billduemessage,", App.Language) + "'" + App.GetLabelByKey("pay") + "' as paytext,'" + App.GetLabelByKey("bill") + "' as billtext,'" + App.GetLabelByKey("receipt") + "' as receipttext,'" + App.GetLabelByKey("History") + "' as historytext,'" + App.GetLabelByKey("Clear") + "' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from savedAccountList order by onlineaccountno asc";
                                        listView_savedaccountdetails.ItemsSource = savedAccountListDatabase.GetSavedAccountList(query).ToList();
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
                catch (OperationCanceledException ex)
                {
                    // The handlers match GetBillDetails: timeouts, socket errors and other
                    // exceptions each show an alert and then hide the indicator.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (SocketException ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), ex.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                // Without internet no request is sent, and the saved list keeps its current
                // contents.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }
    }
}
