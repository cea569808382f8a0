/*
 * Checks how ControlUtility.SetValue maps a string onto a CheckBoxList, a CheckBox and a
 * DropDownList, read back through GetValue.
 */
using System.Web.UI.WebControls;
using VELVOZO.Controls;
using Xunit;

public class ControlUtilityTests {
	[Fact]
	public void ListControlsSelectWholeCommaEntries() {
		var cbl = new CheckBoxList();
		cbl.Items.Add("a"); cbl.Items.Add("bc"); cbl.Items.Add("d"); cbl.Items.Add("e f-g.h");
		ControlUtility.SetValue(cbl, "a,d");
		Assert.Equal("a,d", ControlUtility.GetValue(cbl));
		ControlUtility.SetValue(cbl, "a,e f-g.h");
		Assert.Equal("a,e f-g.h", ControlUtility.GetValue(cbl));
		// abc matches no whole entry, neither a nor bc, and it clears the earlier checks.
		ControlUtility.SetValue(cbl, "abc");
		Assert.Equal("", ControlUtility.GetValue(cbl));
	}

	[Fact]
	public void CheckBoxTakesTrueInAnyCase() {
		var cb = new CheckBox();
		ControlUtility.SetValue(cb, "TRUE");
		Assert.Equal("True", ControlUtility.GetValue(cb));
		// yes is not true, so the box ends unchecked.
		ControlUtility.SetValue(cb, "yes");
		Assert.Equal("False", ControlUtility.GetValue(cb));
	}

	[Fact]
	public void DropDownNeedsAnExactItemValue() {
		var ddl = new DropDownList();
		ddl.Items.Add("a"); ddl.Items.Add("b");
		ControlUtility.SetValue(ddl, "b");
		Assert.Equal("b", ControlUtility.GetValue(ddl));
		// a,b is no item's value, so the earlier selection b is kept.
		ControlUtility.SetValue(ddl, "a,b");
		Assert.Equal("b", ControlUtility.GetValue(ddl));
	}
}
