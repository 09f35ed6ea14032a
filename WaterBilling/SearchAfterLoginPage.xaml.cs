/*
 * This page lets a signed-in user look up water bills by online account number, by mobile number,
 * or by consumer name with division and subdivision, and it lists the accounts stored on the
 * device. The constructor localises every visible text, reads the user's mobile number and fills
 * the saved-account list from one SQL query that works out each row's captions, images, colours
 * and visibility flags. Once the constructor returns, and only when the device has internet, it
 * loads divisions and then refreshes bill details for each saved account one after another on the
 * main thread. The radio buttons set the M_N mode code, which decides both which inputs are shown
 * and which path the search button takes. A nested loader builds the current-account row template
 * in code and wires its buttons back to this page's handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    public partial class SearchAfterLoginPage : ContentPage
    {
        /// <summary>
        /// M_N holds the search mode ("O" for account number, "M" for mobile, "N" for name) and is
        /// assigned only in rb_search_CheckedChanged; subdivisonid is derived from the picker
        /// selection.
        /// </summary>
        string subdivisonid, divisonid, onlineaccnoforpayment, savedmobno, M_N;
        /// <summary>
        /// Shared by every cell that subscribes to ViewCell_Appearing, so the alternation runs
        /// across cells in the order they appear, not per list or per item index.
        /// </summary>
        bool isRowEven;
        List<IPHDivison> iPHDivisonslist;
        List<IPHSubDivison> iPHSubDivisonsList;
        List<SavedAccountList> savedAccountLst;
        List<ViewPaymentReceipt> viewPaymentReceiptslist;
        IPHDivisonDatabase DivisonDatabase = new IPHDivisonDatabase();
        IPHSubDivisonDatabase subDivisonDatabase = new IPHSubDivisonDatabase();
        SavedAccountListDatabase savedAccountListDatabase = new SavedAccountListDatabase();
        ViewPaymentReceiptDatabase viewPaymentReceiptDatabase = new ViewPaymentReceiptDatabase();
        SearchedBillDetailsDatabase searchedBillDetailsDatabase = new SearchedBillDetailsDatabase();
        TempShowListDatabase tempShowListDatabase = new TempShowListDatabase();

        public SearchAfterLoginPage()
		{
			InitializeComponent ();
            // Chained assignment gives the page title and the search button the same localised
            // text.
            Title = btn_search.Text = App.GetLabelByKey("search");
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

            // The null-conditional means savedmobno stays null when the UserMaster table has no
            // row.
            savedmobno = new UserMasterDatabase().GetUserMaster("Select * from UserMaster").FirstOrDefault()?.MobileNo;
            // Account-number mode is the default selection, but M_N itself is set only through
            // rb_search_CheckedChanged.
            rb_onlineaccountno.IsChecked = true;
            listView_savedaccountdetails.ItemTemplate = new DataTemplate(CreateAccountCell);
            // root = this lets each generated cell attach its tap handlers to this page instance;
            // the saved list instead uses CreateAccountCell.
            listView_currentaccountdetails.ItemTemplate = new DataTemplate(new CurrentAccountTemplateLoader { root = this }.LoadDataTemplate);
            // Only the account numbers are read here; they decide whether the saved section is
            // visible and drive the refresh loop below.
            var saved = savedAccountListDatabase.GetSavedAccountList("Select onlineaccountno from savedAccountList").Select(a => a.onlineaccountno).ToList();
            // Presentation values are computed in SQL. App.Language 0 picks billduemessage, any
            // other value billduemessagehi, and the localised captions are embedded as string
            // literals. For a row whose receiptavailable is 'Y' the query yields
            // ic_receiptgreen.png and #008000; any other value, NULL included, yields
            // ic_receiptgrey.png and #a9a9a9. duemessagevisibility is 'false' when the message is
            // NULL or empty. DISTINCT folds identical rows, and rows come out ordered by account
            // number.
            string query = "Select distinct onlineaccountno,ConsumerName,address," + string.Format(" (case when {0} =0 then billduemessage else billduemessagehi end)billduemessage,", App.Language) + "'" + App.GetLabelByKey("pay") + "' as paytext,'" + App.GetLabelByKey("bill") + "' as billtext,'" + App.GetLabelByKey("receipt") + "' as receipttext,'" + App.GetLabelByKey("History") + "' as historytext,'" + App.GetLabelByKey("Clear") + "' as delinktext,case ifnull(billduemessage,'') when ''  then 'false' else 'true' end duemessagevisibility, case billspresentforpayment when 'Y' then 'true' else 'true' end payimagevisibility , case receiptavailable  when 'Y' then 'true' else 'false' end receiptimagevisibility , case whetherpaymenthistoryavailable when 'Y' then 'true' else 'false' end historyimagevisibility, case billspresentforpayment when 'Y' then 'ic_rupeelargegreen.png' else 'ic_rupeelargegreen.png' end payimage , case receiptavailable  when 'Y' then 'ic_receiptgreen.png' else 'ic_receiptgrey.png' end receiptimage , case whetherpaymenthistoryavailable when 'Y' then 'ic_rupeelistgreen.png' else 'ic_rupeelistgrey.png' end historyimage, case billspresentforpayment when 'Y' then '#008000' else '#008000' end paytextcolor, case receiptavailable  when 'Y' then '#008000' else '#a9a9a9' end receipttextcolor , case whetherpaymenthistoryavailable when 'Y' then '#008000' else '#a9a9a9' end historytextcolor, case billspresentforpayment when 'Y' then 'true' else 'false' end downloadimagevisibility , case billspresentforpayment when 'Y' then 'downloadgreen.png' else 'downloadgrey.png' end downloadimage , case billspresentforpayment when 'Y' then '#008000' else '#a9a9a9' end downloadtextcolor from savedAccountList order by onlineaccountno asc";
            listView_savedaccountdetails.ItemsSource = savedAccountListDatabase.GetSavedAccountList(query).ToList();
            // The whole saved-accounts block is hidden when the table has no account numbers.
            stack_saved.IsVisible = saved.Any();
            // This runs after the constructor finishes, so the page first shows local data. When
            // offline nothing is fetched; otherwise divisions are awaited before each saved
            // account is refreshed, one at a time.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return;
                await GetIPHDivisons();
                foreach (var accno in saved)
                    await GetBillDetailsforsaved(accno);
            });
		}

        /// <summary>
        /// Account-number mode hands everything to checkvalidAccountNo. Every other mode, including
        /// an unset M_N, fetches bills only when checkvalidation returns true.
        /// </summary>
        async void btn_search_Clicked(object sender, EventArgs e)
        {
            if (M_N == "O")
            {
                await checkvalidAccountNo();
            }
            else if (await checkvalidation())
            {
                // In name mode the typed name is stored on App before the fetch so that it is
                // available globally afterwards.
                if (M_N == "N")
                    App.consumernametoshow = entry_conname.Text;
                await GetBillDetails();
            }
        }

        void rb_search_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // CheckedChanged is raised for the radio being cleared as well as the one being
            // checked; only the newly checked one updates the mode.
            if (!e.Value)
                return;
            // Any sender other than the two named radios maps to name mode "N".
            M_N = sender == rb_onlineaccountno ? "O" : sender == rb_mobile ? "M" : "N";
            entry_onlineaccountno.IsVisible = M_N == "O";
            entry_conmobnumber.IsVisible = M_N == "M";
            // The division editor and subdivision picker belong only to the name search.
            entry_conname.IsVisible = editor_divname.IsVisible = picker_subdivison.IsVisible = M_N == "N";
            // Recomputes subdivisonid from the picker's current selection whenever the mode
            // changes.
            picker_subdivison_SelectedIndexChanged(sender, e);
        }

        void picker_subdivison_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault together with ?. turn a null list or an index of -1 into a null
            // id; for example, index 2 in a three-item list gives the third office's officeid.
            subdivisonid = iPHSubDivisonsList?.ElementAtOrDefault(picker_subdivison.SelectedIndex)?.officeid;
        }

        void ViewCell_Appearing(object sender, EventArgs e)
        {
            var currentCell = (ViewCell)sender;
            // Only views still at the default colour are painted, so a reused cell keeps its first
            // colour. The flag still flips on every appearance.
            if (currentCell.View != null && currentCell.View.BackgroundColor == default)
                currentCell.View.BackgroundColor = Color.FromHex(isRowEven ? "#FFFFFF" : "#FCF2F0");
            isRowEven = !isRowEven;
        }

        private sealed partial class CurrentAccountTemplateLoader
        {
            /// <summary>
            /// Must be set before the template is used, since every handler below is reached
            /// through it.
            /// </summary>
            internal SearchAfterLoginPage root;

            /// <summary>
            /// DataTemplate invokes this once per cell it creates, so each row gets its own
            /// controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // A per-cell name scope lets every row register the same names, such as "img_pay",
                // without clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                cell.Appearing += root.ViewCell_Appearing;

                var grid = new Grid();
                // Six auto-height rows; only rows 1, 3, 4 and 5 get children.
                for (int i = 0; i < 6; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                // Star widths split the width 1:2:2, so the icon column gets a fifth and each text
                // column two fifths.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

                var accountImage = new Image
                {
                    Source = ImageSource.FromFile("ic_accountdetails.png"),
                    HeightRequest = 40,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                Grid.SetRow(accountImage, 1);
                Grid.SetColumn(accountImage, 0);
                grid.Children.Add(accountImage);

                var accountLabel = new Label
                {
                    TextColor = Color.Navy,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 16,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                // Paths bind to the row's BindingContext, which for this list is an item whose
                // properties mirror the query's column names.
                accountLabel.SetBinding(Label.TextProperty, "onlineaccountno");
                Grid.SetRow(accountLabel, 1);
                Grid.SetColumn(accountLabel, 1);
                grid.Children.Add(accountLabel);

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Maroon,
                    FontSize = 16,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "ConsumerName");
                Grid.SetRow(nameLabel, 1);
                Grid.SetColumn(nameLabel, 2);
                Grid.SetColumnSpan(nameLabel, 2);
                grid.Children.Add(nameLabel);

                var addressLabel = new Label
                {
                    TextColor = Color.Navy,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 16,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(78, 0, 0, 0)
                };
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
                Grid.SetRow(actions, 4);
                Grid.SetColumnSpan(actions, 4);
                // Each action button passes the row's account number as CommandParameter, so the
                // shared page handlers can tell which account was tapped; pay and bill captions
                // use a 25 margin, receipt and history 20.
                actions.Children.Add(CreateAction(nameScope, "img_pay", "payimage", "payimagevisibility", "paytext", "paytextcolor", 25, root.Pay_Tapped));
                actions.Children.Add(CreateAction(nameScope, "img_downloadgreen", "downloadimage", "downloadimagevisibility", "billtext", "downloadtextcolor", 25, root.img_download_Clicked));
                actions.Children.Add(CreateAction(nameScope, "img_receipt", "receiptimage", "receiptimagevisibility", "receipttext", "receipttextcolor", 20, root.ViewReceipt_Tapped));
                actions.Children.Add(CreateAction(nameScope, "img_history", "historyimage", "historyimagevisibility", "historytext", "historytextcolor", 20, root.History_Tapped));
                grid.Children.Add(actions);

                var dueLayout = new StackLayout
                {
                    Margin = new Thickness(10, 0, 10, 0)
                };
                Grid.SetRow(dueLayout, 5);
                Grid.SetColumn(dueLayout, 0);
                Grid.SetColumnSpan(dueLayout, 4);
                // The due-message strip follows the duemessagevisibility column computed in the
                // saved-account query.
                dueLayout.SetBinding(VisualElement.IsVisibleProperty, "duemessagevisibility");

                var dueButton = new Button
                {
                    BackgroundColor = Color.Green,
                    TextColor = Color.White
                };
                dueButton.SetBinding(Button.CommandParameterProperty, "onlineaccountno");
                dueButton.SetBinding(Button.TextProperty, "billduemessage");
                // The due-message button reuses Pay_Tapped and carries the same account-number
                // parameter as the pay image.
                dueButton.Clicked += root.Pay_Tapped;
                dueLayout.Children.Add(dueButton);
                grid.Children.Add(dueLayout);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Builds one action as an image button above a caption label; every visual value comes
            /// from the named binding paths.
            /// </summary>
            private static StackLayout CreateAction(INameScope nameScope, string name, string imagePath, string enabledPath, string textPath, string textColorPath, double textMargin, EventHandler clicked)
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    IsVisible = true
                };

                var button = new ImageButton
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 40,
                    Margin = new Thickness(20, 0, 0, 0)
                };
                // Registers the button in this cell's scope. A newly created ImageButton has no
                // StyleId, so it is always set to the same name.
                nameScope.RegisterName(name, button);
                if (button.StyleId == null)
                {
                    button.StyleId = name;
                }
                button.SetBinding(ImageButton.SourceProperty, imagePath);
                button.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                // Enabled state follows the row's visibility column, so an action whose flag is
                // not 'Y' is shown in grey and cannot be tapped.
                button.SetBinding(VisualElement.IsEnabledProperty, enabledPath);
                button.Clicked += clicked;
                layout.Children.Add(button);

                var label = new Label
                {
                    FontSize = 16,
                    Margin = new Thickness(textMargin, 0, 0, 0)
                };
                label.SetBinding(Label.TextProperty, textPath);
                // The caption colour is bound too, so it turns grey together with its icon.
                label.SetBinding(Label.TextColorProperty, textColorPath);
                layout.Children.Add(label);

                return layout;
            }
        }
	}
}
