/*
 * A Xamarin.Forms page that loads its compiled XAML, then fills its three labels with text looked
 * up by key through the app.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressDialogPage : ContentPage {

        public ProgressDialogPage() {
            // Must run first, because it creates the named label fields that the next lines set.
            this.InitializeComponent();
            lbl_appname.Text = WaterBilling.App.GetLabelByKey("appname");
            lbl_depttname.Text = WaterBilling.App.GetLabelByKey("deptt");
            lbl_PleaseWait.Text = WaterBilling.App.GetLabelByKey("plswait");
        }
    }
}
