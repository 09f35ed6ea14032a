/*
 * Shows a PDF in a web view under localized labels and lets the user open it outside the app. On
 * iOS the URL loads directly; on other platforms it is wrapped in the Google Docs viewer.
 * Navigation events show and hide a loading indicator. The back and toolbar buttons both call
 * App.sethomeclickonInstantpages.
 */
using System;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WaterBilling
{
    public partial class WebviewDownloadPage : ContentPage
    {
        /// <summary>
        /// Keeps the raw URL so the download button opens the file itself, not the viewer wrapper.
        /// </summary>
        string pdfurl = "";
        string urlencoded = "";
        public WebviewDownloadPage(string url)
        {
            InitializeComponent();
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            lbl_loading.Text = App.GetLabelByKey("loading");
            btn_back.Text = App.GetLabelByKey("back");
            btn_download.Text = App.GetLabelByKey("Download");
            pdfurl = url;
            if (Device.RuntimePlatform == "iOS")
            {
                urlencoded = url;
                webView.Source = new Uri(url);
            }
            else
            {
                // Encoding keeps '&' or '?' in the PDF URL from splitting the viewer's query;
                // "a.pdf?x=1&y=2" stays one url value.
                urlencoded = "https://docs.google.com/viewer?url=" + HttpUtility.UrlEncode(url) + "&embedded=true";
                webView.Source = new Uri(urlencoded);
            }

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Animates to 90% over 900 ms; OnNavigated hides the bar instead of filling it.
            await progress.ProgressTo(.9, 900, Easing.SpringIn);
        }

        protected void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            stack_loading.IsVisible = true;
            progress.IsVisible = true;
        }

        protected void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            stack_loading.IsVisible = false;
            progress.IsVisible = false;
        }

        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonInstantpages();
        }

        void btn_back_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonInstantpages();
        }

        void btn_download_Clicked(object sender, EventArgs e)
        {
            // Hands the raw URL to the system, so an external browser or PDF app handles the
            // download.
            Launcher.OpenAsync(new Uri(pdfurl));
        }
    }
}
