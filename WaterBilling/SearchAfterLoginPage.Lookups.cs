/*
 * Server lookups for the logged-in search page, built on one shared pattern. Each method checks
 * for an Internet connection, POSTs a form-encoded body of encrypted, URL-encoded fields to an
 * endpoint under Method_Name, and reads the JSON array stored under the key named after that
 * endpoint. checkvalidAccountNo checks that an online account number exists and then hands off to
 * GetBillDetails. GetIPHDivisons and GetIPHSubDivisons replace locally stored office lists and
 * reload them into page fields, and the sub-division method also fills picker_subdivison. Every
 * method reports failures through localized alerts and hides Loading_activity on its failure
 * paths.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static WaterBilling.App;
namespace WaterBilling
{
    public partial class SearchAfterLoginPage : ContentPage
    {
        /// <summary>
        /// Confirms that the typed online account number exists on the server, then calls
        /// GetBillDetails. Unlike the other two methods it never sets Loading_activity visible
        /// itself, so the caller is expected to show the loader.
        /// </summary>
        async Task checkvalidAccountNo()
        {
            // The label is replaced before validation runs, so it changes even when
            // checkvalidation then fails.
            lbl_PleaseWait.Text=GetLabelByKey("plswait")+"\n"+GetLabelByKey("validatingacc");
            // When checkvalidation() returns false, the method ends here with no request and no
            // alert of its own.
            if (await checkvalidation())
            {
                // Connectivity is read once here. The same captured value is the one tested again
                // before GetBillDetails.
                var accesscheck = Connectivity.NetworkAccess;
                if (accesscheck == NetworkAccess.Internet)
                {
                    try
                    {

                    using HttpClient httpClient = new HttpClient()
                    {
                        BaseAddress = new Uri(Method_Name + "/checkWhetherOnlineAccountNo")
                    };
                    // The account number is upper-cased before encryption, so "ab12" and "AB12"
                    // send the same value. Each encrypted value is URL-encoded so reserved
                    // characters such as '+' or '=' survive the form body.
                    StringContent contentData = new StringContent("mOnlineaccountNo=" +
                    HttpUtility.UrlEncode(Encrypt(entry_onlineaccountno.Text.ToUpper())) +
                    "&cAccessID=" + HttpUtility.UrlEncode(Encrypt(accessid)) +
                    "&cAccessKey=" + HttpUtility.UrlEncode(Encrypt(accesskey)), Encoding.UTF8, "application/x-www-form-urlencoded");

                    // The request is posted to BaseAddress itself, which already holds the full
                    // endpoint path.
                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, contentData);

                    // On a non-2xx status the alert shows the status name first, e.g. "NotFound-"
                    // followed by the localized connect-failure text.
                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(GetLabelByKey("appname"), String.Format("{0}-", response.StatusCode)+GetLabelByKey("unconnect")+ "\n" +GetLabelByKey("tryagain"), GetLabelByKey("Close"));
                        return;
                    }
                    var content = await response.Content.ReadAsStringAsync();
                    // A body containing this marker is treated as a server-side failure, and JSON
                    // parsing is skipped.
                    if (content.Contains("//tempuri"))
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert(GetLabelByKey("appname"), GetLabelByKey("norcf"), GetLabelByKey("Close"));
                        return;
                    }
                    // A body that is neither JSON nor carries the marker throws here and falls to
                    // the general Exception handler, which shows the parser's message.
                    var json = JObject.Parse(content);
                    if (json.HasValues)
                    {
                        foreach (var pair in json)
                        {
                            // The expected shape is an object whose key matches the endpoint name
                            // and whose value is an array of rows. Any other keys are ignored.
                            if (pair.Key == "checkWhetherOnlineAccountNo")
                            {
                                foreach (JToken item in pair.Value)
                                {
                                    // Each row acts on its own. If the array held two rows,
                                    // GetBillDetails or the "noaccount" alert would run twice. An
                                    // empty array does nothing, with no alert.
                                    if (Decrypt(item["Column1"].ToString()).Equals("Exists"))
                                    {
                                        if (accesscheck == NetworkAccess.Internet)
                                        {
                                            await GetBillDetails();
                                        }
                                        else
                                        {
                                            await Application.Current.MainPage.DisplayAlert(GetLabelByKey("appname"), GetLabelByKey("nointernet"), GetLabelByKey("Close"));
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert(GetLabelByKey("appname"), GetLabelByKey("noaccount"), GetLabelByKey("Close"));
                                    }
                                }
                            }
                        }
                            return;
                        }
                    }
                    catch (OperationCanceledException e)
                    {
                        // The handler order matters because Exception must come last. HttpClient
                        // reports its timeout (100 seconds by default) as TaskCanceledException, a
                        // subclass of OperationCanceledException, so a slow server lands here.
                        await Application.Current.MainPage.DisplayAlert(GetLabelByKey("RequestTimeout"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                        Loading_activity.IsVisible = false;
                    }
                    catch (System.TimeoutException e)
                    {
                        await Application.Current.MainPage.DisplayAlert(GetLabelByKey("RequestTimeout"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                        Loading_activity.IsVisible = false;
                    }
                    catch (System.Net.Sockets.SocketException e)
                    {
                        await Application.Current.MainPage.DisplayAlert(GetLabelByKey("SocketClosed"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                        Loading_activity.IsVisible = false;
                    }
                    catch (Exception e)
                    {
                        await Application.Current.MainPage.DisplayAlert(GetLabelByKey("Exception"), e.Message, GetLabelByKey("close"));
                        Loading_activity.IsVisible = false;
                    }
                }
                else
                {
                    // This branch shows the alert but leaves Loading_activity as it was.
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("appname"), GetLabelByKey("nointernet"), GetLabelByKey("close"));
                }
            }
        }


        /// <summary>
        /// Refreshes the local IPHDivison table from the server and then loads iPHDivisonslist from
        /// that table. Because the list is reloaded from local storage, it is filled from whatever
        /// the table holds, even when the server reply was skipped.
        /// </summary>
        async Task GetIPHDivisons()
        {
            // The loader is shown here, and every path after it hides it again, including each
            // catch block and the no-Internet branch.
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = GetLabelByKey("plswait")+"\n"+GetLabelByKey("fetchjsv");
            var accesscheck = Connectivity.NetworkAccess;
            if (accesscheck == NetworkAccess.Internet)
            {
                try
                {

                    using HttpClient httpClient = new HttpClient()
                    {
                        BaseAddress = new Uri(Method_Name + "/getiphdivisions")
                    };
                    // The body carries only the access ID and key, so the server returns every
                    // division.
                    StringContent content = new StringContent("cAccessID=" +
                    HttpUtility.UrlEncode(Encrypt(accessid)) +
                    "&cAccessKey=" + HttpUtility.UrlEncode(Encrypt(accesskey)),
                    Encoding.UTF8, "application/x-www-form-urlencoded");

                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, content);

                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        // This failure message is fixed English with an "Ok" button, unlike the
                        // localized texts used elsewhere in this file.
                        await Application.Current.MainPage.DisplayAlert(GetLabelByKey("appname"), String.Format("{0}-Unable to connect server\nPlease try again!", response.StatusCode), "Ok");
                        return;
                    }
                    var JResponseContent = await response.Content.ReadAsStringAsync();
                    // On this path the table is not cleared, so the list reloaded below comes from
                    // previously stored rows.
                    if (JResponseContent.Contains("//tempuri"))
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert(GetLabelByKey("appname"), GetLabelByKey("norcf"), GetLabelByKey("Close"));
                    }
                    else
                    {
                    var iphdivisions = JObject.Parse(JResponseContent);
                    if (iphdivisions.HasValues)
                    {

                        foreach (var divisions in iphdivisions)
                        {
                            if (divisions.Key == "getiphdivisions")
                            {
                                var divisionlist = divisions.Value;
                                // The table is cleared only once the expected key is found, so a
                                // reply without that key keeps the old rows.
                                DivisonDatabase.DeleteIPHDivison();
                                // A single instance is reused. Its two fields are overwritten from
                                // the decrypted row just before each AddIPHDivison call.
                                IPHDivison iPHDivison = new IPHDivison();
                                foreach (JToken iphdivision in divisionlist)
                                {
                                    iPHDivison.officeid = Decrypt(iphdivision["officeid"].ToString());
                                    iPHDivison.officename = Decrypt(iphdivision["officename"].ToString());
                                    DivisonDatabase.AddIPHDivison(iPHDivison);
                                }
                            }
                        }
                    }
                    }
                    // This query drops rows whose officename is empty and sorts the rest by name,
                    // so the list can be shorter than the server's array.
                    iPHDivisonslist =  (DivisonDatabase.GetIPHDivison("Select * from IPHDivison where  officename !='' order by officename ASC")).ToList();
                    Loading_activity.IsVisible = false;
                    
                }
                catch (OperationCanceledException e)
                {
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("RequestTimeout"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("RequestTimeout"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("SocketClosed"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("Exception"), e.Message, GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }

            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(GetLabelByKey("appname"), GetLabelByKey("nointernet"), GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }

        /// <summary>
        /// Fetches the sub-divisions for one division id, replaces the local IPHSubDivison table
        /// with them, and binds the reloaded list to picker_subdivison, selecting its first entry.
        /// </summary>
        async Task GetIPHSubDivisons(string divid)
        {
            Loading_activity.IsVisible = true;
            lbl_PleaseWait.Text = GetLabelByKey("plswait")+"\n"+GetLabelByKey("fetchjsvsub");
            var accesscheck = Connectivity.NetworkAccess;
            if (accesscheck == NetworkAccess.Internet)
            {
                try
                {

                    using HttpClient httpClient = new HttpClient()
                    {
                        BaseAddress = new Uri(Method_Name + "/getiphsubdivisions")
                    };
                    // The division id is encrypted and URL-encoded the same way as the access
                    // credentials.
                    StringContent content = new StringContent("divid=" + HttpUtility.UrlEncode(Encrypt(divid)) +
                     "&cAccessID=" +HttpUtility.UrlEncode(Encrypt(accessid)) +
                    "&cAccessKey=" +HttpUtility.UrlEncode(Encrypt(accesskey)),
                    Encoding.UTF8, "application/x-www-form-urlencoded");

                    HttpResponseMessage response = await httpClient.PostAsync(httpClient.BaseAddress, content);

                    if (!response.IsSuccessStatusCode)
                    {
                        Loading_activity.IsVisible = false;
                        await Application.Current.MainPage.DisplayAlert(GetLabelByKey("appname"), String.Format("{0}-", response.StatusCode)+GetLabelByKey("unconnect")+"\n"+GetLabelByKey("tryagain"),GetLabelByKey("Close"));
                        return;
                    }
                    var JResponseContent = await response.Content.ReadAsStringAsync();
                    if (JResponseContent.Contains("//tempuri"))
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert(GetLabelByKey("appname"), GetLabelByKey("norcf"), GetLabelByKey("Close"));
                    }
                    else
                    {
                    var iphsubdivisions = JObject.Parse(JResponseContent);
                    if (iphsubdivisions.HasValues)
                    {

                        foreach (var divisions in iphsubdivisions)
                        {
                            if (divisions.Key == "getiphsubdivisions")
                            {
                                var divisionlist = divisions.Value;
                                // As with divisions, clearing happens only when the matching key
                                // is present, and one reused instance carries each decrypted row
                                // into AddIPHSubDivison.
                                subDivisonDatabase.DeleteIPHSubDivison();
                                IPHSubDivison iPHSubDivison = new IPHSubDivison();
                                foreach (JToken iphsubdivison in divisionlist)
                                {
                                    iPHSubDivison.officeid = Decrypt(iphsubdivison["officeid"].ToString());
                                    iPHSubDivison.officename = Decrypt(iphsubdivison["officename"].ToString());
                                    subDivisonDatabase.AddIPHSubDivison(iPHSubDivison);
                                }
                            }
                        }
                    }
                    }


                    // Unlike the division query, this one keeps rows with an empty officename.
                    iPHSubDivisonsList = (subDivisonDatabase.GetIPHSubDivison("Select * from IPHSubDivison order by officename ASC")).ToList();

                    
                    // The source is set before the display binding and the index, so officename is
                    // shown for each entry in the list just loaded.
                    picker_subdivison.ItemsSource = iPHSubDivisonsList;
                    picker_subdivison.ItemDisplayBinding = new Binding("officename");
                    // The first sub-division alphabetically becomes the default choice.
                    picker_subdivison.SelectedIndex = 0;
                    Loading_activity.IsVisible = false;
                    
                }
                catch (OperationCanceledException e)
                {
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("RequestTimeout"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.TimeoutException e)
                {
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("RequestTimeout"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("SocketClosed"), GetLabelByKey("noserver"), GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert(GetLabelByKey("Exception"), e.Message, GetLabelByKey("close"));
                    Loading_activity.IsVisible = false;
                }

            }
            else
            {
                // Without Internet, neither the table nor the picker is touched, so the picker
                // keeps whatever it showed before.
                await Application.Current.MainPage.DisplayAlert(GetLabelByKey("appname"), GetLabelByKey("nointernet"), GetLabelByKey("close"));
                Loading_activity.IsVisible = false;
            }
        }
    }
}
