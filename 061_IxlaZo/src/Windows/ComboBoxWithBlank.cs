/*
 * Combo box filled from an ICollection, with an optional leading blank item, that maps selections
 * to values and display strings read by reflection through ValueMember and DisplayMember. Setting
 * Data rebuilds the item list and two tables that map a value or a display text to its item index.
 * AddBlank, BlankItemText, ValueMember and DisplayMember are read when Data is set, so changing
 * them afterwards leaves those tables out of step. The blank item stands for BlankValue, and
 * SelectedValue and SelectedText replace the base ComboBox members of those names.
 */
namespace IxlaZo.Windows
{
	using System;
	using System.Collections;
	using System.Reflection;
	using System.Windows.Forms;


	public class ComboBoxWithBlank : ComboBox
	{
		protected ICollection data;
		protected bool addBlank=true;
		protected string blankItemText="";
		private object blankValue=null;
		
		/// <summary>
		/// Indices count the blank item, so with AddBlank true the first data item is at index 1.
		/// </summary>
		private Hashtable valuesIndices = new Hashtable();
		private Hashtable displayIndices = new Hashtable();

		public ComboBoxWithBlank() {}

		public ICollection Data 
		{
			get { return this.data; }
			set 
			{
				valuesIndices = new Hashtable();
				displayIndices = new Hashtable();
				this.Items.Clear();
				int i = 0;
				data = value;
				if (addBlank) 
				{
					this.Items.Add(blankItemText);
					i++;
				}
				if (data != null) 
				{
					object val;
					string disp;

					foreach (Object obj in data) 
					{
						val = this.getObjectComboValue(obj);
						// Null values are not indexed, and a duplicate keeps its first index: two
						// items with the same value at indices 1 and 2 both map to 1.
						if (val != null && !this.valuesIndices.ContainsKey(val))
							valuesIndices.Add(val, i);

						disp = this.getObjectComboDisplay(obj);
						if (disp != null && !this.displayIndices.ContainsKey(disp))
							displayIndices.Add(disp, i);

						this.Items.Add(obj);
						i++;
					}
				}
				// Selects the first item, which is the blank one whenever AddBlank is true.
				if (this.Items.Count > 0) 
					this.SelectedIndex = 0;
			}
		}

		public bool AddBlank 
		{
			get { return this.addBlank; }
			set { this.addBlank = value; }
		}

		public Object BlankValue 
		{
			get { return this.blankValue; }
			set 
			{
				this.blankValue = value;
			}
		}

		private bool isBlankItem(Object item) 
		{
			// The blank item is recognised as a string equal to blankItemText, so a data item that
			// is that same string also counts as blank.
			return (this.addBlank && item != null && item.GetType()==typeof(System.String) &&
				((string) item == this.blankItemText));
		}
	
		private bool isBlankValue(Object val) 
		{
			if (this.addBlank) 
			{
				// Two nulls match; otherwise Equals decides. With AddBlank false, nothing is
				// blank.
				if (val == null && this.blankValue == null)
					return true;
				else 
					return val != null && val.Equals(this.blankValue);
			}
			else 
				return false;
		}

		protected object getObjectComboValue(object obj)
		{
			// Without a ValueMember, an item's display string is its value.
			if (this.ValueMember != null && this.ValueMember.Length > 0) 
				return obj.GetType().InvokeMember(this.ValueMember, 
					BindingFlags.GetField | BindingFlags.GetProperty, 
					null, obj, new Object[] {});
			else 
				return getObjectComboDisplay(obj);
		}

		protected string getObjectComboDisplay(object obj)
		{
			if (this.DisplayMember != null && this.DisplayMember.Length > 0) 
			{
				// A missing member throws, and a null member value gives null display text.
				object retVal = obj.GetType().InvokeMember(this.DisplayMember, 
					BindingFlags.GetField | BindingFlags.GetProperty, 
					null, obj, new Object[] {});
				if (retVal != null) 
					return retVal.ToString();
				else 
					return null;
			}
			else 
				return obj.ToString();
		}

		public Object SelectedValue 
		{
			get 
			{ 
				Object val = this.SelectedItem;
				if (this.isBlankItem(val))
					return this.BlankValue;
				else if (val != null)
					return this.getObjectComboValue(val);
				else 
					return null;
			}
			set 
			{
				// The blank value selects index 0, a known value selects its indexed item, and
				// anything else clears the selection to -1.
				if (this.isBlankValue(value)) 
					this.SelectedIndex = 0;
				else if (value != null && this.valuesIndices.ContainsKey(value)) 
					this.SelectedIndex = (int) this.valuesIndices[value];
				else 
					this.SelectedIndex = -1;
			}
		}

		public string SelectedText
		{
			get
			{
				Object val = this.SelectedItem;
				if (this.isBlankItem(val))
					return this.blankItemText;
				else if (val != null)
					return this.getObjectComboDisplay(val);
				else 
					return null;
			}
			set 
			{
				// Display text maps to the first item that shows it, and an unknown text clears
				// the selection.
				if (this.isBlankValue(value)) 
					this.SelectedIndex = 0;
				else if (value != null && this.displayIndices.ContainsKey(value)) 
					this.SelectedIndex = (int) this.displayIndices[value];
				else 
					this.SelectedIndex = -1;
			}

		}
		
		public string BlankItemText 
		{
			get { return this.blankItemText; }
			set	{ this.blankItemText = value; }
		}
	}
}
