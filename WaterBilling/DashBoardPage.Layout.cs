/*
 * Builds the dashboard page in code and keeps the controls it needs later in fields. A main stack
 * holds a banner, the action buttons, a tappable feedback strip and the account list, whose rows
 * are built by LoadAccountTemplate. Five hidden overlays sit above it: a loading panel and four
 * popups.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    public partial class DashBoardPage : ContentPage
    {
        /// <summary>
        /// Holds a reference to the page itself; InitializeComponent assigns it first.
        /// </summary>
        private DashBoardPage title_dashboard;
        private Button btn_apply;
        private Button btn_status;
        private Button btn_reportleakage;
        private Button btn_viewcompstatus;
        private Label btn_ratings;
        private Label lbl_existingaccount;
        private ListView listView_accountdetails;
        /// <summary>
        /// Gray overlay with a running spinner. It starts hidden, and making it visible covers the
        /// dashboard.
        /// </summary>
        private ContentView Loading_activity;
        private Label lbl_PleaseWait;
        private ContentView popupadvancepayment;
        private Label lbl_billgenerated;
        private Button PopupNoBtn;
        private Button PopupYesBtn;
        private ContentView popupadvancepaymentyes;
        private Label lbl_advpay;
        private Label lbl_nameadkey;
        private Label lbl_namead;
        private Label lbl_mobileadkey;
        private Label lbl_mobilead;
        private Label lbl_accountnumberadkey;
        private Label lbl_accountnumberad;
        private Label lbl_advanceamountkey;
        private Entry entry_advanceamount;
        private Button PopupPaycancelBtn;
        private Button PopupPayBtn;
        private ContentView popupraiseconcern;
        private Label lbl_raiseconcern;
        private Label lbl_raiseconcern1;
        private Button PopupconcernNoBtn;
        private Button PopupconcernYesBtn;
        private ContentView popupcomplaint;
        private Label lbl_complant;
        private Label lbl_namekey;
        private Label lbl_name;
        private Label lbl_mobilekey;
        private Label lbl_mobile;
        private Label lbl_accountnumberkey;
        private Label lbl_accountnumber;
        private Label lbl_entercompkey;
        private Editor editor_complaint;
        private Button PopupBtn_cancelcomplaint;
        private Button PopupBtn_raisecomplaint;

        /// <summary>
        /// Each element goes into one single-cell grid in order. The overlays are added after the
        /// main stack, so they draw on top of it whenever they are made visible.
        /// </summary>
        private void InitializeComponent()
        {
            Color themeBlue = Color.FromHex("#2196F3");
            Color overlayGray = Color.FromHex("#C0808080");
            Color popupBorder = Color.FromHex("#0085B2");
            Color lightGray = Color.FromHex("#F5F5F5");
            Rectangle fullBounds = new Rectangle(0, 0, 1, 1);

            title_dashboard = this;
            Title = "Home";
            IconImageSource = "ic_home.png";
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            Grid rootGrid = new Grid();

            // Main dashboard content
            StackLayout mainStack = new StackLayout { Margin = new Thickness(9) };

            StackLayout bannerStack = new StackLayout();
            Label bannerLabel = new Label
            {
                BackgroundColor = themeBlue,
                Text = "पूर्ण राज्यत्व का स्वर्ण जयंती वर्ष",
                TextColor = Color.Gold,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0)
            };
            bannerStack.Children.Add(bannerLabel);
            mainStack.Children.Add(bannerStack);

            StackLayout contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White
            };

            Grid buttonGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };

            btn_apply = new Button
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Apply For New Connection",
                Padding = new Thickness(5),
                FontSize = 16,
                ImageSource = "ic_apply.png",
                MinimumWidthRequest = 150,
                BackgroundColor = themeBlue,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(btn_apply, 1);
            Grid.SetColumn(btn_apply, 0);
            btn_apply.Clicked += btn_apply_Clicked;
            buttonGrid.Children.Add(btn_apply);

            btn_status = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "View Connection Status",
                Padding = new Thickness(5),
                ImageSource = "ic_viewstatus.png",
                FontSize = 16,
                BackgroundColor = themeBlue,
                MinimumWidthRequest = 150,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(btn_status, 1);
            Grid.SetColumnSpan(btn_status, 2);
            btn_status.Clicked += btn_status_Clicked;
            buttonGrid.Children.Add(btn_status);

            btn_reportleakage = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Apply For New Connection",
                Padding = new Thickness(5),
                FontSize = 16,
                ImageSource = "ic_leak.png",
                MinimumWidthRequest = 150,
                BackgroundColor = themeBlue,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(btn_reportleakage, 2);
            Grid.SetColumn(btn_reportleakage, 0);
            btn_reportleakage.Clicked += btn_reportleakage_Clicked;
            buttonGrid.Children.Add(btn_reportleakage);

            btn_viewcompstatus = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "View Connection Status",
                Padding = new Thickness(5),
                ImageSource = "ic_viewleak.png",
                FontSize = 16,
                BackgroundColor = themeBlue,
                MinimumWidthRequest = 150,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(btn_viewcompstatus, 2);
            Grid.SetColumn(btn_viewcompstatus, 1);
            btn_viewcompstatus.Clicked += btn_viewcompstatus_Clicked;
            buttonGrid.Children.Add(btn_viewcompstatus);

            contentStack.Children.Add(buttonGrid);

            StackLayout feedbackStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = themeBlue
            };
            TapGestureRecognizer feedbackTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            feedbackTap.Tapped += btn_ratings_Clicked;
            feedbackStack.GestureRecognizers.Add(feedbackTap);

            StackLayout feedbackInner = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            feedbackInner.Children.Add(new Image { Source = "stargolden" });
            btn_ratings = new Label
            {
                Text = "FEEDBACK",
                Padding = new Thickness(5),
                FontSize = 16,
                TextTransform = TextTransform.Uppercase,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            feedbackInner.Children.Add(btn_ratings);
            feedbackStack.Children.Add(feedbackInner);
            contentStack.Children.Add(feedbackStack);

            StackLayout accountHeaderStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            lbl_existingaccount = new Label
            {
                Text = "Existing Accounts Map Against Mobile No",
                TextColor = themeBlue,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            accountHeaderStack.Children.Add(lbl_existingaccount);
            ImageButton refreshButton = new ImageButton
            {
                Source = "refresh.png",
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 20,
                BackgroundColor = Color.Transparent,
                IsVisible = true
            };
            refreshButton.Clicked += ImageButton_Clicked;
            accountHeaderStack.Children.Add(refreshButton);
            contentStack.Children.Add(accountHeaderStack);

            listView_accountdetails = new ListView
            {
                HasUnevenRows = true,
                IsVisible = true,
                SeparatorColor = Color.Transparent,
                SelectionMode = ListViewSelectionMode.None,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            listView_accountdetails.ItemTapped += listView_accountdetails_ItemTapped;
            listView_accountdetails.ItemTemplate = new DataTemplate(LoadAccountTemplate);
            contentStack.Children.Add(listView_accountdetails);

            mainStack.Children.Add(contentStack);
            rootGrid.Children.Add(mainStack);

            // Loading overlay
            Loading_activity = new ContentView
            {
                BackgroundColor = overlayGray,
                Padding = new Thickness(20, 20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(Loading_activity, fullBounds);
            AbsoluteLayout.SetLayoutFlags(Loading_activity, AbsoluteLayoutFlags.All);
            StackLayout loadingCenter = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Frame loadingFrame = new Frame
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout loadingStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(6),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            loadingStack.Children.Add(new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                Margin = new Thickness(5)
            });
            lbl_PleaseWait = new Label
            {
                Text = "Please Wait ...",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 600,
                VerticalTextAlignment = TextAlignment.Center
            };
            loadingStack.Children.Add(lbl_PleaseWait);
            loadingFrame.Content = loadingStack;
            loadingCenter.Children.Add(loadingFrame);
            Loading_activity.Content = loadingCenter;
            rootGrid.Children.Add(Loading_activity);

            // Advance payment question popup
            popupadvancepayment = new ContentView
            {
                BackgroundColor = overlayGray,
                Padding = new Thickness(20, 20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popupadvancepayment, fullBounds);
            AbsoluteLayout.SetLayoutFlags(popupadvancepayment, AbsoluteLayoutFlags.All);
            StackLayout advanceCenter = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Frame advanceFrame = new Frame
            {
                BorderColor = popupBorder,
                Padding = new Thickness(2)
            };
            StackLayout advanceStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Spacing = 8,
                Padding = new Thickness(6)
            };
            ScrollView advanceScroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout advanceScrollStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Frame billFrame = new Frame
            {
                CornerRadius = 20,
                BorderColor = Color.Navy
            };
            lbl_billgenerated = new Label
            {
                Text = "Your bill has not been generated. Do you want to pay in advance.",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold
            };
            billFrame.Content = lbl_billgenerated;
            advanceScrollStack.Children.Add(billFrame);
            advanceScroll.Content = advanceScrollStack;
            advanceStack.Children.Add(advanceScroll);

            StackLayout advanceButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            PopupNoBtn = new Button
            {
                BackgroundColor = lightGray,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "No"
            };
            PopupNoBtn.Clicked += PopupNoBtn_Clicked;
            advanceButtons.Children.Add(PopupNoBtn);
            PopupYesBtn = new Button
            {
                BackgroundColor = Color.Navy,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Yes"
            };
            PopupYesBtn.Clicked += PopupYesBtn_Clicked;
            advanceButtons.Children.Add(PopupYesBtn);
            advanceStack.Children.Add(advanceButtons);
            advanceFrame.Content = advanceStack;
            advanceCenter.Children.Add(advanceFrame);
            popupadvancepayment.Content = advanceCenter;
            rootGrid.Children.Add(popupadvancepayment);

            // Advance payment entry popup
            popupadvancepaymentyes = new ContentView
            {
                BackgroundColor = overlayGray,
                Padding = new Thickness(20, 20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popupadvancepaymentyes, fullBounds);
            AbsoluteLayout.SetLayoutFlags(popupadvancepaymentyes, AbsoluteLayoutFlags.All);
            StackLayout payCenter = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Frame payFrame = new Frame
            {
                BorderColor = popupBorder,
                Padding = new Thickness(2)
            };
            StackLayout payStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Spacing = 8,
                Padding = new Thickness(6)
            };
            ScrollView payScroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout payScrollStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout payTitleStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center
            };
            lbl_advpay = new Label
            {
                Text = "Advance Payment",
                TextDecorations = TextDecorations.Underline,
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            payTitleStack.Children.Add(lbl_advpay);
            payScrollStack.Children.Add(payTitleStack);

            StackLayout payNameStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            lbl_nameadkey = new Label
            {
                Text = "Name",
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            payNameStack.Children.Add(lbl_nameadkey);
            lbl_namead = new Label
            {
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            payNameStack.Children.Add(lbl_namead);
            payScrollStack.Children.Add(payNameStack);

            StackLayout payMobileStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            lbl_mobileadkey = new Label
            {
                Text = "Mobile",
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            payMobileStack.Children.Add(lbl_mobileadkey);
            lbl_mobilead = new Label
            {
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            payMobileStack.Children.Add(lbl_mobilead);
            payScrollStack.Children.Add(payMobileStack);

            StackLayout payAccountStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            lbl_accountnumberadkey = new Label
            {
                Text = "Online Account No.",
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            payAccountStack.Children.Add(lbl_accountnumberadkey);
            lbl_accountnumberad = new Label
            {
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            payAccountStack.Children.Add(lbl_accountnumberad);
            payScrollStack.Children.Add(payAccountStack);

            lbl_advanceamountkey = new Label
            {
                Text = "Enter Amount",
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 16
            };
            payScrollStack.Children.Add(lbl_advanceamountkey);
            entry_advanceamount = new Entry
            {
                TextColor = Color.Black,
                Placeholder = "Enter Amount",
                Keyboard = Keyboard.Numeric,
                MaxLength = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                PlaceholderColor = Color.Black
            };
            payScrollStack.Children.Add(entry_advanceamount);
            payScroll.Content = payScrollStack;
            payStack.Children.Add(payScroll);

            StackLayout payButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            PopupPaycancelBtn = new Button
            {
                BackgroundColor = Color.Navy,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Cancel"
            };
            PopupPaycancelBtn.Clicked += PopupPaycancelBtn_Clicked;
            payButtons.Children.Add(PopupPaycancelBtn);
            PopupPayBtn = new Button
            {
                BackgroundColor = Color.Navy,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Pay"
            };
            PopupPayBtn.Clicked += PopupPayBtn_Clicked;
            payButtons.Children.Add(PopupPayBtn);
            payStack.Children.Add(payButtons);
            payFrame.Content = payStack;
            payCenter.Children.Add(payFrame);
            popupadvancepaymentyes.Content = payCenter;
            rootGrid.Children.Add(popupadvancepaymentyes);

            // Raise concern popup
            popupraiseconcern = new ContentView
            {
                BackgroundColor = overlayGray,
                Padding = new Thickness(20, 20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popupraiseconcern, fullBounds);
            AbsoluteLayout.SetLayoutFlags(popupraiseconcern, AbsoluteLayoutFlags.All);
            StackLayout concernCenter = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Frame concernFrame = new Frame
            {
                BorderColor = popupBorder,
                Padding = new Thickness(2)
            };
            StackLayout concernStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Spacing = 8,
                Padding = new Thickness(6)
            };
            ScrollView concernScroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout concernScrollStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Frame concernTextFrame = new Frame
            {
                CornerRadius = 20,
                BorderColor = Color.Navy
            };
            StackLayout concernTextStack = new StackLayout { Orientation = StackOrientation.Vertical };
            lbl_raiseconcern = new Label
            {
                Text = "Your bill is generated. Do you want to raise concern?",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold
            };
            concernTextStack.Children.Add(lbl_raiseconcern);
            lbl_raiseconcern1 = new Label
            {
                Text = "Concern will be saved only if payment is made.",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Red,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold
            };
            concernTextStack.Children.Add(lbl_raiseconcern1);
            concernTextFrame.Content = concernTextStack;
            concernScrollStack.Children.Add(concernTextFrame);
            concernScroll.Content = concernScrollStack;
            concernStack.Children.Add(concernScroll);

            StackLayout concernButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            PopupconcernNoBtn = new Button
            {
                BackgroundColor = lightGray,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "No"
            };
            PopupconcernNoBtn.Clicked += PopupconcernNoBtn_Clicked;
            concernButtons.Children.Add(PopupconcernNoBtn);
            PopupconcernYesBtn = new Button
            {
                BackgroundColor = Color.Navy,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Yes"
            };
            PopupconcernYesBtn.Clicked += PopupconcernYesBtn_Clicked;
            concernButtons.Children.Add(PopupconcernYesBtn);
            concernStack.Children.Add(concernButtons);
            concernFrame.Content = concernStack;
            concernCenter.Children.Add(concernFrame);
            popupraiseconcern.Content = concernCenter;
            rootGrid.Children.Add(popupraiseconcern);

            // Complaint popup
            popupcomplaint = new ContentView
            {
                BackgroundColor = overlayGray,
                Padding = new Thickness(20, 20),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popupcomplaint, fullBounds);
            AbsoluteLayout.SetLayoutFlags(popupcomplaint, AbsoluteLayoutFlags.All);
            StackLayout complaintCenter = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Frame complaintFrame = new Frame
            {
                BorderColor = popupBorder,
                Padding = new Thickness(2)
            };
            StackLayout complaintStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Spacing = 8,
                Padding = new Thickness(6)
            };
            ScrollView complaintScroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout complaintScrollStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout complaintTitleStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center
            };
            lbl_complant = new Label
            {
                Text = "Complaint",
                TextDecorations = TextDecorations.Underline,
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            complaintTitleStack.Children.Add(lbl_complant);
            complaintScrollStack.Children.Add(complaintTitleStack);

            StackLayout complaintNameStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            lbl_namekey = new Label
            {
                Text = "Name",
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            complaintNameStack.Children.Add(lbl_namekey);
            lbl_name = new Label
            {
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            complaintNameStack.Children.Add(lbl_name);
            complaintScrollStack.Children.Add(complaintNameStack);

            StackLayout complaintMobileStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            lbl_mobilekey = new Label
            {
                Text = "Mobile",
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            complaintMobileStack.Children.Add(lbl_mobilekey);
            lbl_mobile = new Label
            {
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            complaintMobileStack.Children.Add(lbl_mobile);
            complaintScrollStack.Children.Add(complaintMobileStack);

            StackLayout complaintAccountStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            lbl_accountnumberkey = new Label
            {
                Text = "Online Account No.",
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            complaintAccountStack.Children.Add(lbl_accountnumberkey);
            lbl_accountnumber = new Label
            {
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            complaintAccountStack.Children.Add(lbl_accountnumber);
            complaintScrollStack.Children.Add(complaintAccountStack);

            lbl_entercompkey = new Label
            {
                Text = "Enter Complaint",
                TextColor = Color.Navy,
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 16
            };
            complaintScrollStack.Children.Add(lbl_entercompkey);
            editor_complaint = new Editor
            {
                Placeholder = "Enter Complaint(Max. 250 Characters)",
                MaxLength = 250,
                AutoSize = EditorAutoSizeOption.TextChanges,
                Keyboard = Keyboard.Text,
                FontSize = 16,
                PlaceholderColor = Color.Black
            };
            complaintScrollStack.Children.Add(editor_complaint);
            complaintScroll.Content = complaintScrollStack;
            complaintStack.Children.Add(complaintScroll);

            StackLayout complaintButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            PopupBtn_cancelcomplaint = new Button
            {
                BackgroundColor = Color.Navy,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Cancel"
            };
            PopupBtn_cancelcomplaint.Clicked += PopupBtn_cancelcomplaint_Clicked;
            complaintButtons.Children.Add(PopupBtn_cancelcomplaint);
            PopupBtn_raisecomplaint = new Button
            {
                BackgroundColor = Color.Navy,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Pay"
            };
            PopupBtn_raisecomplaint.Clicked += PopupBtn_raisecomplaint_Clicked;
            complaintButtons.Children.Add(PopupBtn_raisecomplaint);
            complaintStack.Children.Add(complaintButtons);
            complaintFrame.Content = complaintStack;
            complaintCenter.Children.Add(complaintFrame);
            popupcomplaint.Content = complaintCenter;
            rootGrid.Children.Add(popupcomplaint);

            Content = rootGrid;
        }
    }
}
