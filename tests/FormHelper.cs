using System;
using System.Reflection;
using System.Windows.Forms;

// Windows Forms runs on one thread at a time here.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Drives a tool's form the way its user does: through its private controls and click handlers.
static class FormHelper {
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	public static T Field<T>(object o, string name) {
		return (T)o.GetType().GetField(name, Private).GetValue(o);
	}

	// Calls the handler and returns the text of the message box it shows, closing the box.
	public static string Click(Form form, string handler) {
		string text = null;
		var timer = new Timer { Interval = 50 };
		timer.Tick += (s, e) => {
			foreach (Form f in Application.OpenForms)
				if (f.GetType().Name == "MessageBoxForm" && f.Visible) {
					timer.Stop();
					text = (string)f.GetType().GetField("msgbox_text", Private).GetValue(f);
					f.Close();
					return;
				}
		};
		timer.Start();
		form.GetType().GetMethod(handler, Private).Invoke(form, new object[] { form, EventArgs.Empty });
		timer.Stop();
		return text;
	}
}
