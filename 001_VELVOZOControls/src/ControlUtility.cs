/*
 * Reads and writes the current value of an ASP.NET web or HTML control as a string. Each method
 * picks a case by the exact runtime type name of the control. GetValue gives booleans as "True" or
 * "False" and gives list selections as the selected item values joined by commas. SetValue takes
 * that same form and turns it back into control state, using IsListEntry to find comma-separated
 * entries. A control whose type name has no case gets "" from GetValue and is left unchanged by
 * SetValue.
 */
namespace VELVOZO.Controls {
	using System.Text.RegularExpressions;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	public class ControlUtility {
		public static string GetValue(Control c) {
			// The match uses the short type name, so a class derived from TextBox or another
			// listed control falls through every case.
			string controlName = c.GetType().Name;
			string value = "";

			switch (controlName) {
				case "TextBox":
					TextBox tb = (TextBox) c;
					value = tb.Text;
					break;
				case "CheckBox":
					CheckBox cb = (CheckBox) c;
					// bool.ToString yields "True" or "False", which SetValue reads back because it
					// compares against "true" ignoring case.
					value = cb.Checked.ToString();
					break;
				case "CheckBoxList":
					CheckBoxList cbl = (CheckBoxList) c;
					// Selected values are joined in item order, so items A, B and C with A and C
					// selected give "A,C".
					foreach (ListItem li in cbl.Items) {
						if (li.Selected) {
							if (value.Length > 0) {
								value += ",";
							}
							value += li.Value;
						}
					}
					break;
				case "DropDownList":
					DropDownList ddl = (DropDownList) c;
					// A DropDownList selects a single item, so this normally yields one value with
					// no comma.
					foreach (ListItem li in ddl.Items) {
						if (li.Selected) {
							if (value.Length > 0) {
								value += ",";
							}
							value += li.Value;
						}
					}
					break;
				case "ListBox":
					ListBox lb = (ListBox) c;
					foreach (ListItem li in lb.Items) {
						if (li.Selected) {
							if (value.Length > 0) {
								value += ",";
							}
							value += li.Value;
						}
					}
					break;
				case "RadioButton":
					RadioButton rb = (RadioButton) c;
					value = rb.Checked.ToString();
					break;
				case "RadioButtonList":
					RadioButtonList rbl = (RadioButtonList) c;
					foreach (ListItem li in rbl.Items) {
						if (li.Selected) {
							if (value.Length > 0) {
								value += ",";
							}
							value += li.Value;
						}
					}
					break;

				case "HtmlInputCheckBox":
					HtmlInputCheckBox hcb = (HtmlInputCheckBox) c;
					value = hcb.Checked.ToString();
					break;
				case "HtmlInputHidden":
					HtmlInputHidden hih = (HtmlInputHidden) c;
					value = hih.Value;
					break;
				case "HtmlInputRadioButton":
					HtmlInputRadioButton hirb = (HtmlInputRadioButton) c;
					value = hirb.Checked.ToString();
					break;
				case "HtmlInputText":
					HtmlInputText hit = (HtmlInputText) c;
					value = hit.Value;
					break;
				case "HtmlSelect":
					HtmlSelect hs = (HtmlSelect) c;
					foreach (ListItem li in hs.Items) {
						if (li.Selected) {
							if (value.Length > 0) {
								value += ",";
							}
							value += li.Value;
						}
					}
					break;
				case "HtmlTextArea":
					HtmlTextArea hta = (HtmlTextArea) c;
					value = hta.Value;
					break;
			} // switch
			return value;
		}

		public static void SetValue(Control c, string value) {
			string controlName = c.GetType().Name;

			switch (controlName) {
				case "TextBox":
					TextBox tb = (TextBox) c;
					tb.Text = value;
					break;
				case "CheckBox":
					CheckBox cb = (CheckBox) c;
					// Only "true", in any letter case, checks the box; "yes", "1" or "" uncheck
					// it.
					cb.Checked = (string.Compare(value, "true", true) == 0);
					break;
				case "CheckBoxList":
					CheckBoxList cbl = (CheckBoxList) c;
					foreach (ListItem li in cbl.Items) {
						// Every item is either selected or cleared, so an item whose value is
						// missing from the list is deselected.
						if (IsListEntry(value, li.Value)) {
							li.Selected = true;
						} else {
							li.Selected = false;
						}
					}
					break;
				case "DropDownList":
					DropDownList ddl = (DropDownList) c;
					// The whole string is compared with each item value and the first equal item
					// is selected; with no match, the previous selection stays.
					for (int i=0; i < ddl.Items.Count; i++) {
						if (ddl.Items[i].Value == value) {
							ddl.SelectedIndex = i;
							break;
						}
					}
					break;
				case "ListBox":
					ListBox lb = (ListBox) c;
					foreach (ListItem li in lb.Items) {
						if (IsListEntry(value, li.Value)) {
							li.Selected = true;
						} else {
							li.Selected = false;
						}
					}
					break;
				case "RadioButton":
					RadioButton rb = (RadioButton) c;
					rb.Checked = (string.Compare(value, "true", true) == 0);
					break;
				case "RadioButtonList":
					RadioButtonList rbl = (RadioButtonList) c;
					foreach (ListItem li in rbl.Items) {
						if (IsListEntry(value, li.Value)) {
							li.Selected = true;
						} else {
							li.Selected = false;
						}
					}
					break;
				case "HtmlInputCheckBox":
					HtmlInputCheckBox hcb = (HtmlInputCheckBox) c;
					hcb.Checked = (string.Compare(value, "true", true) == 0);
					break;
				case "HtmlInputHidden":
					HtmlInputHidden hih = (HtmlInputHidden) c;
					hih.Value = value;
					break;
				case "HtmlInputRadioButton":
					HtmlInputRadioButton hirb = (HtmlInputRadioButton) c;
					hirb.Checked = (string.Compare(value, "true", true) == 0);
					break;
				case "HtmlInputText":
					HtmlInputText hit = (HtmlInputText) c;
					hit.Value = value;
					break;
				case "HtmlSelect":
					HtmlSelect hs = (HtmlSelect) c;
					foreach (ListItem li in hs.Items) {
						if (IsListEntry(value, li.Value)) {
							li.Selected = true;
						} else {
							li.Selected = false;
						}
					}
					break;
				case "HtmlTextArea":
					HtmlTextArea hta = (HtmlTextArea) c;
					hta.Value = value;
					break;
			} // switch
		}
		
		/// <summary>
		/// Returns true when sub equals one whole comma-separated entry of str. For example, str
		/// "a,bc" with sub "bc" matches, and sub "b" does not, because the pattern needs commas or
		/// the string ends around sub.
		/// </summary>
		private static bool IsListEntry(string str, string sub) {
			// An empty value or item value never matches, so SetValue with "" clears every item in
			// a multi-item list.
			if (str.Length == 0 || sub.Length == 0)
				return false;
			// The entries around sub may hold any characters but commas. Sub itself is escaped, so
			// it may hold any characters.
			return Regex.IsMatch(str, @"^([^,]*,)*" + Regex.Escape(sub) + @"(,[^,]*)*$");
		}
	}
}
