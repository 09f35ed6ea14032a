[assembly: global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("SearchAfterLoginPage.xaml", "SearchAfterLoginPage.xaml", typeof(global::WaterBilling.SearchAfterLoginPage))]

namespace WaterBilling {
	using System.Runtime.Versioning;
	using System.Windows.Markup;
	using System.CodeDom.Compiler;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("SearchAfterLoginPage.xaml")]
	public partial class SearchAfterLoginPage : global::Xamarin.Forms.ContentPage {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("XamlG", "16.7.0.0")]
		private void InitializeComponent() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SearchAfterLoginPage));
			rb_onlineaccountno = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RadioButton>(this, "rb_onlineaccountno");
			rb_mobile = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RadioButton>(this, "rb_mobile");
			rb_consumername = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RadioButton>(this, "rb_consumername");
			entry_onlineaccountno = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "entry_onlineaccountno");
			entry_conmobnumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "entry_conmobnumber");
			entry_conname = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "entry_conname");
			editor_divname = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Editor>(this, "editor_divname");
			picker_subdivison = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "picker_subdivison");
			btn_search = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btn_search");
			stack_saved = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_saved");
			listView_savedaccountdetails = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "listView_savedaccountdetails");
			lstView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "lstView");
			popupcurrentrecord = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "popupcurrentrecord");
			listView_currentaccountdetails = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "listView_currentaccountdetails");
			popuprecordCancelbutton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "popuprecordCancelbutton");
			popupadvancepayment = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "popupadvancepayment");
			lbl_billgenerated = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_billgenerated");
			PopupNoBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "PopupNoBtn");
			PopupYesBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "PopupYesBtn");
			popupadvancepaymentyes = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "popupadvancepaymentyes");
			lbl_advpay = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_advpay");
			lbl_nameadkey = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_nameadkey");
			lbl_namead = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_namead");
			lbl_mobileadkey = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_mobileadkey");
			lbl_mobilead = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_mobilead");
			lbl_accountnumberadkey = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_accountnumberadkey");
			lbl_accountnumberad = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_accountnumberad");
			entry_advanceamount = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "entry_advanceamount");
			PopupPaycancelBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "PopupPaycancelBtn");
			PopupPayBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "PopupPayBtn");
			popupraiseconcern = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "popupraiseconcern");
			lbl_raiseconcern = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_raiseconcern");
			lbl_raiseconcern1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_raiseconcern1");
			PopupconcernNoBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "PopupconcernNoBtn");
			PopupconcernYesBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "PopupconcernYesBtn");
			popupcomplaint = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "popupcomplaint");
			lbl_complant = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_complant");
			lbl_namekey = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_namekey");
			lbl_name = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_name");
			lbl_mobilekey = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_mobilekey");
			lbl_mobile = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_mobile");
			lbl_accountnumberkey = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_accountnumberkey");
			lbl_accountnumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_accountnumber");
			editor_complaint = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Editor>(this, "editor_complaint");
			PopupBtn_cancelcomplaint = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "PopupBtn_cancelcomplaint");
			PopupBtn_raisecomplaint = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "PopupBtn_raisecomplaint");
			popupdivison = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "popupdivison");
			lbl_tapdiv = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_tapdiv");
			SearchBar_divison = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.SearchBar>(this, "SearchBar_divison");
			DetailedList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "DetailedList");
			dataTemplateSearch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataTemplate>(this, "dataTemplateSearch");
			btn_divCancel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btn_divCancel");
			Loading_activity = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "Loading_activity");
			lbl_PleaseWait = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbl_PleaseWait");
		}
	}

	public partial class SearchAfterLoginPage : global::Xamarin.Forms.ContentPage {
		
		private global::Xamarin.Forms.Label lbl_tapdiv;
		
		private global::Xamarin.Forms.ListView lstView;
		
		private global::Xamarin.Forms.DataTemplate dataTemplateSearch;
		
		private global::Xamarin.Forms.RadioButton rb_onlineaccountno;
		
		private global::Xamarin.Forms.RadioButton rb_mobile;
		
		private global::Xamarin.Forms.RadioButton rb_consumername;
		
		private global::Xamarin.Forms.Entry entry_onlineaccountno;
		
		private global::Xamarin.Forms.Entry entry_conmobnumber;
		
		private global::Xamarin.Forms.Entry entry_conname;
		
		private global::Xamarin.Forms.Editor editor_divname;
		
		private global::Xamarin.Forms.Picker picker_subdivison;
		
		private global::Xamarin.Forms.Button btn_search;
		
		private global::Xamarin.Forms.StackLayout stack_saved;
		
		private global::Xamarin.Forms.ListView listView_savedaccountdetails;
		
		private global::Xamarin.Forms.ContentView popupcurrentrecord;
		
		private global::Xamarin.Forms.ListView listView_currentaccountdetails;
		
		private global::Xamarin.Forms.Button popuprecordCancelbutton;
		
		private global::Xamarin.Forms.ContentView popupadvancepayment;
		
		private global::Xamarin.Forms.Label lbl_billgenerated;
		
		private global::Xamarin.Forms.Button PopupNoBtn;
		
		private global::Xamarin.Forms.Button PopupYesBtn;
		
		private global::Xamarin.Forms.ContentView popupadvancepaymentyes;
		
		private global::Xamarin.Forms.Label lbl_advpay;
		
		private global::Xamarin.Forms.Label lbl_nameadkey;
		
		private global::Xamarin.Forms.Label lbl_namead;
		
		private global::Xamarin.Forms.Label lbl_mobileadkey;
		
		private global::Xamarin.Forms.Label lbl_mobilead;
		
		private global::Xamarin.Forms.Label lbl_accountnumberadkey;
		
		private global::Xamarin.Forms.Label lbl_accountnumberad;
		
		private global::Xamarin.Forms.Entry entry_advanceamount;
		
		private global::Xamarin.Forms.Button PopupPaycancelBtn;
		
		private global::Xamarin.Forms.Button PopupPayBtn;
		
		private global::Xamarin.Forms.ContentView popupraiseconcern;
		
		private global::Xamarin.Forms.Label lbl_raiseconcern;
		
		private global::Xamarin.Forms.Label lbl_raiseconcern1;
		
		private global::Xamarin.Forms.Button PopupconcernNoBtn;
		
		private global::Xamarin.Forms.Button PopupconcernYesBtn;
		
		private global::Xamarin.Forms.ContentView popupcomplaint;
		
		private global::Xamarin.Forms.Label lbl_complant;
		
		private global::Xamarin.Forms.Label lbl_namekey;
		
		private global::Xamarin.Forms.Label lbl_name;
		
		private global::Xamarin.Forms.Label lbl_mobilekey;
		
		private global::Xamarin.Forms.Label lbl_mobile;
		
		private global::Xamarin.Forms.Label lbl_accountnumberkey;
		
		private global::Xamarin.Forms.Label lbl_accountnumber;
		
		private global::Xamarin.Forms.Editor editor_complaint;
		
		private global::Xamarin.Forms.Button PopupBtn_cancelcomplaint;
		
		private global::Xamarin.Forms.Button PopupBtn_raisecomplaint;
		
		private global::Xamarin.Forms.ContentView popupdivison;
		
		private global::Xamarin.Forms.SearchBar SearchBar_divison;
		
		private global::Xamarin.Forms.ListView DetailedList;
		
		private global::Xamarin.Forms.Button btn_divCancel;
		
		private global::Xamarin.Forms.ContentView Loading_activity;
		
		private global::Xamarin.Forms.Label lbl_PleaseWait;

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
