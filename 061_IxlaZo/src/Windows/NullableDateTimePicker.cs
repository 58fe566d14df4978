using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using IxlaZo.Grid;      // used for the NoKeyUpTextBox


namespace IxlaZo.Windows
{
	/// <summary>
	/// The text box holds the value and may be blank. The DateTimePicker always holds some date and
	/// serves as the drop-down button.
	/// </summary>
	public class NullableDateTimePicker : System.Windows.Forms.UserControl
	{
		// DateTextChanged is raised when the text changes, before it is parsed
		public event DateTextChangedEventHandler DateTextChanged; 

		public NullableDateTimePicker() : this(false)
		{
		}

		/// <summary>
		/// Guards the loop in which tb_TextChanged sets dtp.Value, ValueChanged fires, and
		/// dtp_ValueChanged rewrites Text.
		/// </summary>
		private bool textChanging = false;
		protected NoKeyUpTextBox tb;
		protected DateTimePicker dtp;
		protected String dateFormat = "MM/dd/yyyy";

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		/**
		* When noBorder is set to true, the FlatDateTimePicker is used which
		* has no borders, e.g. to use in a grid.
		*/
	    private bool noBorder = false;
	    
		public NullableDateTimePicker(bool noBorder)
		{

			this.noBorder = noBorder;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			Init(noBorder);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tb = new IxlaZo.Grid.NoKeyUpTextBox();
			if (noBorder) 
				this.dtp = new FlatDateTimePicker();
			else 
				this.dtp = new DateTimePicker();


			this.SuspendLayout();
			// 
			// tb
			// 
			this.tb.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tb.Location = new System.Drawing.Point(0, 0);
			this.tb.Name = "tb";
			this.tb.Size = new System.Drawing.Size(120, 20);
			this.tb.TabIndex = 0;
			this.tb.Text = "";
			// 
			// dtp
			// 
			this.dtp.Location = new System.Drawing.Point(96, 0);
			this.dtp.Name = "dtp";
			this.dtp.Size = new System.Drawing.Size(22, 20);
			this.dtp.TabIndex = 1;
			this.dtp.TabStop = false;
			// 
			// NullableDateTimePicker
			// 
			this.Controls.Add(this.dtp);
			this.Controls.Add(this.tb);
			this.Name = "NullableDateTimePicker";
			this.Size = new System.Drawing.Size(120, 24);
			this.ResumeLayout(false);

		}
		#endregion

		private void Init (bool noBorder)
		{
			if (noBorder) TextBox.BorderStyle=BorderStyle.None;
			// Add delegate for date change events 
			dtp.ValueChanged += new EventHandler(dtp_ValueChanged);
			tb.TextChanged += new EventHandler(tb_TextChanged);
			tb.SizeChanged += new EventHandler(tb_SizeChanged);
		}

		private void dtp_ValueChanged(Object sender, EventArgs e)
		{
			if(!textChanging)
			{
				if(dtp != null)
					Text = dtp.Value.ToString(dateFormat);
				else
					Text = null;
			}
		}

		private void tb_TextChanged(Object sender, EventArgs e)
		{
			textChanging = true;
			// Raised before parsing, so handlers may see partial or invalid text.
			if(DateTextChanged != null)
				DateTextChanged(this);
		
			try
			{
                if (tb.Text == null || tb.Text.Length == 0)
				{
					// Empty or unparsable text moves the picker to now but leaves the text as
					// typed. The guard flag stops that value being written back, so the field
					// stays blank.
					dtp.Value = DateTime.Now;
				}
				else
				{
					DateTime date;
					if (dateFormat == null || !DateTime.TryParseExact(tb.Text, dateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
						date = DateTime.Parse(tb.Text);
					dtp.Value = date;
				}
			}
			catch (FormatException ex) 
			{
				dtp.Value = DateTime.Now;
			}
			catch (ArgumentNullException ex2)
			{
				dtp.Value = DateTime.Now;
			}
			catch (ArgumentException ex3)
			{
				dtp.Value = DateTime.Now;
			}

			textChanging = false;
		}

		public string DateFormat
		{
			get
			{
				return dateFormat;
			}
			set
			{
				dateFormat = value;
			}
		}

		public override string Text
		{
			get
			{
				return tb.Text;
			}
			set
			{
				tb.Text = value;
			}
		}

		private void tb_SizeChanged(Object sender, EventArgs e)
		{
			// Pins the picker to the right edge of the text box. A 120-wide box with a 22-wide
			// picker puts it at x = 98.
			dtp.Location = new Point(tb.Location.X+tb.Width-dtp.Width,dtp.Location.Y);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			tb.Enabled = base.Enabled;
			dtp.Enabled = base.Enabled;
		}

		public TextBox TextBox
		{
			get 
			{
				return tb;
			}
		}

		public DateTimePicker DateTimePicker
		{
			get 
			{
				return dtp;
			}
		}

	
	}
}
