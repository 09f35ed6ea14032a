/*
 * Builds, in code rather than XAML, the list cell for one account: a grid of labels and image
 * buttons that bind by property name to the row's data item. The pay, bill, receipt and history
 * buttons take their images, captions, caption colours and enabled states from that item, while
 * the unlink button has a fixed icon. Each action button carries the bound accountno as its
 * CommandParameter and raises a Clicked handler that every cell shares. A green due-message button
 * sits below the actions, is shown or hidden by the item, and reuses the pay handler.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace WaterBilling
{
    public partial class DashBoardPage : ContentPage
    {
        // Builds the cell shown for each linked account in the dashboard list.
        private object LoadAccountTemplate()
        {
            // Six Auto-height rows are declared, but children are placed only in rows 1, 3, 4 and
            // 5, so rows 0 and 2 stay empty.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths of 1:2:2 split the width into fifths: on a 500-unit-wide cell, before
            // column spacing, column 0 gets 100 and columns 1 and 2 get 200 each.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var accountImage = new Image
            {
                Source = "ic_accountdetails.png",
                HeightRequest = 40d,
                Margin = new Thickness(10, 0, 0, 0)
            };
            // The icon goes in the narrow first column of row 1, on the same line as the account
            // number and consumer name.
            Grid.SetRow(accountImage, 1);
            Grid.SetColumn(accountImage, 0);
            grid.Children.Add(accountImage);

            var lblAccountNumber = new Label
            {
                StyleId = "lbl_accountnumber",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16d,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Navy
            };
            // Binding paths are plain strings resolved against the cell's BindingContext at
            // runtime, so a misspelt or missing property leaves the text empty instead of failing
            // at compile time.
            lblAccountNumber.SetBinding(Label.TextProperty, "accountno");
            Grid.SetRow(lblAccountNumber, 1);
            Grid.SetColumn(lblAccountNumber, 1);
            grid.Children.Add(lblAccountNumber);

            var lblConsumerName = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16d,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Maroon
            };
            lblConsumerName.SetBinding(Label.TextProperty, "ConsumerName");
            Grid.SetRow(lblConsumerName, 1);
            Grid.SetColumn(lblConsumerName, 2);
            Grid.SetColumnSpan(lblConsumerName, 2);
            grid.Children.Add(lblConsumerName);

            var lblAddress = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 16d,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(78, 0, 0, 0),
                TextColor = Color.Navy
            };
            // The address gets its own row under the number and name line. It starts from column
            // 0, and its fixed left margin sets its horizontal offset, not the column widths.
            lblAddress.SetBinding(Label.TextProperty, "address");
            Grid.SetRow(lblAddress, 3);
            Grid.SetColumn(lblAddress, 0);
            Grid.SetColumnSpan(lblAddress, 4);
            grid.Children.Add(lblAddress);

            var actions = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 10)
            };
            // SetColumn is not called, so the strip starts at the default column 0. The five
            // stacks appear left to right in the order they are added: pay, bill, receipt,
            // history, unlink.
            Grid.SetRow(actions, 4);
            Grid.SetColumnSpan(actions, 4);

            // Pay
            var payStack = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
            var imgPay = new ImageButton
            {
                StyleId = "img_pay",
                BackgroundColor = Color.Transparent,
                HeightRequest = 40d,
                Margin = new Thickness(20, 0, 0, 0)
            };
            imgPay.SetBinding(ImageButton.SourceProperty, "payimage");
            // The button's only per-row value is the row's account number. The handler method is
            // shared by every cell, so this parameter is what ties a click to its account.
            imgPay.SetBinding(ImageButton.CommandParameterProperty, "accountno");
            // IsEnabled is bound here, not IsVisible, and the stack is fixed visible. A disabled
            // action still holds its place and keeps its caption, and the caption colour comes
            // from its own binding.
            imgPay.SetBinding(VisualElement.IsEnabledProperty, "payimagevisibility");
            // The subscription is made each time a cell is built, and it always points at the same
            // page method.
            imgPay.Clicked += Pay_Tapped;
            payStack.Children.Add(imgPay);
            var lblPay = new Label
            {
                FontSize = 16d,
                Margin = new Thickness(25, 0, 0, 0)
            };
            lblPay.SetBinding(Label.TextProperty, "paytext");
            lblPay.SetBinding(Label.TextColorProperty, "paytextcolor");
            payStack.Children.Add(lblPay);
            actions.Children.Add(payStack);

            // Download bill
            var downloadStack = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
            var imgDownload = new ImageButton
            {
                StyleId = "img_downloadgreen",
                BackgroundColor = Color.Transparent,
                HeightRequest = 40d,
                Margin = new Thickness(20, 0, 0, 0)
            };
            imgDownload.SetBinding(ImageButton.SourceProperty, "downloadimage");
            imgDownload.SetBinding(ImageButton.CommandParameterProperty, "accountno");
            imgDownload.SetBinding(VisualElement.IsEnabledProperty, "downloadimagevisibility");
            // The bill download follows the pay pattern: image, account parameter and enabled
            // state are all bound, and it has its own handler.
            imgDownload.Clicked += img_download_Clicked;
            downloadStack.Children.Add(imgDownload);
            var lblBill = new Label
            {
                FontSize = 16d,
                Margin = new Thickness(25, 0, 0, 0)
            };
            lblBill.SetBinding(Label.TextProperty, "billtext");
            lblBill.SetBinding(Label.TextColorProperty, "downloadtextcolor");
            downloadStack.Children.Add(lblBill);
            actions.Children.Add(downloadStack);

            // Receipt
            var receiptStack = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
            var imgReceipt = new ImageButton
            {
                StyleId = "img_receipt",
                BackgroundColor = Color.Transparent,
                HeightRequest = 40d,
                Margin = new Thickness(20, 0, 0, 0)
            };
            imgReceipt.SetBinding(ImageButton.SourceProperty, "receiptimage");
            imgReceipt.SetBinding(ImageButton.CommandParameterProperty, "accountno");
            imgReceipt.SetBinding(VisualElement.IsEnabledProperty, "receiptimagevisibility");
            // The receipt button is wired the same way, with ViewReceipt_Tapped as its handler.
            imgReceipt.Clicked += ViewReceipt_Tapped;
            receiptStack.Children.Add(imgReceipt);
            var lblReceipt = new Label
            {
                FontSize = 16d,
                Margin = new Thickness(20, 0, 0, 0)
            };
            lblReceipt.SetBinding(Label.TextProperty, "receipttext");
            lblReceipt.SetBinding(Label.TextColorProperty, "receipttextcolor");
            receiptStack.Children.Add(lblReceipt);
            actions.Children.Add(receiptStack);

            // History
            var historyStack = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
            var imgHistory = new ImageButton
            {
                StyleId = "img_history",
                BackgroundColor = Color.Transparent,
                HeightRequest = 40d,
                Margin = new Thickness(20, 0, 0, 0)
            };
            imgHistory.SetBinding(ImageButton.SourceProperty, "historyimage");
            imgHistory.SetBinding(ImageButton.CommandParameterProperty, "accountno");
            imgHistory.SetBinding(VisualElement.IsEnabledProperty, "historyimagevisibility");
            // The history button follows the same pattern and calls History_Tapped.
            imgHistory.Clicked += History_Tapped;
            historyStack.Children.Add(imgHistory);
            var lblHistory = new Label
            {
                FontSize = 16d,
                Margin = new Thickness(20, 0, 0, 0)
            };
            lblHistory.SetBinding(Label.TextProperty, "historytext");
            lblHistory.SetBinding(Label.TextColorProperty, "historytextcolor");
            historyStack.Children.Add(lblHistory);
            actions.Children.Add(historyStack);

            // Unlink
            var delinkStack = new StackLayout { Orientation = StackOrientation.Vertical, IsVisible = true };
            // Unlike the other actions, unlink has a fixed Source and no IsEnabled binding, so it
            // stays enabled whatever the item holds. Only its caption text is bound, and the
            // caption colour is fixed red.
            var imgDelink = new ImageButton
            {
                StyleId = "ic_delink.png",
                Source = "ic_delete.png",
                BackgroundColor = Color.Transparent,
                HeightRequest = 40d,
                Margin = new Thickness(20, 0, 0, 0)
            };
            imgDelink.SetBinding(ImageButton.CommandParameterProperty, "accountno");
            imgDelink.Clicked += Delete_Tapped;
            delinkStack.Children.Add(imgDelink);
            var lblDelink = new Label
            {
                FontSize = 16d,
                Margin = new Thickness(20, 0, 0, 0),
                TextColor = Color.Red
            };
            lblDelink.SetBinding(Label.TextProperty, "delinktext");
            delinkStack.Children.Add(lblDelink);
            actions.Children.Add(delinkStack);

            // The strip is added to the grid after all five stacks are filled. The row and span
            // set on it earlier still apply, because those attached values are stored on the child
            // itself.
            grid.Children.Add(actions);

            var dueStack = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0)
            };
            Grid.SetRow(dueStack, 5);
            Grid.SetColumn(dueStack, 0);
            Grid.SetColumnSpan(dueStack, 4);
            // One bound property decides whether the whole due strip is shown. The button inside
            // has no enabled binding, so whenever the strip is visible it can be tapped.
            dueStack.SetBinding(VisualElement.IsVisibleProperty, "duemessagevisibility");
            var btnDue = new Button
            {
                BackgroundColor = Color.Green,
                TextColor = Color.White
            };
            btnDue.SetBinding(Button.CommandParameterProperty, "accountno");
            btnDue.SetBinding(Button.TextProperty, "billduemessage");
            // The due button calls the same Pay_Tapped handler with the same accountno parameter
            // as the pay icon. Its enabled state does not follow payimagevisibility, so it can
            // still be tapped when the pay icon is disabled.
            btnDue.Clicked += Pay_Tapped;
            dueStack.Children.Add(btnDue);
            grid.Children.Add(dueStack);

            // The finished grid is wrapped in a ViewCell, which the method returns typed only as
            // object.
            return new ViewCell { View = grid };
        }
    }
}
