using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Security.Cryptography;
using WaterBilling.Network;
using Plugin;
using Plugin.Media;
using Plugin.Media.Abstractions;
using WaterBilling.Converters;
using Xamarin.Essentials;
using SQLite;

using WaterBilling.Data.Repositories.Impl;


using WaterBilling.Data;
using WaterBilling.Data.Repositories;
using WaterBilling.Models;

using Billing.Client.Models;
using Billing.Client.Data.Repositories.Impl;
using Plugin.Media;
using Plugin.Media.Abstractions;
namespace WaterBilling
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("InstantPayPage.xaml")]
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
        public InstantPayPage()
        {
            InitializeComponent();

            this.BindingContext = new Global();
        }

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

            actions.Children.Add(CreateAccountAction("img_pay", "payimage", "payimagevisibility", Pay_Tapped,
                "lbl_pay", "paytext", "paytextcolor", 25));
            actions.Children.Add(CreateAccountAction("img_downloadgreen", "downloadimage", "downloadimagevisibility", img_download_Clicked,
                "lbl_bill", "billtext", "downloadtextcolor", 25));
            actions.Children.Add(CreateAccountAction("img_receipt", "receiptimage", "receiptimagevisibility", ViewReceipt_Tapped,
                "lbl_receipt", "receipttext", "receipttextcolor", 20));
            actions.Children.Add(CreateAccountAction("img_history", "historyimage", "historyimagevisibility", History_Tapped,
                "lbl_history", "historytext", "historytextcolor", 20));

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
            dueLayout.SetBinding(VisualElement.IsVisibleProperty, "duemessagevisibility");

            var dueButton = new Button
            {
                BackgroundColor = Color.Green,
                TextColor = Color.White
            };
            dueButton.SetBinding(Button.CommandParameterProperty, "onlineaccountno");
            dueButton.SetBinding(Button.TextProperty, "billduemessage");
            dueButton.Clicked += Pay_Tapped;
            dueLayout.Children.Add(dueButton);
            grid.Children.Add(dueLayout);

            return new ViewCell { View = grid };
        }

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
