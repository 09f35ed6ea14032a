[assembly: global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("SearchAfterLoginPage.xaml", "SearchAfterLoginPage.xaml", typeof(global::WaterBilling.SearchAfterLoginPage))]

namespace WaterBilling {
	using System.Runtime.Versioning;
	using System.Windows.Markup;
	using System.CodeDom.Compiler;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("SearchAfterLoginPage.xaml")]
	public partial class SearchAfterLoginPage : global::Xamarin.Forms.ContentPage {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("XamlG", "16.7.0.0")]
		private void InitializeComponent() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SearchAfterLoginPage));
		}
	}

	public partial class SearchAfterLoginPage : global::Xamarin.Forms.ContentPage {
		
		private global::Xamarin.Forms.Label lblTotalRecords;
		
		private global::Xamarin.Forms.ListView lstView;
		
		private global::Xamarin.Forms.DataTemplate dataTemplateSearch;

		private global::Xamarin.Forms.DataTemplate CreateOfficeItemTemplate() {
			return new global::Xamarin.Forms.DataTemplate(() => {
				var officeLabel = new global::Xamarin.Forms.Label {
					TextColor = global::Xamarin.Forms.Color.Black,
					HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
					Padding = new global::Xamarin.Forms.Thickness(10),
					HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start
				};
				officeLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "officename");

				var officeLayout = new global::Xamarin.Forms.StackLayout {
					Orientation = global::Xamarin.Forms.StackOrientation.Vertical
				};
				global::Xamarin.Forms.Grid.SetRow(officeLayout, 0);
				officeLayout.Children.Add(officeLabel);

				return new global::Xamarin.Forms.ViewCell { View = officeLayout };
			});
		}
	}
}
