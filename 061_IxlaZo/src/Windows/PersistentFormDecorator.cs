using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

namespace IxlaZo.Windows
{
	/// <summary>
	/// This class adds generic capabilities to any window class that 
	/// implements the IPersistentForm interface. 
	/// </summary>
	public class PersistentFormDecorator
	{
		private IPersistentForm persistentForm;
		private bool dataChanged;
		private bool buttonHandlersAdded;

		public PersistentFormDecorator(IPersistentForm persistentForm) 
			: this(persistentForm, null)
		{}

		/// <summary>
		/// Controls copied from the constructor parameter. Used to make sure data-changing
		/// event handlers are not added to controls that hold no editable data, like lookups.
		/// </summary>
		private ArrayList controlsToIgnore = new ArrayList();

		/// <summary>
		/// Hooks handlers at once. The form must be a Form, GetOk, GetCancel and GetApply must
		/// already return buttons, and controls added later are not watched.
		/// </summary>
		public PersistentFormDecorator(IPersistentForm persistentForm, ICollection controlsToIgnore) 
		{
			this.persistentForm = persistentForm;
			// Ignored controls are matched with ArrayList.Contains. An ignored container also
			// hides its children from watching.
			if(controlsToIgnore!=null)
				this.controlsToIgnore = new ArrayList(controlsToIgnore);
			init();
		}

	

		private void init() 
		{
			((Form)persistentForm).Closing += new System.ComponentModel.CancelEventHandler(DataWatchingFormClosing);
			this.AddControlTextChangedHandlers((Form)persistentForm);
		}

		/// <summary>
		/// This method is used to handle all forms of text-changed events. 
		/// It includes combo box text-changing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void GenericTextChanged(Object sender, EventArgs e)
		{
			// Any change, including text set from code, marks the form dirty. Code that loads data
			// should call SetDataChanged(false) afterwards.
			persistentForm.GetApply().Enabled = true;
			dataChanged = true;
		}


		/// <summary>
		/// This method is used to handle all forms of checkbox changed events.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void GenericCheckedChanged(Object sender, EventArgs e)
		{
			persistentForm.GetApply().Enabled = true;
			dataChanged = true;
		}

		private void OkClicked(Object sender, EventArgs e)
		{
			// Only close window if save was successful. SaveChanges()
			// displays an error message when it fails.
			if (persistentForm.SaveChanges())
			{
				// The flag is cleared before Close so the Closing handler does not prompt again.
				this.dataChanged = false;
				((Form)persistentForm).Close();
			}
		}

		/// <summary>
		/// Asks the user whether to save pending changes, if there are any.
		/// Returns false only when saving was requested and failed.
		/// </summary>
		/// <returns></returns>
		public bool PromptToSaveIfNeeded() 
		{
			bool successOrNoSave = true;
			if(dataChanged) 
			{
				// Only Yes or No is offered. Closing can be stopped only by a failed save.
				DialogResult dialogResult = MessageBox.Show((Form)persistentForm, "Would you like to save your changes?", "Save Changes?", MessageBoxButtons.YesNo);
				if(dialogResult == DialogResult.Yes) 
				{
					successOrNoSave = persistentForm.SaveChanges();
					if(successOrNoSave) 
					{
						dataChanged = false;
						persistentForm.GetApply().Enabled = false;
					}
				}
				else if(dialogResult == DialogResult.No) 
				{
					// No discards the edits through CancelChanges and clears the dirty state.
					persistentForm.CancelChanges();
					dataChanged = false;
					persistentForm.GetApply().Enabled = false;
				}
			}

			return successOrNoSave;
		}

		private void CancelClicked(Object sender, EventArgs e)
		{
			((Form)persistentForm).Close();
		}

		private void ApplyClicked(Object sender, EventArgs e)
		{
			// The original cursor is restored in finally, even if SaveChanges throws.
			Cursor cursor = ((Form)persistentForm).Cursor;
			((Form)persistentForm).Cursor = Cursors.WaitCursor;
			try
			{
				if (persistentForm.SaveChanges())
				{
					persistentForm.GetApply().Enabled = false;
					dataChanged = false;
				}
			}
			finally
			{
				((Form)persistentForm).Cursor = cursor;
			}
		}

		private void AddButtonHandlers()
		{
			persistentForm.GetOk().Click += new EventHandler(OkClicked);
			persistentForm.GetCancel().Click += new EventHandler(CancelClicked);
			persistentForm.GetApply().Click += new EventHandler(ApplyClicked);
		}

		/// <summary>
		/// Adds a text-changed handler for each TextBoxColumn in each TableStyle in the
		/// given grid, unless the column is readonly.
		/// </summary>
		/// <param name="grid"></param>
		private void AddDataGridWatcher(DataGrid grid)
		{
			foreach(DataGridTableStyle tableStyle in grid.TableStyles) 
			{
				foreach(DataGridColumnStyle columnStyle in tableStyle.GridColumnStyles) 
				{
					if(columnStyle is DataGridTextBoxColumn && !columnStyle.ReadOnly) 
					{
						DataGridTextBoxColumn textBoxColumn = (DataGridTextBoxColumn)columnStyle;

						// Trap text-changes in the textbox for this column
						TextBox columnTextBox = textBoxColumn.TextBox;
						columnTextBox.TextChanged += new EventHandler(GenericTextChanged);
					}
				}
			}
		}



		/// <summary>
		/// This method goes through each control and traps
		/// text_changed events and ensures that the application
		/// asks the user if they want to save their work before quitting.
		/// Data grid row changes are detected too.
		/// </summary>
		/// <param name="parent"></param>
		protected void AddControlTextChangedHandlers(Control parent)
		{
			// The method recurses, so the flag makes sure the buttons are hooked only once.
			if(!buttonHandlersAdded) 
			{
				this.AddButtonHandlers();
				buttonHandlersAdded = true;
			}
			foreach (Control c in parent.Controls)
			{
				if(!controlsToIgnore.Contains(c)) 
				{
					if(c.HasChildren) 
						AddControlTextChangedHandlers(c);
					if (c is TextBox) 
					{
						c.TextChanged += new EventHandler(GenericTextChanged);
					} 
					else if (c is CheckBox) 
					{
						((CheckBox)c).CheckedChanged += new EventHandler(GenericCheckedChanged);
					}
					else if (c is DataGrid) 
					{
						AddDataGridWatcher((DataGrid)c);
					}
					else if (c is ComboBox)
					{ 
						// Only TextChanged is trapped for combo boxes.
						c.TextChanged += new EventHandler(GenericTextChanged);
					}
				}
			}
		}

		public void SetDataChanged(bool changed) 
		{
			dataChanged = changed;
			// Apply stays enabled exactly when there are unsaved changes.
			persistentForm.GetApply().Enabled = changed;
		}

		public bool IsDataDirty 
		{
			get 
			{
				return dataChanged;
			}
		}

		/// <summary>
		/// Each form automatically closes when its close is clicked, 
		/// so we need to override this when changes have been made and saving failed,
		/// since we dont want to close the window after all.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DataWatchingFormClosing(Object sender, CancelEventArgs e) 
		{
			// Cancels the close only when the user chose to save and saving failed.
			if(!PromptToSaveIfNeeded())
				e.Cancel = true;
		}
		private void GenericSelectedValueChanged(Object sender, EventArgs e) 
		{
			persistentForm.GetApply().Enabled = true;
			dataChanged = true;
		}
	}
}
