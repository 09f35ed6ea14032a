/*
 * Three lookups for the pay page, each run against a remote service. One checks that the entered
 * online account number exists and, if so, goes on to fetch bill details. One downloads the
 * division list into a local table and reloads a sorted list from it. One downloads the
 * subdivisions of a given division and binds them to a picker. The three share one pattern: show
 * the loading overlay with a status line, check connectivity, POST a URL-encoded form of encrypted
 * values plus the access id and key, read the JSON property named after the endpoint, decrypt its
 * fields, and report failures through alerts.
 */
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    public partial class InstantPayPage : ContentPage
    {
        /// <summary>
        /// Shows the overlay, then calls the server only when checkvalidation returns true. Each
        /// element under the "checkWhetherOnlineAccountNo" property is checked, and a decrypted
        /// "Exists" hands control to GetBillDetails. Any other value shows the "noaccount" alert.
        /// </summary>
        async Task checkvalidAccountNo()
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("validatingacc");
            if (await checkvalidation() == true)
            {
                try
                {
                    // The connectivity state is read once here and kept in current; both branches
                    // below compare against this saved value.
                    var current = Xamarin.Essentials.Connectivity.NetworkAccess;
                    if (current == Xamarin.Essentials.NetworkAccess.Internet)
                    {
                        using HttpClient httpClient = new HttpClient();
                        // The full endpoint URL is stored as BaseAddress and then passed again as
                        // the request URI to PostAsync, so the POST goes to exactly this address.
                        httpClient.BaseAddress = new Uri(App.Method_Name + "/checkWhetherOnlineAccountNo");
                        // The account number is upper-cased before encryption, so "ab12" is sent
                        // as "AB12". Each encrypted value is URL-encoded so that any '&', '=' or
                        // '+' in it cannot split or alter the form fields.
                        HttpContent cont = new StringContent("mOnlineaccountNo=" + HttpUtility.UrlEncode(App.Encrypt(entry_onlineaccountno.Text.ToUpper())) + "&cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid))+ "&cAccessKey=" + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                        HttpResponseMessage hrm = await httpClient.PostAsync(httpClient.BaseAddress, cont);
                        if (hrm.IsSuccessStatusCode)
                        {
                            string json = await hrm.Content.ReadAsStringAsync();
                            // A body containing "//tempuri" is treated as no usable reply. It gets
                            // the "norcf" alert and is never parsed as JSON.
                            if (json.Contains("//tempuri"))
                            {
                                Loading_activity.IsVisible = false;
                                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                            }
                            else
                            {
                                // JObject.Parse throws on text that is not a JSON object. The
                                // general Exception handler below catches that and shows its
                                // message.
                                var resObj = Newtonsoft.Json.Linq.JObject.Parse(json);
                                if (resObj.HasValues)
                                {
                                    // Only the top-level property named after the endpoint is
                                    // read; other properties are ignored. If that property is
                                    // absent, no alert is shown and the overlay is simply hidden
                                    // at the end of the try.
                                    foreach (var x in resObj)
                                    {
                                        if (x.Key == "checkWhetherOnlineAccountNo")
                                        {
                                            foreach (var resp in x.Value)
                                            {
                                                // resp["Column1"] must be present. A missing column
                                                // makes ToString fail, and that failure lands in the
                                                // general catch. The value is decrypted before it is
                                                // compared with "Exists", and the comparison is
                                                // case-sensitive.
                                                if (App.Decrypt(resp["Column1"].ToString()).Equals("Exists"))
                                                {
                                                    if (current == Xamarin.Essentials.NetworkAccess.Internet)
                                                    {
                                                        // The overlay is hidden before GetBillDetails runs,
                                                        // so that method starts with the overlay cleared.
                                                        Loading_activity.IsVisible = false;
                                                        await GetBillDetails();
                                                    }
                                                    else
                                                    {
                                                        Loading_activity.IsVisible = false;
                                                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("Close"));
                                                    }
                                                }
                                                else
                                                {
                                                    Loading_activity.IsVisible = false;
                                                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noaccount"), App.GetLabelByKey("Close"));
                                                }
                                            }


                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Loading_activity.IsVisible = false;
                            // The HTTP status code prefixes the message. A 404 reply, for example,
                            // reads "NotFound-" followed by the "unconnect" and "tryagain" texts.
                            await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{hrm.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));

                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                        Loading_activity.IsVisible = false;
                    }
                    // Runs after every path that throws no exception, including the case where the
                    // expected property is missing, so the overlay never stays up after a
                    // completed request.
                    Loading_activity.IsVisible = false;

                }
                catch (OperationCanceledException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    // Socket errors get their own alert title, "SocketClosed", but share the
                    // "noserver" body text with the timeout handlers.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    // Unexpected failures, such as a parse error or a missing column, show the raw
                    // exception message as the alert body.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
        }
        /// <summary>
        /// Unlike checkvalidAccountNo, the connectivity test sits outside the try. With no
        /// internet, the alert is shown and the overlay hidden without any request. On success,
        /// iPHDivisonslist is refreshed from the local database rather than from the reply itself.
        /// </summary>
        async Task GetIPHDivisons()
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchjsv");
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient httpClient = new HttpClient();
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/getiphdivisions");
                    // The division list needs no filter value, so the form carries only the
                    // encrypted access id and key.
                    HttpContent cont = new StringContent("cAccessID=" + HttpUtility.UrlEncode(App.Encrypt(App.accessid))+"&cAccessKey="+ HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage hrm = await httpClient.PostAsync(httpClient.BaseAddress, cont);
                    if (hrm.IsSuccessStatusCode)
                    {
                        string json = await hrm.Content.ReadAsStringAsync();
                        if (json.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            var resObj = Newtonsoft.Json.Linq.JObject.Parse(json);
                            if (resObj.HasValues)
                            {
                                foreach (var x in resObj)
                                {
                                    if (x.Key == "getiphdivisions")
                                    {
                                        var Data = x.Value;
                                        // Every stored division is deleted before the new rows are
                                        // inserted, so the table mirrors the last reply. This
                                        // happens only when the "getiphdivisions" property is
                                        // present; otherwise the old rows stay.
                                        DivisonDatabase.DeleteIPHDivison();
                                        // A single IPHDivison instance is refilled for every row
                                        // and passed to AddIPHDivison each time.
                                        IPHDivison divison = new IPHDivison();
                                        foreach (var resp in Data)
                                        {
                                            // Both officeid and officename arrive encrypted and
                                            // are stored decrypted.
                                            divison.officeid = App.Decrypt(resp["officeid"].ToString());
                                            divison.officename = App.Decrypt(resp["officename"].ToString());
                                            DivisonDatabase.AddIPHDivison(divison);
                                        }
                                    }
                                }
                            }
                        }
                        // This reload also runs after the "//tempuri" alert and when the expected
                        // property is missing, so the list then falls back to whatever rows are
                        // already stored. Rows with an empty officename are dropped and the rest
                        // are sorted ascending. For example, stored names "North", "" and "East"
                        // give the list East, North.
                        iPHDivisonslist = DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC").ToList();
                        Loading_activity.IsVisible = false;

                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        // A non-success status leaves the local table and iPHDivisonslist
                        // untouched.
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{hrm.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));
                    }
                }
                catch (OperationCanceledException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                // The alert is awaited before the overlay is hidden, so the overlay stays up until
                // the user closes the alert.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }
        /// <summary>
        /// Fetches the subdivisions of the division whose id is passed as divid. It replaces the
        /// local subdivision table, then fills picker_subdivison from that table and selects the
        /// first entry.
        /// </summary>
        async Task GetIPHSubDivisons(String divid)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("fetchjsvsub");
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using HttpClient httpClient = new HttpClient();
                    httpClient.BaseAddress = new Uri(App.Method_Name + "/getiphsubdivisions");
                    // The division id is encrypted and URL-encoded like the credentials and sent
                    // as the "divid" form field.
                    HttpContent cont = new StringContent("divid=" + HttpUtility.UrlEncode(App.Encrypt(divid))+ "&cAccessID="
                        + HttpUtility.UrlEncode(App.Encrypt(App.accessid))+ "&cAccessKey="
                        + HttpUtility.UrlEncode(App.Encrypt(App.accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");
                    HttpResponseMessage hrm = await httpClient.PostAsync(httpClient.BaseAddress, cont);
                    if (hrm.IsSuccessStatusCode)
                    {
                        string json = await hrm.Content.ReadAsStringAsync();
                        if (json.Contains("//tempuri"))
                        {
                            Loading_activity.IsVisible = false;
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("norcf"), App.GetLabelByKey("Close"));
                        }
                        else
                        {
                            var resObj = Newtonsoft.Json.Linq.JObject.Parse(json);
                            if (resObj.HasValues)
                            {
                                foreach (var x in resObj)
                                {
                                    if (x.Key == "getiphsubdivisions")
                                    {
                                        var Data = x.Value;
                                        // Clearing the whole table means it holds only the
                                        // subdivisions of the most recently fetched division,
                                        // never a mix from several divisions.
                                        subDivisonDatabase.DeleteIPHSubDivison();
                                        // As with divisions, one IPHSubDivison object is reused
                                        // and refilled for each row before every AddIPHSubDivison
                                        // call.
                                        IPHSubDivison subDivison = new IPHSubDivison();
                                        foreach (var resp in Data)
                                        {
                                            subDivison.officeid = App.Decrypt(resp["officeid"].ToString());
                                            subDivison.officename = App.Decrypt(resp["officename"].ToString());
                                            subDivisonDatabase.AddIPHSubDivison(subDivison);
                                        }
                                    }
                                }
                            }
                        }
                        // Unlike the division query, this one does not exclude empty office names.
                        // Every stored row is listed, sorted by officename.
                        iPHSubDivisonsList = subDivisonDatabase.GetIPHSubDivison("Select * from IPHSubDivison order by officename ASC").ToList();
                        // The picker's items are replaced whenever this query runs, including
                        // after a "//tempuri" reply, when it shows the rows still stored.
                        picker_subdivison.ItemsSource = iPHSubDivisonsList;
                        // Each picker entry shows the officename property of its IPHSubDivison
                        // item.
                        picker_subdivison.ItemDisplayBinding = new Binding("officename");
                        // Setting SelectedIndex to 0 selects the first subdivision alphabetically,
                        // so the picker never starts with nothing chosen when rows exist.
                        picker_subdivison.SelectedIndex = 0;
                        Loading_activity.IsVisible = false;
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        // A failed status leaves the picker with its previous items and selection.
                        await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), $"{hrm.StatusCode}-" + App.GetLabelByKey("unconnect") + "\n" + App.GetLabelByKey("tryagain"), App.GetLabelByKey("Close"));

                    }



                }
                catch (OperationCanceledException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("RequestTimeout"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("SocketClosed"), App.GetLabelByKey("noserver"), App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    // Exception messages are shown as-is, which also covers failures from the
                    // subdivision database calls inside the try.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("Exception"), e.Message, App.GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
            }
            else
            {
                // Without internet no request is made, and the picker keeps its previous contents.
                await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }
    }
}
