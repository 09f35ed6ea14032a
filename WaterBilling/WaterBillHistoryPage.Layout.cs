/*
 * Builds the bill-history page in code: a custom title bar, a banner, an account header above a
 * templated history list, and two hidden full-page overlays for loading and payment details, all
 * placed in one grid cell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace WaterBilling {
    public partial class WaterBillHistoryPage : ContentPage {
        private Label lbl_appname;
        private Label lbl_depttname;
        private StackLayout Custom_Navigation;
        private Label lbl_accountnohead;
        private Label lbl_accountno;
        private ListView listView_waterbillhistory;
        private Label Lbl_PleaseWait;
        private ContentView Loading_activity;
        private Label lbl_popuppaymentinfohead;
        private Label lbl_popuppaymentinfo;
        private Label Lbl_ReceiptNo;
        private Label Lbl_Name;
        private Label Lbl_Amount;
        private Label Lbl_Amountpaid;
        private Label Lbl_Period;
        private Label Lbl_banktransactionno;
        private Label Lbl_dateofpayment;
        private Button btn_close;
        private ContentView popup_paymentdetails;

        /// <summary>
        /// The overlays are added to the grid after mainLayout, so when shown they draw over the
        /// list and cover it.
        /// </summary>
        private void InitializeComponent() {
            var accentColor = Color.FromRgb(0, 133, 178);
            var overlayColor = Color.FromRgba(128, 128, 128, 192);
            double defaultFontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));

            Label CreateHeaderLabel() => new Label {
                Text = "User Details!",
                TextColor = accentColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 18
            };

            Label CreateCaptionLabel(string text) => new Label {
                Text = text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                FontSize = defaultFontSize
            };

            Label CreateValueLabel() => new Label {
                Text = "",
                HorizontalOptions = LayoutOptions.Fill,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = defaultFontSize
            };

            iOSPage.SetUseSafeArea(this, true);
            BackgroundColor = Color.White;
            IconImageSource = ImageSource.FromFile("ic_viewaccounts.png");
            Title = "Bill History";

            lbl_appname = new Label {
                Text = "City Water Bills",
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            lbl_depttname = new Label {
                Text = "Public Water Supply Department",
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Custom_Navigation = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    new Image {
                        Source = ImageSource.FromFile("ic_landarialogo.png"),
                        HeightRequest = 35,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    },
                    new StackLayout {
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = 0,
                        Children = {
                            lbl_appname,
                            lbl_depttname
                        }
                    }
                }
            };
            NavigationPage.SetTitleView(this, Custom_Navigation);

            var homeItem = new ToolbarItem {
                IconImageSource = ImageSource.FromFile("ic_home.png")
            };
            homeItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(homeItem);

            var pageGrid = new Grid();

            var bannerLayout = new StackLayout {
                Children = {
                    new Label {
                        BackgroundColor = Color.FromRgb(33, 150, 243),
                        Text = "पूर्ण राज्यत्व का स्वर्ण जयंती वर्ष",
                        TextColor = Color.Gold,
                        FontSize = 16,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontAttributes = FontAttributes.Bold,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                }
            };

            lbl_accountnohead = new Label {
                TextColor = Color.Navy,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            lbl_accountno = new Label {
                TextColor = Color.Maroon,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            var accountLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(3),
                HorizontalOptions = LayoutOptions.Center,
                Children = {
                    lbl_accountnohead,
                    lbl_accountno
                }
            };
            Grid.SetRow(accountLayout, 0);
            Grid.SetColumn(accountLayout, 0);
            Grid.SetColumnSpan(accountLayout, 2);

            listView_waterbillhistory = new ListView {
                HasUnevenRows = true,
                SeparatorColor = Color.Transparent,
                SelectionMode = ListViewSelectionMode.None
            };
            var listLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    accountLayout,
                    listView_waterbillhistory
                }
            };
            var listScroll = new ScrollView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = listLayout
            };
            var mainLayout = new StackLayout {
                Margin = new Thickness(9),
                Children = {
                    bannerLayout,
                    listScroll
                }
            };

            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new HistoryItemTemplateLoader();
            itemTemplateLoader.parentValues = new object[] {
                itemTemplate,
                listView_waterbillhistory,
                listLayout,
                listScroll,
                mainLayout,
                pageGrid,
                this
            };
            itemTemplateLoader.root = this;
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            listView_waterbillhistory.ItemTemplate = itemTemplate;

            Lbl_PleaseWait = new Label {
                Text = "Please Wait ...",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 600,
                VerticalTextAlignment = TextAlignment.Center
            };
            Loading_activity = new ContentView {
                BackgroundColor = overlayColor,
                Padding = new Thickness(20, 20),
                IsVisible = false,
                Content = new StackLayout {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Children = {
                        new Frame {
                            BackgroundColor = Color.White,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Content = new StackLayout {
                                Orientation = StackOrientation.Horizontal,
                                Margin = new Thickness(6),
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Children = {
                                    new ActivityIndicator {
                                        IsVisible = true,
                                        IsRunning = true,
                                        Margin = new Thickness(5)
                                    },
                                    Lbl_PleaseWait
                                }
                            }
                        }
                    }
                }
            };
            AbsoluteLayout.SetLayoutBounds(Loading_activity, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Loading_activity, AbsoluteLayoutFlags.All);

            lbl_popuppaymentinfohead = CreateHeaderLabel();
            lbl_popuppaymentinfo = CreateHeaderLabel();
            Lbl_ReceiptNo = CreateValueLabel();
            Lbl_Name = CreateValueLabel();
            Lbl_Amount = CreateValueLabel();
            Lbl_Amountpaid = CreateValueLabel();
            Lbl_Period = CreateValueLabel();
            Lbl_banktransactionno = CreateValueLabel();
            Lbl_dateofpayment = CreateValueLabel();

            btn_close = new Button {
                BackgroundColor = Color.Red,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Text = "Close",
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            btn_close.Clicked += btn_close_Clicked;

            popup_paymentdetails = new ContentView {
                BackgroundColor = overlayColor,
                Padding = new Thickness(40, 40),
                IsVisible = false,
                Content = new StackLayout {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = {
                        new Frame {
                            BorderColor = accentColor,
                            Padding = new Thickness(2),
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Content = new StackLayout {
                                Children = {
                                    new ScrollView {
                                        Content = new StackLayout {
                                            Orientation = StackOrientation.Vertical,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            BackgroundColor = Color.White,
                                            Spacing = 8,
                                            Padding = new Thickness(6),
                                            Children = {
                                                new StackLayout {
                                                    Orientation = StackOrientation.Horizontal,
                                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                    Children = {
                                                        lbl_popuppaymentinfohead,
                                                        lbl_popuppaymentinfo
                                                    }
                                                },
                                                new BoxView {
                                                    HeightRequest = 2,
                                                    BackgroundColor = accentColor,
                                                    WidthRequest = 1000,
                                                    HorizontalOptions = LayoutOptions.CenterAndExpand
                                                },
                                                CreateCaptionLabel("Receipt No."),
                                                Lbl_ReceiptNo,
                                                CreateCaptionLabel("Name"),
                                                Lbl_Name,
                                                CreateCaptionLabel("Amount"),
                                                Lbl_Amount,
                                                CreateCaptionLabel("Amount Paid"),
                                                Lbl_Amountpaid,
                                                CreateCaptionLabel("Period"),
                                                Lbl_Period,
                                                CreateCaptionLabel("Bank Transaction No."),
                                                Lbl_banktransactionno,
                                                CreateCaptionLabel("Date Of Payment"),
                                                Lbl_dateofpayment,
                                                new BoxView {
                                                    HeightRequest = 2,
                                                    BackgroundColor = accentColor,
                                                    WidthRequest = 1000,
                                                    HorizontalOptions = LayoutOptions.FillAndExpand
                                                }
                                            }
                                        }
                                    },
                                    new StackLayout {
                                        Orientation = StackOrientation.Horizontal,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        Margin = new Thickness(5),
                                        Children = {
                                            btn_close
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
            AbsoluteLayout.SetLayoutBounds(popup_paymentdetails, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popup_paymentdetails, AbsoluteLayoutFlags.All);

            pageGrid.Children.Add(mainLayout);
            pageGrid.Children.Add(Loading_activity);
            pageGrid.Children.Add(popup_paymentdetails);
            Content = pageGrid;
        }
    }
}
