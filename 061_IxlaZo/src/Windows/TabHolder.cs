using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace IxlaZo.Windows
{
	/// <summary>
	/// Summary description for TabHolder.
	/// </summary>
	public class TabHolder : System.Windows.Forms.Form
	{
		/// <summary>
		/// This quick formatting form can generate X tabs automatically with X child forms.
		/// The background is resized to fit the largest form when Render is called
		/// </summary>

		public TabHolder()
		{
			InitializeComponent();
		}
		//Constants for space added to center the forms
		private const int BORDER_WIDTH = 25;
		private const int BORDER_HEIGHT = 75;
		private int borderHeight = BORDER_HEIGHT;
		private const int MINIMUM_WIDTH = 500;

		protected System.Windows.Forms.TabControl tcTabs;

		//Store all forms and the tab names in parallel arrays
		private ArrayList allForms = new ArrayList();
		private ArrayList allTabNames = new ArrayList();

		private int maxHeight;
		/// <summary>
		/// Starts at MINIMUM_WIDTH so the window is never narrower than 500 plus the border, even
		/// for small forms.
		/// </summary>
		private int maxWidth = MINIMUM_WIDTH;

		private int lastSelectedIndex = -1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tcTabs = new System.Windows.Forms.TabControl();
			this.SuspendLayout();
			// 
			// tcTabs
			// 
			this.tcTabs.Location = new System.Drawing.Point(8, 8);
			this.tcTabs.Name = "tcTabs";
			this.tcTabs.SelectedIndex = 0;
			this.tcTabs.TabIndex = 0;
			this.tcTabs.SelectedIndexChanged += new System.EventHandler(this.tcTabs_SelectedIndexChanged);
			// 
			// TabHolder
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.tcTabs);
			this.Name = "TabHolder";
			this.Text = "TabHolder";
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Call GetCenteredFormAnchor for a valid form, get an x,y value
		/// for its starting location in the tabstrip container
		/// </summary>
		/// <param name="form">the form to calculate the center location on</param>
		/// <returns>The Point on which the form will be anchored</returns>
		private Point GetCenteredFormAnchor(Form form)
		{
			// Horizontal offset only. For example, maxWidth 600 and form width 400 give x = 100.
			// Forms added through AddForm never exceed maxWidth, so the result is never negative.
			int width = (maxWidth - form.Width) / 2;
			return new Point(width, 0);
		}

		/// <summary>
		/// Adds a tabPage to Tabs with the name (tabTitle) and
		/// the content (form).
		/// </summary>
		/// <param name="tabTitle">The title the tab should be given</param>
		/// <param name="form">The form that will reside underneath that tab</param>
		private void AddTab(string tabTitle, Form form)
		{
			TabPage tabPage = new TabPage(tabTitle);
			tabPage.Height = maxHeight;
			tabPage.Width = maxWidth;
			// A top-level form cannot be added as a child control, so this must precede adding it
			// to the page.
			form.TopLevel = false;
			form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			// The anchor must be computed before the width is overwritten on the next line;
			// afterwards the offset would always be 0.
			form.Location = GetCenteredFormAnchor(form);
			form.Width = maxWidth;
			form.Height = maxHeight;
			form.Show();
			tabPage.Controls.Add(form);

			tcTabs.TabPages.Add(tabPage);
		}

		/// <summary>
		/// This is the public method that must be called to add a form
		/// to this container. It stores a reference to the form and its title
		/// in parallel arrays (allForms, allTabNames) for use when calling Render
		/// </summary>
		/// <param name="tabTitle">The title that will appear in the tab</param>
		/// <param name="form">The content of the tab</param>
		public void AddForm(string tabTitle, Form form)
		{
			allForms.Add(form);
			allTabNames.Add(tabTitle);
			// The maxima only grow, and forms added after Render are never shown.
			if(form.Width > maxWidth)
				maxWidth = form.Width;
			if(form.Height > maxHeight)
				maxHeight = form.Height;
		}

		/// <summary>
		/// Event handler to handle when a child form has closed,
		/// when any child form closes, close the container
		/// </summary>
		/// <param name="sender">the sender of the child closed event</param>
		/// <param name="e">any event args</param>
		private void ChildClosed(object sender, System.EventArgs e)
		{
			Close();
		}

		protected int BorderHeight 
		{ 
			get 
			{ 
				return borderHeight;
			} 
			set 
			{ 
				borderHeight = value;
			} 
		}

		/// <summary>
		/// Call this once after all forms have been added to resize
		/// the background and pass the max formsize (into the tcTabs) to resize
		/// the tabs then iterate through allForms and allTabNames to add them 
		/// properly.
		/// </summary>
		public void Render()
		{
			int index = 0;

			Width = maxWidth + BORDER_WIDTH;
			// Uses the overridable borderHeight rather than BORDER_HEIGHT. For example, maxHeight
			// 400 gives a window height of 475.
			Height = maxHeight + borderHeight;

			tcTabs.Height = maxHeight;
			tcTabs.Width = maxWidth;
			// A second call to Render would add duplicate tabs and Closed handlers.
			foreach(Form form in allForms)
			{
				// Relies on AddForm having filled both lists in step, so index matches each form
				// with its title.
				AddTab((string)(allTabNames[index]), form);
				form.Closed += new System.EventHandler(this.ChildClosed);
				index++;
			}
		}

		/// <summary>
		/// This method can be called to set the active tab to the one
		/// of the specified index.
		/// 
		/// The indexed start at zero, like any array, meaning the first
		/// tab to the left is SetActive(0);
		/// </summary>
		/// <param name="tabIndex">the index of the tab to activate</param>
		public void SetActiveTab(int tabIndex)
		{
			// Tabs exist only after Render has run.
			tcTabs.SelectedIndex = tabIndex;
		}

		private void tcTabs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			lastSelectedIndex = tcTabs.SelectedIndex;
		}

	}
}
