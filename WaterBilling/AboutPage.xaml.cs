/*
 * Builds an informational page whose labels are filled with text looked up by key through
 * App.GetLabelByKey, and whose tap handlers hand tel, https or mailto URIs to the
 * Xamarin.Essentials Launcher so the platform's dialer, browser or mail app opens. The two email
 * handlers first copy the address to the clipboard, then open the mailto URI.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
        {
           public AboutPage()

            {
             
                // The named controls below exist only after InitializeComponent runs, so the label
                // assignments must follow it.
                InitializeComponent();
                abttitle.Title = App.GetLabelByKey("abtus");
                lbl_appname.Text = App.GetLabelByKey("appname");
                lbl_depttname.Text = App.GetLabelByKey("deptt");
                Lbl_TORTERIO.Text = App.GetLabelByKey("footer");
                lbl_Email.Text = App.GetLabelByKey("nicemailinfo");
                lbl_Website.Text = App.GetLabelByKey("nicwebsiteinfo");
                lbl_callus.Text = App.GetLabelByKey("niccontactinfo");
                lbl_helpdesk.Text = App.GetLabelByKey("Helpdesk");
                // Track records this launch in the version history; the label then shows the
                // looked-up prefix directly followed by the current version string.
                VersionTracking.Track();
                lbl_versionno.Text = App.GetLabelByKey("Version")+VersionTracking.CurrentVersion;


            }

            private void Deptt_Call(object sender, EventArgs e)
            {
                 // The tel scheme lets the platform's dialer place the call.
                 Xamarin.Essentials.Launcher.OpenAsync("tel:+10000000001");
            }

            private void deptt_WebSite(object sender, EventArgs e)
            {
                Xamarin.Essentials.Launcher.OpenAsync(new System.Uri("https://department.example/"));
            }

            private async void Deptt_email(object sender, EventArgs e)
            {
                await Clipboard.SetTextAsync("department@mail.example");
                // The mail app opens only when the clipboard reports text.
                if (Xamarin.Essentials.Clipboard.HasText)
                {
                    await Launcher.OpenAsync(new System.Uri("mailto:department@mail.example"));
                }
            }
                private void helpdesk_Call(object sender, EventArgs e)
            {
                 Xamarin.Essentials.Launcher.OpenAsync("tel:+10000000002");
            }
            private async void helpdesk_email(object sender, EventArgs e)
            {
                // Same copy-then-launch order as the department email handler.
                await Clipboard.SetTextAsync("helpdesk@mail.example");
                if (Clipboard.HasText)
                {
                    await Launcher.OpenAsync(new System.Uri("mailto:helpdesk@mail.example"));
                }
            }
        }
    
}
