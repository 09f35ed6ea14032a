/*
 * Builds in code the item template that shows each account in a list as a ViewCell holding a grid
 * with an icon, account number, consumer name, address, a row of four image buttons with captions,
 * and a payment-due button. Every shown value, colour, image and enabled or visible state is bound
 * by property name to the list item, so the item type must expose those names for the cell to fill
 * in. Each button passes the bound account number as its parameter into a page Clicked handler,
 * and each cell's Appearing event is also routed to the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    public partial class InstantPayPage : ContentPage
    {
        /// <summary>
        /// Returns a template rather than a cell, so the list can create as many cells as it needs;
        /// the lambda runs once per created cell.
        /// </summary>
        private DataTemplate CreateAccountTemplate()
        {
            // Every invocation builds a fresh set of controls and subscribes fresh handlers, so
            // cells never share controls with each other.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                // Subscribed on every cell the factory creates, so the page handler runs each time
                // one of these cells appears.
                cell.Appearing += ViewCell_Appearing;

                // Six auto-height rows are declared, but content is placed only in rows 1, 3, 4
                // and 5, and the empty rows 0 and 2 contribute no height.
                var grid = new Grid();
                for (int i = 0; i < 6; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                // Star widths split the row 1:2:2; for example, with 500 units available the
                // columns get 100, 200 and 200.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

                var accountImage = new Image
                {
                    Source = ImageSource.FromFile("ic_accountdetails.png"),
                    HeightRequest = 40,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                // The icon sits in the narrow first column beside the account number and name on
                // row 1.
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
                // Bindings resolve against the cell's BindingContext, which the list sets to the
                // item it is showing.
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

                // The 78-unit left margin shifts the address to the right while it still spans the
                // full row.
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

                // The horizontal stack centres the four action groups as one strip, with a 10-unit
                // bottom gap above the due button row.
                var actionsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 10)
                };
                // The column is not set, so it stays at the default column 0 and spans from there.
                Grid.SetRow(actionsLayout, 4);
                Grid.SetColumnSpan(actionsLayout, 4);

                // Each action group stacks an image button above its caption; the pay, download,
                // receipt and history groups repeat the same pattern with their own property
                // names.
                var payLayout = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
                var img_pay = new ImageButton
                {
                    StyleId = "img_pay",
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 40,
                    Margin = new Thickness(20, 0, 0, 0)
                };
                img_pay.SetBinding(ImageButton.SourceProperty, "payimage");
                // The handler receives the button as sender, and its CommandParameter carries this
                // item's account number, which tells apart the cells that share one handler.
                img_pay.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                // The item's flag controls whether the button can be tapped, not whether it is
                // shown, so a disabled button still displays its bound image.
                img_pay.SetBinding(VisualElement.IsEnabledProperty, "payimagevisibility");
                // The same handler is also attached to the due button below, so both paths to
                // payment enter the page through one method.
                img_pay.Clicked += Pay_Tapped;
                payLayout.Children.Add(img_pay);
                var payLabel = new Label { FontSize = 16, Margin = new Thickness(25, 0, 0, 0) };
                payLabel.SetBinding(Label.TextProperty, "paytext");
                // Caption colour is bound per item, so each item can give it a different colour
                // from the other captions.
                payLabel.SetBinding(Label.TextColorProperty, "paytextcolor");
                payLayout.Children.Add(payLabel);
                actionsLayout.Children.Add(payLayout);

                var downloadLayout = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
                var img_downloadgreen = new ImageButton
                {
                    StyleId = "img_downloadgreen",
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 40,
                    Margin = new Thickness(20, 0, 0, 0)
                };
                img_downloadgreen.SetBinding(ImageButton.SourceProperty, "downloadimage");
                img_downloadgreen.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                img_downloadgreen.SetBinding(VisualElement.IsEnabledProperty, "downloadimagevisibility");
                // Subscribed per created cell, like every other handler in this template.
                img_downloadgreen.Clicked += img_download_Clicked;
                downloadLayout.Children.Add(img_downloadgreen);
                var billLabel = new Label { FontSize = 16, Margin = new Thickness(25, 0, 0, 0) };
                billLabel.SetBinding(Label.TextProperty, "billtext");
                billLabel.SetBinding(Label.TextColorProperty, "downloadtextcolor");
                downloadLayout.Children.Add(billLabel);
                actionsLayout.Children.Add(downloadLayout);

                var receiptLayout = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
                var img_receipt = new ImageButton
                {
                    StyleId = "img_receipt",
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 40,
                    Margin = new Thickness(20, 0, 0, 0)
                };
                img_receipt.SetBinding(ImageButton.SourceProperty, "receiptimage");
                img_receipt.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                img_receipt.SetBinding(VisualElement.IsEnabledProperty, "receiptimagevisibility");
                // Like the other action buttons, the receipt handler gets the account number
                // through the button's bound CommandParameter.
                img_receipt.Clicked += ViewReceipt_Tapped;
                receiptLayout.Children.Add(img_receipt);
                var receiptLabel = new Label { FontSize = 16, Margin = new Thickness(20, 0, 0, 0) };
                receiptLabel.SetBinding(Label.TextProperty, "receipttext");
                receiptLabel.SetBinding(Label.TextColorProperty, "receipttextcolor");
                receiptLayout.Children.Add(receiptLabel);
                actionsLayout.Children.Add(receiptLayout);

                var historyLayout = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
                var img_history = new ImageButton
                {
                    StyleId = "img_history",
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 40,
                    Margin = new Thickness(20, 0, 0, 0)
                };
                img_history.SetBinding(ImageButton.SourceProperty, "historyimage");
                img_history.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                img_history.SetBinding(VisualElement.IsEnabledProperty, "historyimagevisibility");
                // The history button completes the strip of four actions, each enabled
                // independently by its own bound flag.
                img_history.Clicked += History_Tapped;
                historyLayout.Children.Add(img_history);
                var historyLabel = new Label { FontSize = 16, Margin = new Thickness(20, 0, 0, 0) };
                historyLabel.SetBinding(Label.TextProperty, "historytext");
                historyLabel.SetBinding(Label.TextColorProperty, "historytextcolor");
                historyLayout.Children.Add(historyLabel);
                actionsLayout.Children.Add(historyLayout);

                // Added only after all four groups are built, and it takes its row and span from
                // the attached Grid values set above.
                grid.Children.Add(actionsLayout);

                // This bottom row holds only the payment-due button; its 10-unit side margins keep
                // the button off the cell edges.
                var dueLayout = new StackLayout { Margin = new Thickness(10, 0, 10, 0) };
                Grid.SetRow(dueLayout, 5);
                Grid.SetColumn(dueLayout, 0);
                Grid.SetColumnSpan(dueLayout, 4);
                // When the item's flag is false the whole row is hidden, and because row 5 has
                // auto height it then adds no height to the cell.
                dueLayout.SetBinding(VisualElement.IsVisibleProperty, "duemessagevisibility");
                var dueButton = new Button
                {
                    BackgroundColor = Color.Green,
                    TextColor = Color.White
                };
                // Gives the due button the same account parameter as the pay image button, so the
                // shared Pay_Tapped handler finds the account in the same way from either sender.
                dueButton.SetBinding(Button.CommandParameterProperty, "onlineaccountno");
                // The button text is the item's due message, so the item sets both the wording
                // and, through the flag above, whether it shows.
                dueButton.SetBinding(Button.TextProperty, "billduemessage");
                dueButton.Clicked += Pay_Tapped;
                dueLayout.Children.Add(dueButton);
                grid.Children.Add(dueLayout);

                // The grid becomes the cell's whole view, and the finished cell goes back to the
                // list for this item.
                cell.View = grid;
                return cell;
            });
        }
    }
}
