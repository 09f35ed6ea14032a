using Xamarin.Forms;

namespace WaterBilling
{
	public partial class InstantPayPage : ContentPage
	{
		/// <summary>
		/// Builds a ViewCell template where each cell shows the bound item's "officename" value in
		/// one padded, left-aligned black label.
		/// </summary>
		private static DataTemplate CreateOfficeTemplate()
		{
			return new DataTemplate(() =>
			{
				var officeLabel = new Label
				{
					TextColor = Color.Black,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(10),
					HorizontalTextAlignment = TextAlignment.Start
				};
				// Binds against each cell's BindingContext item.
				officeLabel.SetBinding(Label.TextProperty, "officename");

				var officeLayout = new StackLayout
				{
					Orientation = StackOrientation.Vertical
				};
				// The row setting has effect only when a Grid is this layout's parent.
				Grid.SetRow(officeLayout, 0);
				officeLayout.Children.Add(officeLabel);

				return new ViewCell { View = officeLayout };
			});
		}
	}
}
