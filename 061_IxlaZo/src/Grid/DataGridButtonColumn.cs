using IxlaZo.Windows;
using System;
using System.Windows.Forms;

namespace IxlaZo.Grid {

  /// <summary>
  /// Button Column uses a button to edit a summarized 
  /// description of the data bound to the cell.
  /// </summary>
  public class DataGridButtonColumn : DataGridValidatedTextBoxColumn {
    /// <summary>
    /// serves as the event handler that handles clicks.
    /// </summary>
    public event RowClickEventHandler Click; 
 
    /// <summary>
    /// Rapresents a button that is stored in the cell.
    /// </summary>
    protected SummaryButton button = new SummaryButton();
    /// <summary>
    /// represents a CurrencyManager
    /// </summary>
    private CurrencyManager currencyManager;
    /// <summary>
    /// represents a row number
    /// </summary>
    private int rowNum;
    /// <summary>
    /// represents if cell is editing
    /// </summary>
    private bool isEditing;

    /// <summary>
    /// Constructor takes button and add it to 
    /// the cell.  It also adds an event handler.
    /// </summary>
    public DataGridButtonColumn() : base() {
      isEditing = false;
      button.Click += new EventHandler(button_Click);
      button.Leave += new EventHandler(button_Leave);
    }

    public SummaryButton SummaryButton {
      get { return button; }
    }

    /// <summary>
    /// Hides the button on scroll so that it does not stay over a cell that has moved.
    /// </summary>
    private void DataGrid_Scroll(object sender, EventArgs e) {
      if (button.Visible) button.Hide();
    }

    /// <summary>
    /// When the button is in edit mode,the cell is repainted with 
    /// a button. 
    /// </summary>
    /// <param name='source'></param>
    /// <param name='rowNum'></param>
    /// <param name='bounds'></param>
    /// <param name='readOnly'></param>
    /// <param name='instantText'></param>
    /// <param name='cellIsVisible'></param>
    protected override void Edit(CurrencyManager source, 
        int rowNum, System.Drawing.Rectangle bounds, 
        bool readOnly, string instantText, 
        bool cellIsVisible) {
      // The row and CurrencyManager are stored after the base Edit so that the click and leave
      // handlers work on the row being edited. A click reads currencyManager, so it needs Edit to
      // have run first.
      if (disabled) return; 
      base.Edit(source, rowNum, bounds, 
        readOnly, instantText, 
        cellIsVisible);
      this.rowNum = rowNum;
      currencyManager = source;

      // A read-only column keeps the plain TextBox and never shows the button.
      if (!this.ReadOnly) {
        button.Parent = this.TextBox.Parent;
        // The button is placed over the TextBox, raised by one pixel, and given the same size.
        button.Location = new System.Drawing.Point( 
            this.TextBox.Location.X, 
            this.TextBox.Location.Y - 1 );
        button.Size = this.TextBox.Size;
        // The button shows the cell's current text before the TextBox is hidden.
        button.SummaryText = this.TextBox.Text;
        this.TextBox.Visible = false;
        button.Visible = true;
        this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(DataGrid_Scroll);
        this.DataGridTableStyle.DataGrid.Scroll += new EventHandler(DataGrid_Scroll);

        button.BringToFront();
        button.Focus();
      }
    }

    /// <summary>
    /// Commits any data that changes.
    /// </summary>
    /// <param name='dataSource'></param>
    /// <param name='rowNum'></param>
    /// <returns></returns>
    protected override bool Commit(CurrencyManager dataSource, 
                            int rowNum) {
      // SummaryText is only written back while isEditing is set. Validation and the write to the
      // source still go through the base Commit.
      if (isEditing) {
        isEditing = false;
        SetColumnValueAtRow(currencyManager, 
                            rowNum, 
                            this.button.SummaryText);
      }

      return base.Commit(dataSource, rowNum);
    }
    /// <summary>
    /// Raises the Click event with the current row object, then
    /// refreshes the summary text from the bound field.
    /// </summary>
    /// <param name='sender'></param>
    /// <param name='e'></param> 
    private void button_Click(object sender, EventArgs e) {
      // The handler receives the current row object. After it returns, the summary is reread from
      // the bound field in case the handler changed that row. Without a handler the summary is
      // left as it is.
      if (Click != null) {
        Click(currencyManager.Current, sender, e);
        this.button.SummaryText = 
            DataGridHelper.GetFieldStringValue( currencyManager.Current, 
                                    this.MappingName);
      }
    }
         
    /// <summary>
    /// Edits the cell where the number of the row
    /// is the same as the cell that the event passes
    /// in.
    /// </summary>
    /// <param name='sender'></param>
    /// <param name='e'></param>
    private void button_Leave(object sender, EventArgs e) {
      if (isEditing) {
        //Stores the button text in the cell of the edited row.
        this.SetColumnValueAtRow(currencyManager, 
                                 this.rowNum, 
                                 this.button.Text);
        //Ends the editing.
        isEditing = false;
        //repaint
        this.Invalidate();
      }
      // Pairs with the scroll subscription made in Edit.
      button.Hide();
      this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(DataGrid_Scroll);
    }
  }
}
