using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchAfterLoginPage : ContentPage
    {
        public SearchAfterLoginPage()
		{
			InitializeComponent ();
		}

        private sealed partial class dw
        {
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                cell.Appearing += root.ViewCell_Appearing;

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
                dueLayout.SetBinding(VisualElement.IsVisibleProperty, "duemessagevisibility");

                var dueButton = new Button
                {
                    BackgroundColor = Color.Green,
                    TextColor = Color.White
                };
                dueButton.SetBinding(Button.CommandParameterProperty, "onlineaccountno");
                dueButton.SetBinding(Button.TextProperty, "billduemessage");
                dueButton.Clicked += root.Pay_Tapped;
                dueLayout.Children.Add(dueButton);
                grid.Children.Add(dueLayout);

                cell.View = grid;
                return cell;
            }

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
                nameScope.RegisterName(name, button);
                if (button.StyleId == null)
                {
                    button.StyleId = name;
                }
                button.SetBinding(ImageButton.SourceProperty, imagePath);
                button.SetBinding(ImageButton.CommandParameterProperty, "onlineaccountno");
                button.SetBinding(VisualElement.IsEnabledProperty, enabledPath);
                button.Clicked += clicked;
                layout.Children.Add(button);

                var label = new Label
                {
                    FontSize = 16,
                    Margin = new Thickness(textMargin, 0, 0, 0)
                };
                label.SetBinding(Label.TextProperty, textPath);
                label.SetBinding(Label.TextColorProperty, textColorPath);
                layout.Children.Add(label);

                return layout;
            }
        }
	}
}
