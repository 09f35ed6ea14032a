/*
 * Drives the instant-pay screen, where a consumer finds bills by online account number, mobile
 * number, or name within a division and subdivision. The constructor localizes every label, then
 * fills the saved-accounts list from the local savedAccountList table. That query computes per-row
 * display columns (texts, image names, colours, visibility flags), and the cells from
 * CreateAccountCell bind to those column names. When the device is online, divisions are fetched
 * and then bill details for each saved account. The radio buttons set the search mode in M_N, and
 * btn_search_Clicked branches on it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Plugin;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using SQLite;
using Billing.Client.Models;
using Billing.Client.Data.Repositories.Impl;
using Plugin.Media;
using Plugin.Media.Abstractions;
namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstantPayPage : ContentPage
    {

        class UserProfile
        {
            public string username { get; set; }
            public string password { get; set; }
            public string phoneno { get; set; }
            public string email { get; set; }
            public string newpin { get; set; }
            public string status { get; set; }
            public string message { get; set; }
        }
        /// <summary>
        /// M_N holds the search mode: "O" for account number, "M" for mobile, "N" for name.
        /// subdivisonid tracks the picker's current subdivision.
        /// </summary>
        string subdivisonid, divisonid, onlineaccnoforpayment, M_N;
        bool isRowEven;
        List<IPHDivison> iPHDivisonslist;
        List<IPHSubDivison> iPHSubDivisonsList;
        List<SavedAccountList> savedAccountLst;
        List<ViewPaymentReceipt> viewPaymentReceiptslist;
        /// <summary>
        /// Each page instance creates its own set of database helpers.
        /// </summary>
        IPHDivisonDatabase DivisonDatabase = new IPHDivisonDatabase();
        IPHSubDivisonDatabase subDivisonDatabase = new IPHSubDivisonDatabase();
        SavedAccountListDatabase savedAccountListDatabase = new SavedAccountListDatabase();
        ViewPaymentReceiptDatabase viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
        SearchedBillDetailsDatabase searchedBillDetailsDatabase = new SearchedBillDetailsDatabase();
        TempShowListDatabase tempShowListDatabase = new TempShowListDatabase();

        public InstantPayPage()
        {
            InitializeComponent();
            // Every visible string comes from App.GetLabelByKey, so the page follows the app's
            // chosen language.
            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            lbl_heading.Text = App.GetLabelByKey("instantpay");
            btn_search.Text = App.GetLabelByKey("search");
            // The chained assignment gives the radio button and the account-number entry the same
            // localized text.
            rb_onlineaccountno.Content = entry_onlineaccountno.Placeholder = App.GetLabelByKey("onlineaccountno");
            rb_mobile.Content = App.GetLabelByKey("mobile");
            rb_consumername.Content = App.GetLabelByKey("Name");
            entry_conmobnumber.Placeholder = App.GetLabelByKey("entermob");
            entry_conname.Placeholder = App.GetLabelByKey("enName");
            editor_divname.Placeholder = App.GetLabelByKey("selectjsvdiv");
            picker_subdivison.Title = App.GetLabelByKey("jsvsubdiv");
            lbl_tapdiv.Text = App.GetLabelByKey("tapdiv");
            SearchBar_divison.Placeholder = App.GetLabelByKey("typdiv");
            popuprecordCancelbutton.Text = App.GetLabelByKey("close");
            lbl_billgenerated.Text = App.GetLabelByKey("billgenerated");
            PopupYesBtn.Text = PopupconcernYesBtn.Text = App.GetLabelByKey("yes");
            PopupNoBtn.Text = PopupconcernNoBtn.Text = App.GetLabelByKey("no");
            lbl_advpay.Text = App.GetLabelByKey("advpay");
            lbl_nameadkey.Text = lbl_namekey.Text = App.GetLabelByKey("Name");
            lbl_mobileadkey.Text = lbl_mobilekey.Text = App.GetLabelByKey("mobile");
            lbl_accountnumberadkey.Text = lbl_accountnumberkey.Text = App.GetLabelByKey("onlineaccountno");
            entry_advanceamount.Placeholder = App.GetLabelByKey("EnterAmount");
            PopupPaycancelBtn.Text = PopupBtn_cancelcomplaint.Text = btn_divCancel.Text = App.GetLabelByKey("cancel");
            PopupPayBtn.Text = PopupBtn_raisecomplaint.Text = App.GetLabelByKey("pay");
            lbl_raiseconcern.Text = App.GetLabelByKey("raiseconcern");
            lbl_raiseconcern1.Text = App.GetLabelByKey("raiseconcern1");
            lbl_complant.Text = App.GetLabelByKey("comp");
            editor_complaint.Placeholder = App.GetLabelByKey("comp250");

            // Selects account-number search as the default choice; M_N itself is set in
            // rb_search_CheckedChanged.
            rb_onlineaccountno.IsChecked = true;
            // Saved accounts use cells built in code by CreateAccountCell, while current results
            // use the template from CreateAccountTemplate.
            listView_savedaccountdetails.ItemTemplate = new DataTemplate(CreateAccountCell);
            listView_currentaccountdetails.ItemTemplate = CreateAccountTemplate();
            // Only the account numbers are read here; they decide whether the saved section shows
            // and which accounts are refreshed online.
            var saved = savedAccountListDatabase.GetSavedAccountList("Select onlineaccountno from savedAccountList").Select(a => a.onlineaccountno).ToList();
            // App.Language is formatted into the SQL as a number: 0 picks billduemessage, anything
            // else picks billduemessagehi. Localized captions are embedded as string literals.
            // Flags become 'true'/'false' strings plus image names and hex colours. For example,
            // receiptavailable 'Y' gives a green receipt image and #008000, and any other value
            // gives the grey image and #a9a9a9. duemessagevisibility is 'false' when
            // billduemessage is null or empty. DISTINCT drops duplicate rows, and rows sort by
            // account number.
            var sql = "Select distinct onlineaccountno,ConsumerName,address, "+string.Format(" (case when {0} =0 then billduemessage else billduemessagehi end)billduemessage,",App.Language)+
                "'"+App.GetLabelByKey("pay")+"' as paytext,'"+App.GetLabelByKey("bill")+"' as billtext,'"+App.GetLabelByKey("receipt")+"' as receipttext,'"+App.GetLabelByKey("History")+"' as historytext,'"+App.GetLabelByKey("Clear")+"' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from savedAccountList order by onlineaccountno asc";
            listView_savedaccountdetails.ItemsSource = savedAccountListDatabase.GetSavedAccountList(sql).ToList();
            // Hides the saved section entirely when no account has been saved.
            stack_saved.IsVisible = saved.Any();
            // Network work is queued on the main thread so the constructor returns at once. It is
            // skipped without internet access. Divisions load first, then each saved account's
            // bill details load one after another, because every call is awaited.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return;
                await GetIPHDivisons();
                foreach (var accno in saved)
                    await GetBillDetailsforsaved(accno);
            });
        }

        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }

        async void btn_search_Clicked(object sender, EventArgs e)
        {
            // Account-number mode runs its own check and hides the loading indicator afterwards.
            // Every other M_N value, including null, must pass checkvalidation before bills are
            // fetched.
            if (M_N == "O")
            {
                await checkvalidAccountNo();
                Loading_activity.IsVisible = false;
            }
            else if (await checkvalidation())
            {
                if (M_N == "N")
                    App.consumernametoshow = entry_conname.Text;
                await GetBillDetails();
            }
        }

        void rb_search_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Switching radio buttons raises this handler for the unchecked button too; only the
            // newly checked one acts.
            if (!e.Value)
                return;
            // Any sender that is neither the account nor the mobile button counts as name mode.
            M_N = sender == rb_onlineaccountno ? "O" : sender == rb_mobile ? "M" : "N";
            entry_onlineaccountno.IsVisible = M_N == "O";
            entry_conmobnumber.IsVisible = M_N == "M";
            // Name search also needs the division and subdivision fields, so they show only in
            // that mode.
            entry_conname.IsVisible = editor_divname.IsVisible = picker_subdivison.IsVisible = M_N == "N";
            // Re-reads the subdivision id so it matches the picker whenever the mode changes.
            picker_subdivison_SelectedIndexChanged(sender, e);
        }

        void picker_subdivison_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault yields null for SelectedIndex -1 or an index past the end, and a
            // null list also gives a null id.
            subdivisonid = iPHSubDivisonsList?.ElementAtOrDefault(picker_subdivison.SelectedIndex)?.officeid;
        }

        /// <summary>
        /// Returns true only when the amount text is non-empty and App.isNumeric accepts it. Each
        /// failure, including an exception's message, is shown in an alert before returning false.
        /// </summary>
        async Task<bool> checkvalidationadvancepay()
        {
            try
            {
                if (string.IsNullOrEmpty(entry_advanceamount.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("EnterAmount"), App.GetLabelByKey("Close"));
                    return false;
                }
                else if (entry_advanceamount.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("EnterAmount"), App.GetLabelByKey("Close"));
                    return false;
                }
                else if (!App.isNumeric(entry_advanceamount.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("numeric"), App.GetLabelByKey("Close"));
                    return false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, App.GetLabelByKey("Close"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one saved-account row: six auto-height rows and three star columns in a 1:2:2
        /// ratio, i.e. 20%, 40% and 40% of the width. Rows 0 and 2 get no children. Every binding
        /// path is a column name produced by the constructor's SQL.
        /// </summary>
        private object CreateAccountCell()
        {
            var grid = new Grid();
            for (int i = 0; i < 6; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var accountImage = new Image
            {
                Source = "ic_accountdetails.png",
                HeightRequest = 40,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetRow(accountImage, 1);
            Grid.SetColumn(accountImage, 0);
            grid.Children.Add(accountImage);

            var accountNoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Navy
            };
            // Account number sits in row 1, between the icon and the consumer name.
            accountNoLabel.SetBinding(Label.TextProperty, "onlineaccountno");
            Grid.SetRow(accountNoLabel, 1);
            Grid.SetColumn(accountNoLabel, 1);
            grid.Children.Add(accountNoLabel);

            var consumerNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Maroon
            };
            consumerNameLabel.SetBinding(Label.TextProperty, "ConsumerName");
            Grid.SetRow(consumerNameLabel, 1);
            Grid.SetColumn(consumerNameLabel, 2);
            Grid.SetColumnSpan(consumerNameLabel, 2);
            grid.Children.Add(consumerNameLabel);

            var addressLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(78, 0, 0, 0),
                TextColor = Color.Navy
            };
            // The left margin of 78 lines the address up past the account icon, even though the
            // label starts in column 0.
            addressLabel.SetBinding(Label.TextProperty, "address");
            Grid.SetRow(addressLabel, 3);
            Grid.SetColumn(addressLabel, 0);
            Grid.SetColumnSpan(addressLabel, 4);
            grid.Children.Add(addressLabel);

            var actions = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 10)
            };
            // The action strip spans the full width under the address.
            Grid.SetRow(actions, 4);
            Grid.SetColumnSpan(actions, 4);

            // Each action carries the row's account number as its CommandParameter, and its
            // enabled state, image and caption colour come from the row's flags. Pay and bill
            // captions use a 25 margin; receipt and history captions use 20.
            actions.Children.Add(CreateAccountAction("img_pay", "payimage", "payimagevisibility", Pay_Tapped,
                "lbl_pay", "paytext", "paytextcolor", 25));
            actions.Children.Add(CreateAccountAction("img_downloadgreen", "downloadimage", "downloadimagevisibility", img_download_Clicked,
                "lbl_bill", "billtext", "downloadtextcolor", 25));
            actions.Children.Add(CreateAccountAction("img_receipt", "receiptimage", "receiptimagevisibility", ViewReceipt_Tapped,
                "lbl_receipt", "receipttext", "receipttextcolor", 20));
            actions.Children.Add(CreateAccountAction("img_history", "historyimage", "historyimagevisibility", History_Tapped,
                "lbl_history", "historytext", "historytextcolor", 20));

            // The clear button has no bound flag, so it shows on every row; its CommandParameter
            // tells Delete_Tapped which account to remove.
            var deleteButton = new ImageButton
            {
                StyleId = "ic_redcross.png",
                Source = "ic_redcross.png",
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                Margin = new Thickness(20, 0, 0, 0)
            };
            deleteButton.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
            deleteButton.Clicked += Delete_Tapped;

            var clearLabel = new Label
            {
                StyleId = "lbl_clear",
                TextColor = Color.Red,
                FontSize = 16,
                Margin = new Thickness(20, 0, 0, 0)
            };
            clearLabel.SetBinding(Label.TextProperty, "delinktext");

            actions.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = true,
                Children = { deleteButton, clearLabel }
            });
            grid.Children.Add(actions);

            var dueLayout = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0)
            };
            Grid.SetRow(dueLayout, 5);
            Grid.SetColumn(dueLayout, 0);
            Grid.SetColumnSpan(dueLayout, 4);
            // The due-payment area shows only when the row has a due message.
            dueLayout.SetBinding(VisualElement.IsVisibleProperty, "duemessagevisibility");

            var dueButton = new Button
            {
                BackgroundColor = Color.Green,
                TextColor = Color.White
            };
            dueButton.SetBinding(Button.CommandParameterProperty, "onlineaccountno");
            dueButton.SetBinding(Button.TextProperty, "billduemessage");
            // Reuses Pay_Tapped, so the due button acts like the pay icon for the same account
            // number.
            dueButton.Clicked += Pay_Tapped;
            dueLayout.Children.Add(dueButton);
            grid.Children.Add(dueLayout);

            // ListView templates need a Cell, so the grid is wrapped in a ViewCell.
            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Builds one icon-over-caption action. The StyleId values name the controls, and the
        /// binding arguments are column names from the saved-accounts query.
        /// </summary>
        private StackLayout CreateAccountAction(string imageName, string imageBinding, string enabledBinding, EventHandler clicked,
            string labelName, string textBinding, string textColorBinding, double labelMargin)
        {
            var button = new ImageButton
            {
                StyleId = imageName,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                Margin = new Thickness(20, 0, 0, 0)
            };
            button.SetBinding(ImageButton.SourceProperty, imageBinding);
            button.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
            // IsEnabled is bound rather than IsVisible, so an unavailable action stays on screen
            // with the grey image and colour the query chose.
            button.SetBinding(VisualElement.IsEnabledProperty, enabledBinding);
            button.Clicked += clicked;

            var label = new Label
            {
                StyleId = labelName,
                FontSize = 16,
                Margin = new Thickness(labelMargin, 0, 0, 0)
            };
            label.SetBinding(Label.TextProperty, textBinding);
            label.SetBinding(Label.TextColorProperty, textColorBinding);

            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = true,
                Children = { button, label }
            };
        }
    }
}
