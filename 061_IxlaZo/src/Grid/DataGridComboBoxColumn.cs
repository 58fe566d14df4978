/*
 * Edits a lookup column through a drop-down list placed over the cell's hidden text box, so the
 * user picks a display text that the lookup base maps back to the stored value. Edit positions and
 * focuses the combo and subscribes to grid scrolling. Choosing an item marks the column as
 * editing. Leaving the combo, or the grid committing, writes the combo's text through
 * SetColumnValueAtRow, and leaving then hides the combo and drops the scroll subscription. The
 * leave path writes to the _source and _rowNum captured in Edit.
 */
using System; 
using System.Collections; 
using System.Windows.Forms; 
using IxlaZo.Common;

namespace IxlaZo.Grid {
  public class DataGridComboBoxColumn : DataGridLookupTextBoxColumn {
    public NoKeyUpCombo ColumnComboBox; 
    private CurrencyManager _source = null;
    private int _rowNum; 
    private bool _isEditing = false; 

    public DataGridComboBoxColumn() : this(false) {
    }

    public DataGridComboBoxColumn(bool addBlank) : base() {
      ColumnComboBox = new NoKeyUpCombo();
      ColumnComboBox.AddBlank = addBlank;
      ColumnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      ColumnComboBox.Leave += new System.EventHandler(LeaveComboBox);
      ColumnComboBox.SelectionChangeCommitted += new System.EventHandler(ComboStartEditing);    
    }

    public bool AddBlank {
      set { ColumnComboBox.AddBlank = value; }
      get { return ColumnComboBox.AddBlank; }
    }

    public string BlankItemText {
      set { ColumnComboBox.BlankItemText = value; }
      get { return ColumnComboBox.BlankItemText; }
    }
    /// <summary>
    /// Adds the item both to the list behind the column and to the lookup hashtables; a data source
    /// that is not an IList throws, and the item needs the display and value properties that the
    /// hashing reads.
    /// </summary>
    public void AddItem(object item) {
      AddItemToDataSource(dataSource, item);
      AddItemToHash(item);
    }

    private void AddItemToDataSource(object dataSource, object item) {
      if (dataSource is IList) ((IList) dataSource).Add(item);
      else throw new Exception("Unsupported DataSource type for dynamic adding.  Type is: " + dataSource.GetType().Name);
    }

    public override object DataSource {
      set { 
        base.DataSource = value; 
        // The combo receives the same list, so a value that is not an IList throws on the cast.
        ColumnComboBox.Data = (IList) value;
      }
      get { return base.DataSource; }
    }

    public override string ValueMemberName {
      set { 
        base.ValueMemberName = value;        
        ColumnComboBox.ValueMember = value;
      } 
      get { return base.ValueMemberName; }
    }

    public override string DisplayMemberName {
      set { 
        base.DisplayMemberName = value;
        ColumnComboBox.DisplayMember = value;
      } 
      get { return base.DisplayMemberName; }
    }

    private void ComboStartEditing(object sender, EventArgs e) {
      _isEditing = true; 
      base.ColumnStartedEditing((Control) sender);
    }

    private void HandleScroll(object sender, EventArgs e) {
      if (ColumnComboBox.Visible) ColumnComboBox.Hide();
    }

    private void LeaveComboBox(object sender, EventArgs e) {
      if (_isEditing) {
        SetColumnValueAtRow(_source, _rowNum, ColumnComboBox.Text);
        _isEditing = false;
        this.Invalidate();
      }
      ColumnComboBox.Hide();
      this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(HandleScroll);
    }

    protected override void Edit(CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible) {
      if (disabled) return; 
      base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
      _rowNum = rowNum;
      _source = source;
      if (!this.ReadOnly) {      
        ColumnComboBox.Parent = this.TextBox.Parent;
        ColumnComboBox.Location = this.TextBox.Location;
        // Only the width follows the text box; the combo keeps its own height.
        ColumnComboBox.Size = new System.Drawing.Size(this.TextBox.Size.Width, ColumnComboBox.Size.Height);
        // FindStringExact gives -1 when the text is not in the list, which leaves nothing
        // selected.
        ColumnComboBox.SelectedIndex = ColumnComboBox.FindStringExact(this.TextBox.Text);
        ColumnComboBox.Text = this.TextBox.Text;  // select whatever was in the textbox before showing the combo
        this.TextBox.Visible = false;
        ColumnComboBox.Visible = true;
        this.DataGridTableStyle.DataGrid.Scroll += new EventHandler(HandleScroll);

        ColumnComboBox.BringToFront();
        ColumnComboBox.Focus();
      }
    }

    /// <summary>
    /// Writes through the data source passed in by the grid and returns true without calling the
    /// base Commit, so no validators run here; SetColumnValueAtRow still drops the write while the
    /// last edit is invalid.
    /// </summary>
    protected override bool Commit(CurrencyManager dataSource, int rowNum) {
      if (_isEditing) {     
        _isEditing = false; 
        SetColumnValueAtRow(dataSource, rowNum, ColumnComboBox.Text); 
      }
      return true;
    }
  }
}
