/*
 * Builds the display template for one linked water account in a list. It is a grid whose labels
 * and buttons bind by property name to the item's account number, consumer name and address, and
 * to per-action image, text, colour and enabled values. Five actions (pay, download bill, view
 * receipt, history and delink) sit side by side in one horizontal strip, and each hands the bound
 * account number to a page handler as its CommandParameter. A green due-payment button below the
 * strip is shown or hidden by a bound flag and goes to the same pay handler as the first icon. The
 * cell keeps no state of its own: everything it displays comes from its binding context.
 */
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.WebRequestMethods;

namespace WaterBilling
{
    public partial class SearchAfterLoginPage : ContentPage
    {
        /// <summary>
        /// Each call returns a new, independent cell with nothing cached. Every value is either a
        /// constant or a binding, so what the cell shows depends only on the item it is later bound
        /// to.
        /// </summary>
        private ViewCell CreateAccountCell()
        {
            var grid = new Grid();
            // Six Auto rows are declared, but only rows 1, 3, 4 and 5 get children. Rows 0 and 2
            // have no content height, though the grid's row spacing still applies around them.
            for (int i = 0; i < 6; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var column1 = new ColumnDefinition();
            var column2 = new ColumnDefinition();
            var column3 = new ColumnDefinition();
	    // Star widths split the available width 1:2:2, so a width of 500 gives columns of 100, 200
	    // and 200.
	    column1.Width = new GridLength(1, GridUnitType.Star);
	    column2.Width = new GridLength(2, GridUnitType.Star);
	    column3.Width = new GridLength(2, GridUnitType.Star);
            grid.ColumnDefinitions.Add(column1);
            grid.ColumnDefinitions.Add(column2);
            grid.ColumnDefinitions.Add(column3);
		// The account icon uses a fixed image with no binding, so it looks the same on every row.
		var img_accountdetails = new Image { HeightRequest = 40, Source = "ic_accountdetails.png", Margin = new Thickness(10, 0, 0, 0) };
	    img_accountdetails.SetValue(Grid.ColumnProperty, 0);
		img_accountdetails.SetValue(Grid.RowProperty, 1);
		grid.Children.Add(img_accountdetails);
		var lbl_accountnumber = new Label { FontSize = 16, HorizontalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold, TextColor = Color.Navy };
		// The header row puts the icon, the bold account number and the consumer name side by side
		// on row 1.
		lbl_accountnumber.SetBinding(Label.TextProperty, "onlineaccountno");
	    lbl_accountnumber.SetValue(Grid.ColumnProperty, 1);
		lbl_accountnumber.SetValue(Grid.RowProperty, 1);
		grid.Children.Add(lbl_accountnumber);
		var lbl_name = new Label { FontSize = 16, HorizontalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Maroon };
		lbl_name.SetBinding(Label.TextProperty, "ConsumerName");
	    lbl_name.SetValue(Grid.ColumnProperty, 2); lbl_name.SetValue(Grid.ColumnSpanProperty, 2);
		lbl_name.SetValue(Grid.RowProperty, 1);
		grid.Children.Add(lbl_name);
		// The address gets its own row beneath the header and spans the full width, with a fixed
		// 78-unit left indent.
		var lbl_address = new Label { FontSize = 16, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold, TextColor = Color.Navy, Margin = new Thickness(78, 0, 0, 0) };
		lbl_address.SetBinding(Label.TextProperty, "address");
		lbl_address.SetValue(Grid.ColumnProperty, 0);
		lbl_address.SetValue(Grid.ColumnSpanProperty, 4);
		lbl_address.SetValue(Grid.RowProperty, 3);
		grid.Children.Add(lbl_address);

                // No column is set on the action strip, so it starts in column 0 and spans across
                // the grid. It is centred, and its 10-unit bottom margin separates it from the due
                // row.
                var stk = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 0, 10) };
                stk.SetValue(Grid.RowProperty, 4);
                stk.SetValue(Grid.ColumnSpanProperty, 4);

                    var stk_payment = new StackLayout();
						    stk_payment.Orientation = StackOrientation.Vertical;
						    stk_payment.IsVisible = true;
		var img_pay = new ImageButton { BackgroundColor = Color.Transparent, Margin = new Thickness(20, 0, 0, 0), HeightRequest = 40 };
			img_pay.SetBinding(ImageButton.SourceProperty, "payimage");
			// No Command is bound, so the CommandParameter only carries the row's account number
			// for the Clicked handler to reach through the sender.
			img_pay.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
			// Availability is bound to IsEnabled rather than IsVisible, so a disabled action keeps
			// its place and the other actions do not shift.
			img_pay.SetBinding(ImageButton.IsEnabledProperty, "payimagevisibility");
			img_pay.Clicked += Pay_Tapped;
		stk_payment.Children.Add(img_pay);
		var lbl_pay = new Label { FontSize = 16, Margin = new Thickness(25, 0, 0, 0) };
		lbl_pay.SetBinding(Label.TextProperty, "paytext");
		// Each item sets the caption's text colour, so an action's state can also be shown by
		// colour.
		lbl_pay.SetBinding(Label.TextColorProperty, "paytextcolor");
		stk_payment.Children.Add(lbl_pay);
		stk.Children.Add(stk_payment);
                    StackLayout stk_download = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
		var img_downloadgreen = new ImageButton { BackgroundColor = Color.Transparent, Margin = new Thickness(20, 0, 0, 0), HeightRequest = 40 };
                            img_downloadgreen.SetBinding(ImageButton.SourceProperty, "downloadimage");
                            img_downloadgreen.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                            img_downloadgreen.SetBinding(ImageButton.IsEnabledProperty, "downloadimagevisibility");
                            // The download action follows the same pattern as pay, with its own
                            // bound image, enabled flag, caption and colour.
                            img_downloadgreen.Clicked += img_download_Clicked;
                        stk_download.Children.Add(img_downloadgreen);
		var lbl_bill = new Label { FontSize = 16, Margin = new Thickness(25, 0, 0, 0) };
                        lbl_bill.SetBinding(Label.TextProperty, "billtext");
                        lbl_bill.SetBinding(Label.TextColorProperty, "downloadtextcolor");

                        stk_download.Children.Add(lbl_bill);
                    stk.Children.Add(stk_download);

                    StackLayout stk_viewreceipt = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
		var img_receipt = new ImageButton { BackgroundColor = Color.Transparent, Margin = new Thickness(20, 0, 0, 0), HeightRequest = 40 };
                            img_receipt.SetBinding(ImageButton.SourceProperty, "receiptimage");
                            img_receipt.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                            img_receipt.SetBinding(ImageButton.IsEnabledProperty, "receiptimagevisibility");
                            // The receipt action also passes the account number through its
                            // CommandParameter.
                            img_receipt.Clicked += ViewReceipt_Tapped;
                        stk_viewreceipt.Children.Add(img_receipt);
		var lbl_receipt = new Label { FontSize = 16, Margin = new Thickness(20, 0, 0, 0) };
                        lbl_receipt.SetBinding(Label.TextProperty, "receipttext");
                        lbl_receipt.SetBinding(Label.TextColorProperty, "receipttextcolor");
                        stk_viewreceipt.Children.Add(lbl_receipt);
                    stk.Children.Add(stk_viewreceipt);

                    StackLayout stk_history = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
		var img_history = new ImageButton { BackgroundColor = Color.Transparent, Margin = new Thickness(20, 0, 0, 0), HeightRequest = 40 };
                            img_history.SetBinding(ImageButton.SourceProperty, "historyimage");
                            img_history.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                            img_history.SetBinding(ImageButton.IsEnabledProperty, "historyimagevisibility");
                            // The history action follows the same bind-and-handler pattern as the
                            // actions before it.
                            img_history.Clicked += History_Tapped;
                        stk_history.Children.Add(img_history);
		var lbl_history = new Label { FontSize = 16, Margin = new Thickness(20, 0, 0, 0) };
                        lbl_history.SetBinding(Label.TextProperty, "historytext");
                        lbl_history.SetBinding(Label.TextColorProperty, "historytextcolor");
                        stk_history.Children.Add(lbl_history);
                    stk.Children.Add(stk_history);

                    StackLayout stk_delink = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
		// The delink icon has a fixed image and no IsEnabled binding, so it can be tapped on every
		// row, unlike the four bound actions.
		var img_delink = new ImageButton { BackgroundColor = Color.Transparent, Margin = new Thickness(20, 0, 0, 0), HeightRequest = 40, Source = "ic_redcross.png" };
                            img_delink.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                            img_delink.Clicked += Delete_Tapped;
                        stk_delink.Children.Add(img_delink);
		var lbl_clear = new Label { TextColor = Color.Red, FontSize = 16, Margin = new Thickness(20, 0, 0, 0) };
                        // Only the caption text is bound; the colour stays red whatever the item
                        // holds.
                        lbl_clear.SetBinding(Label.TextProperty, "delinktext");
	                    lbl_clear.SetValue(Label.TextColorProperty, Color.Red);
                        stk_delink.Children.Add(lbl_clear);
                    stk.Children.Add(stk_delink);

                grid.Children.Add(stk);

                var stk_due = new StackLayout { Margin = new Thickness(10, 0, 10, 0) };
                stk_due.SetValue(Grid.RowProperty, 5);
                stk_due.SetValue(Grid.ColumnProperty, 0);
                stk_due.SetValue(Grid.ColumnSpanProperty, 4);
                // Visibility of the whole due strip is bound. When it is hidden, row 5 holds
                // nothing and its Auto height falls to zero.
                stk_due.SetBinding(VisualElement.IsVisibleProperty, "duemessagevisibility");
		var btn_pay = new Button { BackgroundColor = Color.Green, TextColor = Color.White };
                    btn_pay.SetBinding(Button.CommandParameterProperty, "onlineaccountno");
                    btn_pay.SetBinding(Button.TextProperty, "billduemessage");
                    // This button uses the same Pay_Tapped handler as the pay icon, and both carry
                    // the account number, so the handler receives the same value from either one.
                    btn_pay.Clicked += Pay_Tapped;	
                stk_due.Children.Add(btn_pay);
		grid.Children.Add(stk_due);

            // The grid is the cell's only view, so the binding context set on the cell reaches
            // every label and button built above.
            return new ViewCell { View = grid };
	}
    }
}
