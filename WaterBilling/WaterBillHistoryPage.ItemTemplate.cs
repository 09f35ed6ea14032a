/*
 * Builds the row layout for the page's bill history list. A DataTemplate's factory lays out one
 * bill as pairs of caption and value labels plus three action buttons in a Grid, wraps that Grid
 * in a rounded Frame and returns it as a ViewCell. Every bound control takes its text, colour or
 * visibility from a string-path binding against the row's binding context, so the list's item
 * objects must expose properties with exactly these names. The buttons send clicks to handlers on
 * this page, so the template is built from a page instance. HistoryItemTemplateLoader calls the
 * same method on a stored page and produces the content at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
    public partial class WaterBillHistoryPage : ContentPage
    {
        /// <summary>
        /// Returns a new template on every call. Nothing is built yet: the lambda passed to
        /// DataTemplate runs later, once for each cell the list creates, so every row gets its own
        /// Grid, labels and buttons.
        /// </summary>
        DataTemplate CreateBillHistoryItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // No row or column definitions are declared. Each child is placed only by the
                // attached Grid.SetRow and Grid.SetColumn values set below. Captions go in column
                // 0 and values in column 1, starting at row 1.
                var billHistoryLayout = new Grid();

                var periodOfBillTextLabel = new Label
                {
                    TextColor = Color.Navy,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold
                };
                // The path is resolved by name against the item bound to the cell. A misspelt or
                // missing property does not throw; the label simply stays empty. The caption text
                // also comes from the item rather than being fixed here.
                periodOfBillTextLabel.SetBinding(Label.TextProperty, "periodofbilltext");
                Grid.SetRow(periodOfBillTextLabel, 1);
                Grid.SetColumn(periodOfBillTextLabel, 0);
                billHistoryLayout.Children.Add(periodOfBillTextLabel);

                var periodOfBillLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 16,
                    TextColor = Color.Maroon
                };
                // Value labels use Maroon and captions use Navy bold. Each value sits in column 1
                // of the same row as its caption, here row 1.
                periodOfBillLabel.SetBinding(Label.TextProperty, "periodofbill");
                Grid.SetRow(periodOfBillLabel, 1);
                Grid.SetColumn(periodOfBillLabel, 1);
                billHistoryLayout.Children.Add(periodOfBillLabel);

                var billAmountTextLabel = new Label
                {
                    TextColor = Color.Navy,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold
                };
                // Row 2 holds the amount pair, again with both the caption and the value text
                // supplied by the item.
                billAmountTextLabel.SetBinding(Label.TextProperty, "billamounttext");
                Grid.SetRow(billAmountTextLabel, 2);
                Grid.SetColumn(billAmountTextLabel, 0);
                billHistoryLayout.Children.Add(billAmountTextLabel);

                var billAmountLabel = new Label
                {
                    TextColor = Color.Maroon,
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                billAmountLabel.SetBinding(Label.TextProperty, "billamount");
                Grid.SetRow(billAmountLabel, 2);
                Grid.SetColumn(billAmountLabel, 1);
                billHistoryLayout.Children.Add(billAmountLabel);

                var billStatusTextLabel = new Label
                {
                    TextColor = Color.Navy,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold
                };
                billStatusTextLabel.SetBinding(Label.TextProperty, "billstatustext");
                Grid.SetRow(billStatusTextLabel, 3);
                Grid.SetColumn(billStatusTextLabel, 0);
                billHistoryLayout.Children.Add(billStatusTextLabel);

                // No TextColor is set in the initializer because the colour is bound below. The
                // item decides how each status is coloured, for example a different colour per
                // status value.
                var statusOfBillLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                statusOfBillLabel.SetBinding(Label.TextProperty, "statusofbill");
                // Binding TextColorProperty means the item property must yield a Color, or a value
                // the binding can convert to one. Otherwise the label keeps the default colour.
                statusOfBillLabel.SetBinding(Label.TextColorProperty, "statuscolor");
                Grid.SetRow(statusOfBillLabel, 3);
                Grid.SetColumn(statusOfBillLabel, 1);
                billHistoryLayout.Children.Add(statusOfBillLabel);

                var dueDateTextLabel = new Label
                {
                    TextColor = Color.Navy,
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontAttributes = FontAttributes.Bold
                };
                // The caption and the value in row 4 bind to the same visibility property, so they
                // always appear or disappear together for a given bill.
                dueDateTextLabel.SetBinding(VisualElement.IsVisibleProperty, "duedatevisibility");
                dueDateTextLabel.SetBinding(Label.TextProperty, "duedatetext");
                Grid.SetRow(dueDateTextLabel, 4);
                Grid.SetColumn(dueDateTextLabel, 0);
                billHistoryLayout.Children.Add(dueDateTextLabel);

                var dueDateLabel = new Label
                {
                    TextColor = Color.Maroon,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                dueDateLabel.SetBinding(VisualElement.IsVisibleProperty, "duedatevisibility");
                dueDateLabel.SetBinding(Label.TextProperty, "duedate");
                Grid.SetRow(dueDateLabel, 4);
                Grid.SetColumn(dueDateLabel, 1);
                billHistoryLayout.Children.Add(dueDateLabel);

                // Unlike rows 1 to 4, the complaint captions have fixed text set here. Only their
                // visibility comes from the item.
                var complaintDescriptionTextLabel = new Label
                {
                    Text = "Complaint Description :   ",
                    FontSize = 16,
                    TextColor = Color.Navy,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontAttributes = FontAttributes.Bold
                };
                // One property, compdesclabelvisibility, controls all six labels in rows 5 to 7.
                // Hiding it removes the whole complaint block at once.
                complaintDescriptionTextLabel.SetBinding(VisualElement.IsVisibleProperty, "compdesclabelvisibility");
                Grid.SetRow(complaintDescriptionTextLabel, 5);
                Grid.SetColumn(complaintDescriptionTextLabel, 0);
                billHistoryLayout.Children.Add(complaintDescriptionTextLabel);

                var complaintDescriptionLabel = new Label
                {
                    FontSize = 16,
                    TextColor = Color.Maroon,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                complaintDescriptionLabel.SetBinding(VisualElement.IsVisibleProperty, "compdesclabelvisibility");
                // This holds the complaint text itself. It is shown only when
                // compdesclabelvisibility on the same item is true.
                complaintDescriptionLabel.SetBinding(Label.TextProperty, "complaintdescription");
                Grid.SetRow(complaintDescriptionLabel, 5);
                Grid.SetColumn(complaintDescriptionLabel, 1);
                billHistoryLayout.Children.Add(complaintDescriptionLabel);

                var complaintDateTextLabel = new Label
                {
                    Text = "Complaint Date :   ",
                    TextColor = Color.Navy,
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontAttributes = FontAttributes.Bold
                };
                complaintDateTextLabel.SetBinding(VisualElement.IsVisibleProperty, "compdesclabelvisibility");
                Grid.SetRow(complaintDateTextLabel, 6);
                Grid.SetColumn(complaintDateTextLabel, 0);
                billHistoryLayout.Children.Add(complaintDateTextLabel);

                var complaintDateLabel = new Label
                {
                    TextColor = Color.Maroon,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                complaintDateLabel.SetBinding(VisualElement.IsVisibleProperty, "compdesclabelvisibility");
                complaintDateLabel.SetBinding(Label.TextProperty, "complaintdate");
                Grid.SetRow(complaintDateLabel, 6);
                Grid.SetColumn(complaintDateLabel, 1);
                billHistoryLayout.Children.Add(complaintDateLabel);

                var departmentalResponseTextLabel = new Label
                {
                    Text = "Departmental Response :   ",
                    TextColor = Color.Navy,
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontAttributes = FontAttributes.Bold
                };
                departmentalResponseTextLabel.SetBinding(VisualElement.IsVisibleProperty, "compdesclabelvisibility");
                Grid.SetRow(departmentalResponseTextLabel, 7);
                Grid.SetColumn(departmentalResponseTextLabel, 0);
                billHistoryLayout.Children.Add(departmentalResponseTextLabel);

                var departmentalResponseLabel = new Label
                {
                    TextColor = Color.Maroon,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                departmentalResponseLabel.SetBinding(VisualElement.IsVisibleProperty, "compdesclabelvisibility");
                departmentalResponseLabel.SetBinding(Label.TextProperty, "departmentalresponse");
                Grid.SetRow(departmentalResponseLabel, 7);
                Grid.SetColumn(departmentalResponseLabel, 1);
                billHistoryLayout.Children.Add(departmentalResponseLabel);

                // The row 8 pair takes no binding at all. What it shows is only what is set in its
                // initializer here, and it does not change from item to item.
                var noteTextLabel = new Label
                {
                    Text = "",
                    TextColor = Color.Navy,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetRow(noteTextLabel, 8);
                Grid.SetColumn(noteTextLabel, 0);
                billHistoryLayout.Children.Add(noteTextLabel);

                var noteLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 16
                };
                Grid.SetRow(noteLabel, 8);
                Grid.SetColumn(noteLabel, 1);
                billHistoryLayout.Children.Add(noteLabel);

                // Download button. Its text, visibility and parameter all come from the item. Its
                // colour and icon are fixed, and the icon file must exist in the platform's image
                // resources.
                var btn_downaloadbill = new Button
                {
                    StyleId = "btn_downaloadbill",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ImageSource = "downloadgrey.png",
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    BackgroundColor = Color.FromHex("#0085B2")
                };
                Grid.SetRow(btn_downaloadbill, 9);
                // Each button spans four columns from column 0, so it stretches across both the
                // caption and the value column in its own row.
                Grid.SetColumnSpan(btn_downaloadbill, 4);
                btn_downaloadbill.SetBinding(VisualElement.IsVisibleProperty, "btnDownloadBillvisibility");
                btn_downaloadbill.SetBinding(Button.TextProperty, "DownloadBillText");
                // No Command is assigned. The bound billperiodid therefore only rides on the
                // button's CommandParameter, and the click itself goes to the Clicked handler
                // subscribed next.
                btn_downaloadbill.SetBinding(Button.CommandParameterProperty, "billperiodid");
                // The subscription happens inside the factory, so each new button instance gets
                // exactly one handler. The sender passed to the handler is the specific button
                // that was pressed.
                btn_downaloadbill.Clicked += btn_downaloadbill_Clicked;
                billHistoryLayout.Children.Add(btn_downaloadbill);

                // Pay button. Its label is the fixed text "Pay Bill" rather than a binding, and it
                // sits in row 10.
                var btn_pay = new Button
                {
                    StyleId = "btn_pay",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ImageSource = "ic_rupeewhite.png",
                    Text = "Pay Bill",
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    BackgroundColor = Color.FromHex("#0085B2")
                };
                Grid.SetRow(btn_pay, 10);
                Grid.SetColumnSpan(btn_pay, 4);
                // Unlike the other two buttons, this one carries the item's statuscode, not
                // billperiodid, as its parameter.
                btn_pay.SetBinding(Button.CommandParameterProperty, "statuscode");
                btn_pay.Clicked += btn_pay_Clicked;
                // Visibility is bound after the handler is attached. The order makes no
                // difference, because bindings apply when the cell's BindingContext is set.
                btn_pay.SetBinding(VisualElement.IsVisibleProperty, "btnpaybillvisibility");
                billHistoryLayout.Children.Add(btn_pay);

                var btn_viewreceipt = new Button
                {
                    StyleId = "btn_viewreceipt",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ImageSource = "ic_viewaccounts1x.png",
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    BackgroundColor = Color.FromHex("#0085B2")
                };
                Grid.SetRow(btn_viewreceipt, 11);
                Grid.SetColumnSpan(btn_viewreceipt, 4);
                // Text, parameter and visibility all come from the item, as with the download
                // button, but this button sits in row 11.
                btn_viewreceipt.SetBinding(Button.TextProperty, "ViewReceiptText");
                btn_viewreceipt.SetBinding(Button.CommandParameterProperty, "billperiodid");
                btn_viewreceipt.Clicked += btn_viewreceipt_Clicked;
                btn_viewreceipt.SetBinding(VisualElement.IsVisibleProperty, "btnviewreceiptvisibility");
                billHistoryLayout.Children.Add(btn_viewreceipt);

                // The Frame draws the rounded Navy border around the Grid. The Thickness order is
                // left, top, right, bottom, so rows are spaced 10 units apart vertically and inset
                // 5 units horizontally.
                var billHistoryFrame = new Frame
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(5, 10, 5, 10),
                    HasShadow = false,
                    CornerRadius = 20,
                    BackgroundColor = Color.White,
                    BorderColor = Color.Navy,
                    Content = billHistoryLayout
                };

                // ListView-style lists need a Cell from the template. The Frame is therefore
                // wrapped as the ViewCell's View rather than returned directly.
                return new ViewCell { View = billHistoryFrame };
            });
        }
                

        /// <summary>
        /// Produces cell content from a page instance without going through a list. It holds the
        /// page and calls its template method on demand.
        /// </summary>
        sealed class HistoryItemTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// This must be set before LoadDataTemplate is called, because the method dereferences
            /// it directly.
            /// </summary>
            internal WaterBillHistoryPage root;

            internal object LoadDataTemplate()
            {
                // Each call builds a fresh DataTemplate and then runs its factory once through
                // CreateContent. The result is a new ViewCell whose buttons are wired to root's
                // handlers and which has no binding context yet.
                return root.CreateBillHistoryItemTemplate().CreateContent();
            }
        }
    }
}
