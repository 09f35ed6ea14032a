/*
 * Holds the app-wide state and helpers that the pages share. The embedded settings and the
 * two-language labels load once, when the type initializes. The constructor reads the saved
 * language, then picks the start page by whether UserMaster has any row. Encrypt and Decrypt use
 * one AES key and IV derived from CipherKey, and GetDetailsByMobileNo uses both: it posts
 * encrypted form fields and stores the decrypted reply rows as BillDetails. The remaining members
 * validate text, read the device IPv4 address and location, and forward photo helpers to MainPage.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WaterBilling
{
    public partial class App : Application
    {
        /// <summary>
        /// Static initializers run top to bottom, so settings must stay above CipherKey, accessid
        /// and accesskey, which read from it; a missing resource makes the whole type initializer
        /// fail.
        /// </summary>
        static readonly JObject settings = JObject.Parse(Resource("settings.json"));
        static readonly Dictionary<string, string[]> labels = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(Resource("labels.json"));
        static readonly string CipherKey = (string)settings["CipherKey"];

        public static string accessid = (string)settings["accessid"];
        public static string accesskey = (string)settings["accesskey"];
        public static int Language;
        public static int CurrentTabpageIndex;
        public static string consumernametoshow;
        public static double Latitude, Longitude;
        public static double? Accuracy;

        public static string Method_Name
        {
            get
            {
                // A non-empty environment variable overrides the settings value; trailing slashes
                // are trimmed so that a base ending in "/" still joins "/getdetailsbymobileno"
                // with a single slash.
                string url = Environment.GetEnvironmentVariable("WATERBILLING_METHOD_NAME");
                return (string.IsNullOrEmpty(url) ? (string)settings["Method_Name"] : url).TrimEnd('/');
            }
        }

        public App()
        {
            // The language is read before Home builds the first page, so any label fetched during
            // that build uses the saved choice.
            Language = Getsavedlanguage();
            MainPage = Home(() => new MainPage());
        }

        static string Resource(string name)
        {
            using (StreamReader reader = new StreamReader(typeof(App).Assembly.GetManifestResourceStream(name)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// guestHome is a factory, so the guest page is built only when UserMaster is empty; any
        /// row there opens the dashboard tabs instead.
        /// </summary>
        static NavigationPage Home(Func<Page> guestHome)
        {
            bool signedin = new UserMasterDatabase().GetUserMaster("Select * from UserMaster").Any();
            return new NavigationPage(signedin ? new UserTabbedPage(new DashBoardPage()) : guestHome())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        public static void sethomeclickonpages()
        {
            Current.MainPage = Home(() => new MainPage());
        }

        public static void sethomeclickonInstantpages()
        {
            Current.MainPage = Home(() => new InstantPayPage());
        }

        public static string GetLabelByKey(string key)
        {
            // A null or unknown key comes back unchanged, so a missing label shows its key;
            // Language 0 takes index 0 of the entry, and any other value takes index 1, which must
            // exist.
            return key != null && labels.TryGetValue(key, out string[] text) ? text[Language == 0 ? 0 : 1] : key;
        }

        public static int Getsavedlanguage()
        {
            LanguageMaster saved = new LanguageMasterDatabase().GetLanguageMaster("Select * from LanguageMaster").FirstOrDefault();
            // Only the first row counts: the string "1" gives 1, and any other value, or no row at
            // all, gives 0.
            return saved?.Language == "1" ? 1 : 0;
        }

        /// <summary>
        /// SHA-256 of CipherKey gives a 32-byte AES-256 key and MD5 gives the 16-byte IV, so the IV
        /// is fixed and decryption needs both derived from the same CipherKey.
        /// </summary>
        static Aes Cipher()
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(CipherKey));
            aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(CipherKey));
            return aes;
        }

        public static string Encrypt(string plain)
        {
            if (string.IsNullOrEmpty(plain))
                return "";
            // PKCS7 always adds padding: 5 UTF-8 bytes become one 16-byte block (24 Base64
            // characters), and 16 bytes become 32 (44 characters).
            using (Aes aes = Cipher())
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV, PaddingMode.PKCS7));
        }

        public static string Decrypt(string cipher)
        {
            if (string.IsNullOrWhiteSpace(cipher))
                return "";
            // Bad Base64, a different key or broken padding all return "", which callers cannot
            // tell apart from empty input.
            try
            {
                using (Aes aes = Cipher())
                    return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher.Trim()), aes.IV));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Null is treated as "" and every pattern needs at least one character, so null and empty
        /// text fail all five checks.
        /// </summary>
        public static bool isNumeric(string text) => Regex.IsMatch(text ?? "", @"^[0-9]+$");
        public static bool isNumericSlash(string text) => Regex.IsMatch(text ?? "", @"^[0-9/]+$");
        public static bool isAlphabetonly(string text) => Regex.IsMatch(text ?? "", @"^[\p{L}\p{M}\s]+$");
        public static bool isAlphaNumeric(string text) => Regex.IsMatch(text ?? "", @"^[\p{L}\p{M}\p{Nd}\s]+$");
        public static bool isemail(string text) => Regex.IsMatch(text ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static async Task GetDetailsByMobileNo(string mobileNo)
        {
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(Method_Name + "/getdetailsbymobileno");
                // Each value is encrypted, then URL-encoded, because Base64 can contain +, / and
                // =.
                string item = "mMobileNo=" + HttpUtility.UrlEncode(Encrypt(mobileNo)) + "&cAccessID=" + HttpUtility.UrlEncode(Encrypt(accessid)) + "&cAccessKey=" + HttpUtility.UrlEncode(Encrypt(accesskey));
                HttpResponseMessage response = await client.PostAsync(client.BaseAddress, new StringContent(item, Encoding.UTF8, "application/x-www-form-urlencoded"));
                if (!response.IsSuccessStatusCode)
                {
                    await Current.MainPage.DisplayAlert(GetLabelByKey("appname"), response.StatusCode + "-" + GetLabelByKey("unconnect") + "\n" + GetLabelByKey("tryagain"), GetLabelByKey("Close"));
                    return;
                }
                JObject json = JObject.Parse(await response.Content.ReadAsStringAsync());
                // If the reply has no getdetailsbymobileno array, the local rows stay as they
                // were; an empty array clears them.
                if (json["getdetailsbymobileno"] is JArray rows)
                {
                    BillDetailsDatabase billDetailsDatabase = new BillDetailsDatabase();
                    // Rows are replaced, not merged; an exception partway through leaves only the
                    // rows inserted before it.
                    billDetailsDatabase.DeleteBillDetails();
                    foreach (JObject row in rows)
                    {
                        JObject plain = new JObject();
                        foreach (JProperty column in row.Properties())
                            plain[column.Name] = Decrypt(column.Value.ToString());
                        billDetailsDatabase.AddBillDetails(plain.ToObject<BillDetails>());
                    }
                }
            }
            catch (SocketException)
            {
                await Current.MainPage.DisplayAlert(GetLabelByKey("SocketClosed"), GetLabelByKey("noserver"), GetLabelByKey("close"));
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is TimeoutException)
            {
                await Current.MainPage.DisplayAlert(GetLabelByKey("RequestTimeout"), GetLabelByKey("noserver"), GetLabelByKey("close"));
            }
            catch (Exception ex)
            {
                await Current.MainPage.DisplayAlert(GetLabelByKey("Exception"), ex.Message, GetLabelByKey("close"));
            }
        }

        public static Task<string> GetIPAddress()
        {
            IPAddress address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return Task.FromResult((address ?? IPAddress.Loopback).ToString());
        }

        public static string ConvertToBase64(Stream stream)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return Convert.ToBase64String(memory.ToArray());
            }
        }

        public static void update()
        {
            VersionTracking.Track();
        }

        public static Task<string[]> UploadPhoto(Image image) => WaterBilling.MainPage.UploadPhoto(image);
        public static string PhotoBase64 => WaterBilling.MainPage.PhotoBase64;
        public static MediaFile imagememroystreamsource => WaterBilling.MainPage.imagememroystreamsource;

        public static async Task GetLocation()
        {
            // The values are cleared before the await, so a failure leaves 0, 0 and a null
            // accuracy instead of an earlier fix; failures propagate to the caller.
            Latitude = Longitude = 0;
            Accuracy = null;
            Location location = await Geolocation.GetLocationAsync() ?? throw new InvalidOperationException(GetLabelByKey("unablefetchlocation"));
            Latitude = location.Latitude;
            Longitude = location.Longitude;
            Accuracy = location.Accuracy;
        }
    }
}
