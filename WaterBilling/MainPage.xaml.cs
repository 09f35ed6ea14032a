/*
 * Serves as the app's start screen: it fills its labels and buttons with text from
 * App.GetLabelByKey, calls App.update, and on each button tap replaces the application's root page
 * with a new NavigationPage around the chosen page, using the same bar colours every time. It also
 * captures photos: UploadPhoto takes a rear-camera picture, reads the saved file's bytes through
 * ConvertImageToByteArray, and keeps the Base64 text and the MediaFile in static fields. Those
 * fields outlive the call, so other code can read the latest capture. UploadPhoto returns an empty
 * array whenever nothing usable was captured.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WaterBilling
{
    public partial class MainPage : ContentPage
    {

        /// <summary>
        /// Holds the MediaFile of the most recent successful capture. UploadPhoto sets it before
        /// building its result.
        /// </summary>
        public static MediaFile imagememroystreamsource;
        /// <summary>
        /// Base64 text of the most recent captured file's bytes. It is the same value returned in
        /// slot 0 of UploadPhoto's result.
        /// </summary>
        public static String PhotoBase64;
        public static String uplodaimagefilepath;
        public MainPage()
        {
            // Must run before the text assignments, because the named controls only exist after
            // the XAML is loaded.
            InitializeComponent();
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            lbl_footer.Text = App.GetLabelByKey("footer");
            btn_login.Text = App.GetLabelByKey("login");
            btn_instantpay.Text = App.GetLabelByKey("instantpay");
            btn_apply.Text = App.GetLabelByKey("applynewconn");
            btn_status.Text = App.GetLabelByKey("vwconnstatus");
            lbl_appdesc.Text = App.GetLabelByKey("appdesc");
            btn_changelang.Text = App.GetLabelByKey("changelanguage");
            btn_reportleakage.Text = App.GetLabelByKey("rptleakage");
            btn_viewcompstatus.Text = App.GetLabelByKey("compstsleakage");
            App.update();
        }

        private void btn_login_Clicked(object sender, EventArgs e)
        {
            // Assigning MainPage swaps the whole root page instead of pushing onto a stack, so
            // this screen is not kept behind the new one.
            App.Current.MainPage = new NavigationPage(new LoginPage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        private void btn_instantpay_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new InstantPayPage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        private void btn_apply_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new ApplyForNewConnPage1())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        private void btn_status_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new AppliedConnectionStatusPage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        private void btn_changelang_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new ChangeLanguagePage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        private void btn_reportleakage_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new ReportWaterLeakagePage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        private void btn_viewcompstatus_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new ViewLeakageComplaintStatusPage())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        private async void btn_uploadimage_Clicked(object sender, EventArgs e)
        {
            // An empty array means no photo was taken, so the image panel is revealed only after a
            // successful capture.
            var imagedetails = await UploadPhoto(img_uplodaedimage);
            if (imagedetails.Length != 0)
            {
                stack_uploadedimage.IsVisible = true;
                img_uplodaedimage.IsVisible = true;
            }
        }


        public static async Task<String[]> UploadPhoto(Image image)
        {
            // Slot 0 holds the Base64 data, slot 1 the file extension and slot 2 the source tag
            // "Camera".
            string[] results = new string[3];
            try
            {
                if (!CrossMedia.Current.IsCameraAvailable ||
                 !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("", "No Camera Found", "Close");
                    // Returns an empty array rather than null, so callers can simply test Length.
                    return new string[] { };
                }

                // The file name carries a timestamp down to the second. The photo is taken with
                // the rear camera, saved as JPEG at quality 80 and also stored in the device album
                // with metadata.
                var mediaOptions = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Name = $"Camera{DateTime.Now:yyyyMMddHHmmss}.jpg",
                    SaveToAlbum = true,
                    CompressionQuality = 80,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                    MaxWidthHeight = 800,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                    SaveMetaData = true
                };
                var photo = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

                // A null result, for example from a cancelled capture, is treated like having no
                // camera.
                if (photo == null)
                {
                    return new string[] { };
                }

                imagememroystreamsource = photo;

                ConvertImageToByteArray(photo.Path);

                String extension = "";

                PhotoBase64 = System.Convert.ToBase64String(ConvertImageToByteArray(photo.Path));

                // Takes the last three characters of the path; for example "photo.jpg" gives
                // "jpg".
                extension = photo.Path.Substring(photo.Path.Length - 3);

                // The factory calls GetStream each time the control loads the image, so the
                // preview reads from the MediaFile and not from the Base64 copy.
                image.Source = ImageSource.FromStream(() =>
                {
                    return photo.GetStream();
                });

                results[0] = PhotoBase64;
                results[1] = extension;
                results[2] = "Camera";
                return results;
            }
            catch (Exception ex)
            {
                // Any failure during capture or file reading is shown as an alert with the
                // exception text. It then returns the same empty array as the other failure paths.
                await Application.Current.MainPage.DisplayAlert("", ex.Message, "Close");
                return new string[] { };
            }

        }

        /// <summary>
        /// Opens the file read-only and copies it byte by byte into an array sized to the stream
        /// length. The using block closes the reader and its stream even if a read throws.
        /// </summary>
        public static byte[] ConvertImageToByteArray(string imagePath)
        {
            byte[] result = null;

            using (BinaryReader reader = new BinaryReader(new FileStream(imagePath, FileMode.Open, FileAccess.Read)))
            {
                // A zero-length file gives an empty array and the loop does not run.
                result = new byte[reader.BaseStream.Length];
                for (int i = 0; i < reader.BaseStream.Length; i++)
                {
                    result[i] = reader.ReadByte();
                }
            }
            return result;
        }
    }
}
