/*
 * Shows the second step of a new-connection application, where the user enters address and
 * property details. The constructor fills the labels with localized text, loads the district list,
 * and restores any saved values from the first ApplyForNewConnection row whose formstatus is 'D'.
 * The radio-button handlers keep urbanruralvalue and sadanonsadavalue matched to what is checked,
 * and they show the ward field for urban areas or the SADA choice and village field for rural
 * ones. The district picker handler keeps districtcode current. Next only writes the fields back
 * into the draft row and opens page 3 after checkvalidation returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WaterBilling
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ApplyForNewConnPage2 : ContentPage
	{
        /// <summary>
        /// Holds the district rows in picker order, so picker_district.SelectedIndex can be used
        /// directly as an index into this list.
        /// </summary>
        DistrictMasterDatabase districtMasterDatabase;
        List<DistrictMaster> districtMasterslist;

        /// <summary>
        /// The code of the selected district, written to the draft by Next_Btn_Clicked; only
        /// picker_district_SelectedIndexChanged sets it, and it is an empty string when nothing is
        /// selected.
        /// </summary>
        string districtcode;

        ApplyForNewConnectionDatabase applyForNewConnectionDatabase;
        List<ApplyForNewConnection> applyForNewConnectionslist;

        /// <summary>
        /// Taken from the first usermaster row, or "N" when that table has no rows.
        /// </summary>
        string islogin;
        UserMasterDatabase userMasterDatabase;
        List<UserMaster> userMasterslist;

        /// <summary>
        /// Single-letter codes saved to the U_R and S_N columns: "U" or "R" for area type, and "S",
        /// "N" or an empty string for SADA status.
        /// </summary>
        string urbanruralvalue, sadanonsadavalue;

        public ApplyForNewConnPage2 ()
		{
			InitializeComponent ();

            // The three database helpers are created before anything is queried, because the
            // constructor reads from all of them further down.
            applyForNewConnectionDatabase = new ApplyForNewConnectionDatabase();
            districtMasterDatabase = new DistrictMasterDatabase();
            userMasterDatabase = new UserMasterDatabase();

            lbl_appname.Text = App.GetLabelByKey("appname");
            lbl_depttname.Text = App.GetLabelByKey("deptt");
            // The heading and its mandatory-field note sit in one label, split by a newline; a "
            // #" suffix marks each required field label below.
            lbl_heading.Text = App.GetLabelByKey("AddressDetails") + "\n" + App.GetLabelByKey("mandatory");
            lbl_Locality.Text = App.GetLabelByKey("Locality") + " #";
            entry_Locality.Placeholder = App.GetLabelByKey("enLocality");
            lbl_areatype.Text = App.GetLabelByKey("AreaType") + " #";
            rb_urban.Content = App.GetLabelByKey("Urban");
            rb_rural.Content = App.GetLabelByKey("rural");
            lbl_ward.Text = App.GetLabelByKey("Ward");
            entry_ward.Placeholder = App.GetLabelByKey("enWard");
            lbl_areaunder.Text = App.GetLabelByKey("AreaUnder")+ " #";
            rb_sada.Content= App.GetLabelByKey("SADA");
            rb_nonsada.Content= App.GetLabelByKey("NonSADA");
            lbl_village.Text = App.GetLabelByKey("Village")+ " #";
            entry_village.Placeholder= App.GetLabelByKey("enVillage");
            lbl_postoff.Text= App.GetLabelByKey("postoff")+ " #";
            entry_po.Placeholder= App.GetLabelByKey("enpostoff");
            lbl_tehsil.Text= App.GetLabelByKey("tehsil")+ " #";
            entry_Tehsil.Placeholder= App.GetLabelByKey("entehsil");
            lbl_district.Text= App.GetLabelByKey("district")+ " #";
            picker_district.Title = App.GetLabelByKey("endistrict");
            lbl_housename.Text = App.GetLabelByKey("HouseName") + " #";
            entry_nameofhouse.Placeholder = App.GetLabelByKey("enHouseName");
            lbl_yrofconstr.Text = App.GetLabelByKey("yrofconst") + " #";
            entry_yearofconst.Placeholder = App.GetLabelByKey("enyrofconst");
            lbl_ownername.Text = App.GetLabelByKey("ownername") + " #";
            entry_nameofownerofbuild.Placeholder = App.GetLabelByKey("enownername");
            lbl_khsra.Text = App.GetLabelByKey("KhasraNum") + " #";
            entry_khasranumber.Placeholder = App.GetLabelByKey("enKhasraNumber");
            back_Btn.Text = " ⬅️ " + App.GetLabelByKey("Back");
            Next_Btn.Text = App.GetLabelByKey("Continue") + " ➡️ ";

            // Only the first user row is read; any other rows are ignored.
            userMasterslist = userMasterDatabase.GetUserMaster("Select * from usermaster").ToList();
            if (userMasterslist.Any())
            {
                islogin = userMasterslist.ElementAt(0).islogin;
            }
            else
            {
                islogin = "N";
            }

            // Ward, SADA and village controls start hidden, so a new form with no saved area type
            // shows none of them until the user picks urban or rural.
            stack_ward.IsVisible = false;
            radiogrp_sada.IsVisible = false;
            stack_village.IsVisible = false;

            // The picker binds to DistrictMaster objects and shows their DistrictName, while
            // DistrictCode is the value that gets stored.
            districtMasterslist = districtMasterDatabase.GetDistrictMaster("Select * from DistrictMaster").ToList();
            picker_district.ItemsSource = districtMasterslist;
            picker_district.ItemDisplayBinding = new Binding("DistrictName");
            // Defaults to the first district; if a draft exists, the FindIndex below overrides
            // this choice.
            picker_district.SelectedIndex = 0;

            // Restores the draft saved by the earlier page. Only ElementAt(0) is read, so with
            // several 'D' rows the first one returned fills the form.
            applyForNewConnectionslist = applyForNewConnectionDatabase.GetApplyForNewConnection("Select * from ApplyForNewConnection where formstatus='D' ").ToList();
            if (applyForNewConnectionslist.Any())
            {

                string U_R = applyForNewConnectionslist.ElementAt(0).U_R;
                string ward_name = applyForNewConnectionslist.ElementAt(0).ward_name;
                string village_name = applyForNewConnectionslist.ElementAt(0).village_name;
                string S_N = applyForNewConnectionslist.ElementAt(0).S_N;
                string po_name = applyForNewConnectionslist.ElementAt(0).po_name;
                string tehsil_name = applyForNewConnectionslist.ElementAt(0).tehsil_name;
                string HouseName = applyForNewConnectionslist.ElementAt(0).HouseName;
                string Locality = applyForNewConnectionslist.ElementAt(0).Locality;
                string ConstYear = applyForNewConnectionslist.ElementAt(0).ConstYear;
                string OwnerName = applyForNewConnectionslist.ElementAt(0).OwnerName;
                string KhasraNo = applyForNewConnectionslist.ElementAt(0).KhasraNo;

                entry_po.Text = po_name;
                entry_Tehsil.Text = tehsil_name;
                // FindIndex returns -1 when no district has the draft's code, which leaves the
                // picker empty; checkvalidation then rejects the form until a district is chosen.
                picker_district.SelectedIndex = districtMasterslist.FindIndex(s => s.DistrictCode == applyForNewConnectionslist.ElementAt(0).district_code);
                entry_nameofhouse.Text = HouseName;
                entry_Locality.Text = Locality;
                entry_yearofconst.Text = ConstYear;
                entry_nameofownerofbuild.Text = OwnerName;
                entry_khasranumber.Text = KhasraNo;

                // A null or empty U_R leaves both area radio buttons unchecked and the ward,
                // village and SADA controls hidden, as for a fresh form.
                if (!string.IsNullOrEmpty(U_R))
                {
                    if (U_R.Equals("U"))
                    {
                        rb_urban.IsChecked = true;
                        urbanruralvalue = "U";
                        stack_ward.IsVisible = true;
                        entry_ward.Text = ward_name;
                        radiogrp_sada.IsVisible = false;
                        stack_village.IsVisible = false;

                        // Switching to urban clears the rural-only values, so old village or SADA
                        // data is not saved along with a ward.
                        rb_sada.IsChecked = false;
                        rb_nonsada.IsChecked = false;
                        entry_village.Text = "";
                        sadanonsadavalue = "";
                    }
                    else if (U_R.Equals("R"))
                    {
                        rb_rural.IsChecked = true;
                        urbanruralvalue = "R";
                        stack_ward.IsVisible = false;
                        entry_ward.Text = "";
                        radiogrp_sada.IsVisible = true;
                        stack_village.IsVisible = true;
                        entry_village.Text = village_name;
                        // Unlike the radio handler, restoring a rural draft only checks a SADA
                        // button when S_N is "S" or "N"; any other value leaves both unchecked and
                        // sadanonsadavalue unset.
                        if (S_N.Equals("S"))
                        {
                            rb_sada.IsChecked = true;
                            sadanonsadavalue = "S";
                        }
                        else if (S_N.Equals("N"))
                        {
                            rb_nonsada.IsChecked = true;
                            sadanonsadavalue = "N";
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Handles changes to the urban/rural radio buttons. It reads which button is checked
        /// rather than the event arguments, so it gives the same result whichever button raised the
        /// event.
        /// </summary>
        private void RadioButtonArea_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (sender is RadioButton)
            {
                if (rb_urban.IsChecked)
                {
                    urbanruralvalue = "U";
                    stack_ward.IsVisible = true;
                    radiogrp_sada.IsVisible = false;
                    stack_village.IsVisible = false;

                    // Unchecking both SADA buttons and blanking the village means a later switch
                    // back to rural starts from the SADA default set below.
                    rb_sada.IsChecked = false;
                    rb_nonsada.IsChecked = false;
                    entry_village.Text = "";
                    sadanonsadavalue = "";
                }
                else if (rb_rural.IsChecked)
                {
                    // Choosing rural clears the ward text so that an urban ward value cannot be
                    // written into a rural record.
                    urbanruralvalue = "R";
                    stack_ward.IsVisible = false;
                    entry_ward.Text = "";
                    radiogrp_sada.IsVisible = true;
                    // Rural selection always defaults to SADA, so S_N has a value even if the user
                    // never touches the SADA buttons.
                    rb_sada.IsChecked = true;
                    sadanonsadavalue = "S";
                    stack_village.IsVisible = true;
                }
            }
        }
        /// <summary>
        /// Keeps sadanonsadavalue in sync with the SADA pair; when neither button is checked, the
        /// previous value is left unchanged.
        /// </summary>
        private void rb_sada_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (sender is RadioButton)
            {
                if (rb_sada.IsChecked)
                {
                    sadanonsadavalue = "S";
                }
                else if (rb_nonsada.IsChecked)
                {
                    sadanonsadavalue = "N";
                }
            }
        }

        /// <summary>
        /// Goes back to page 1 without saving anything typed on this page; those values are only
        /// stored by Next.
        /// </summary>
        private void back_Btn_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage with a new NavigationPage drops the current navigation stack
            // instead of popping it, so the device back button does not return here.
            Application.Current.MainPage = new NavigationPage(new ApplyForNewConnPage1())
            {
                BarBackgroundColor = Color.FromHex("#2196f3"),
                BarTextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// Next is a two-stage step: validation, which may show alerts, must finish with true
        /// before the draft row is overwritten and the app moves on to page 3.
        /// </summary>
        private async void Next_Btn_Clicked(object sender, EventArgs e)
        {
            // A false result means an alert has already been shown, so the page simply stays open
            // for correction.
            if (await checkvalidation())
            {
                // Each value goes through EscapeSql before it is placed inside single quotes. A
                // null field, such as a ward that was never typed, turns into an empty string
                // because C# string concatenation treats null as empty, so the column becomes ''.
                string updatestatement = "update ApplyForNewConnection set U_R ='" +
                    EscapeSql(urbanruralvalue) +
                    "', ward_name ='" +
                    EscapeSql(entry_ward.Text) +
                    "', S_N='" + EscapeSql(sadanonsadavalue) + "' ,village_name='" + EscapeSql(entry_village.Text) + "' , po_name ='" +
                    EscapeSql(entry_po.Text) +
                    "',tehsil_name ='" +
                    EscapeSql(entry_Tehsil.Text) +
                    "',district_code ='" +
                    EscapeSql(districtcode) +
                    "',HouseName ='" +
                    EscapeSql(entry_nameofhouse.Text) +
                    "',Locality ='" +
                    EscapeSql(entry_Locality.Text) +
                    "',ConstYear ='" +
                    EscapeSql(entry_yearofconst.Text) +
                    "',OwnerName ='" +
                    EscapeSql(entry_nameofownerofbuild.Text) +
                    "',KhasraNo ='" +
                    EscapeSql(entry_khasranumber.Text) + "' where formstatus='D'";
                // The WHERE clause matches every row with formstatus 'D', so every draft row gets
                // these address values, not just the first one loaded in the constructor.
                applyForNewConnectionDatabase.UpdateCustomquery(updatestatement);

                // Page 3 is opened as a new root NavigationPage with the same bar colours as the
                // back navigation.
                Application.Current.MainPage = new NavigationPage(new ApplyForNewConnPage3())
                {
                    BarBackgroundColor = Color.FromHex("#2196f3"),
                    BarTextColor = Color.WhiteSmoke
                };
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL string literal; for example,
        /// O'Neil becomes O''Neil. A null input returns null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Checks the fields in a fixed order and shows an alert only for the first rule that
        /// fails, then returns false; it returns true only when every check passes.
        /// </summary>
        private async Task<bool> checkvalidation()
        {
            try
            {

                // Locality must be present and pass App.isAlphabetonly. After that, at least one
                // area type must be checked; if urban is checked, the ward must also pass
                // App.isAlphaNumeric.
                if (string.IsNullOrEmpty(entry_Locality.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enLocality"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_Locality.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enLocality"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!App.isAlphabetonly(entry_Locality.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlyalphabets") + " " + App.GetLabelByKey("Locality"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!rb_urban.IsChecked && !rb_rural.IsChecked)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("AreaType"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (rb_urban.IsChecked)
                {
                    if (string.IsNullOrEmpty(entry_ward.Text))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enWard"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (entry_ward.Text.Length == 0)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enWard"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (!App.isAlphaNumeric(entry_ward.Text))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") + " " + App.GetLabelByKey("Ward") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                        return false;
                    }
                }

                // This is a separate if because the chain above stops after the urban branch. With
                // rural checked, the village must be present and alphanumeric.
                if (rb_rural.IsChecked)
                {
                    if (string.IsNullOrEmpty(entry_village.Text))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enVillage"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (entry_village.Text.Length == 0)
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enVillage"), App.GetLabelByKey("close"));
                        return false;
                    }
                    else if (!App.isAlphaNumeric(entry_village.Text))
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") + " " + App.GetLabelByKey("Village") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                        return false;
                    }
                }
                // Post office and tehsil are both required and must pass App.isAlphabetonly.
                if (string.IsNullOrEmpty(entry_po.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enpostoff"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_po.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enpostoff"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!App.isAlphabetonly(entry_po.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlyalphabets") + " " + App.GetLabelByKey("postoff") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                if (string.IsNullOrEmpty(entry_Tehsil.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("entehsil"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_Tehsil.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("entehsil"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!App.isAlphabetonly(entry_Tehsil.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlyalphabets") + " " + App.GetLabelByKey("tehsil") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                // Only an index of -1 means no district; any other index is accepted.
                if (picker_district.SelectedIndex == -1)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("endistrict"), App.GetLabelByKey("close"));
                    return false;
                }
                // The house name is required and may contain letters and digits.
                if (string.IsNullOrEmpty(entry_nameofhouse.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enHouseName"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_nameofhouse.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enHouseName"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!App.isAlphaNumeric(entry_nameofhouse.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("alphanumeric") + " " + App.GetLabelByKey("HouseName") + " "+ App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                // The year must pass App.isNumeric and then fall between 1800 and the device's
                // current year, inclusive. For example, with a current year of 2024, 1799 fails
                // the lower check, 2025 fails the upper one, and 1800 or 2024 passes. If int.Parse
                // throws, the catch block below reports the error.
                if (string.IsNullOrEmpty(entry_yearofconst.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enyrofconst"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_yearofconst.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enyrofconst"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!App.isNumeric(entry_yearofconst.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlynumbers") + " " + App.GetLabelByKey("yrofconst") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (int.Parse(entry_yearofconst.Text) < 1800)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("yrofconstlesser"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (int.Parse(entry_yearofconst.Text) > DateTime.Now.Year)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("yrofconstgreater") + " (" + DateTime.Now.Year.ToString() + ")", App.GetLabelByKey("close"));
                    return false;
                }

                // The owner's name is required and must pass App.isAlphabetonly.
                if (string.IsNullOrEmpty(entry_nameofownerofbuild.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enownername"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_nameofownerofbuild.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enownername"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (!App.isAlphabetonly(entry_nameofownerofbuild.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("onlyalphabets") + " " + App.GetLabelByKey("ownername") + " " + App.GetLabelByKey("mein"), App.GetLabelByKey("close"));
                    return false;
                }
                // For the khasra number, only presence is checked; no character rule is applied.
                if (string.IsNullOrEmpty(entry_khasranumber.Text))
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enKhasraNumber"), App.GetLabelByKey("close"));
                    return false;
                }
                else if (entry_khasranumber.Text.Length == 0)
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("enKhasraNumber"), App.GetLabelByKey("close"));
                    return false;
                }
            }catch(Exception ex)
            {
                // Any exception from the checks, for example from int.Parse, is shown to the user
                // as its message and treated as a failed validation instead of ending the handler.
                await DisplayAlert(App.GetLabelByKey("appname"), ex.Message, App.GetLabelByKey("close"));
                return false;
            }
            // Reached only when no check has returned false.
            return true;
        }

        /// <summary>
        /// Turns the picker position into a district code by indexing districtMasterslist, which is
        /// the same list the picker is bound to, so the positions line up.
        /// </summary>
        private void picker_district_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the selection is cleared, -1 is mapped to an empty code, because indexing the
            // list with -1 would throw.
            if( picker_district.SelectedIndex == -1)
            {
                districtcode = "";
            }
            else
                districtcode =  districtMasterslist[picker_district.SelectedIndex].DistrictCode;
        }

        /// <summary>
        /// Hands the toolbar's home action to App.sethomeclickonpages, which is shared across
        /// pages.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.sethomeclickonpages();
        }
    }
}
