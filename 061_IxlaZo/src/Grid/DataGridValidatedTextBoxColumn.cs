/*
 * Adds validators to a grid text-box column and holds a failed edit in place instead of writing
 * it. Commit runs every validator against the text box. On failure it records the row, the text,
 * the current cell's bounds and the error message, and while lastEditValid is false
 * SetColumnValueAtRow writes nothing. The next Edit reopens that failed cell with the rejected
 * text and clears the flag. A disabled column refuses editing and paints gray.
 */
using IxlaZo.Validation; 
using System.Drawing; 
using System.Windows.Forms;

namespace IxlaZo.Grid {
  public class DataGridValidatedTextBoxColumn : DataGridTextBoxColumn {
    protected Rectangle lastBounds;
    protected bool lastEditValid = true;
    protected int lastInvalidRowNum = 0;
    protected string lastInvalidEditText = "";
    protected string lastInvalidErrorMessage = ""; 
    protected ValidatorCollection validators = new ValidatorCollection();
    protected bool disabled = false; 

    public DataGridValidatedTextBoxColumn() : base() {
    }

    public bool LastEditValid {
      get { return lastEditValid; }
      set { lastEditValid = value; }
    }

    public virtual void ResetLastInvalidText() {
      TextBox.Text = lastInvalidEditText;      
    }


    public void AddValidator(BaseValidator validator) {
      // Validators always check the shared edit text box, so IsRowValid loads a row's value into
      // that text box before validating.
      validator.ControlToValidate = this.TextBox;
      validators.Add(validator);
    }

    public void RemoveValidator(BaseValidator validator) {
      validators.Remove(validator);
    }

    public string LastInvalidErrorMessage {
      get { return lastInvalidErrorMessage; }
      set { lastInvalidErrorMessage = value; }
    }

    /// <summary>
    /// Runs the validators again and returns the first failing message; if all pass but the last
    /// edit failed, it returns a generic message, and otherwise null.
    /// </summary>
    public string ErrorMessage {
      get {
        foreach (BaseValidator validator in validators) {
          validator.Validate();
          if (!validator.IsValid) return validator.ErrorMessage; 
        }
        if (!lastEditValid) return "Invalid Data Entry"; 
        return null; 
      }     
    }

    public bool IsRowValid(int rowNum) {
      object o = this.DataGridTableStyle.DataGrid.DataSource; 
      object objValue = GetColumnValueAtRow(this.DataGridTableStyle.DataGrid.BindingContext[o] as CurrencyManager, rowNum);
      // This overwrites the edit text box; for a lookup column the loaded text is the display
      // text, not the stored value.
      if (objValue != null) TextBox.Text = objValue.ToString();
      else TextBox.Text = null; 
      return IsValid;
    }

    public bool IsValid {
      get {
        foreach (BaseValidator validator in validators) {
          validator.Validate();
          if (!validator.IsValid) return false; 
        }
        return true; 
      }     
    }


    protected void SetLastInvalidValues(int rowNum, string textPrecommit) {
      lastInvalidRowNum = rowNum;
      lastInvalidEditText = textPrecommit;
      // The bounds come from the grid's current cell, not from rowNum, and Edit later reopens the
      // editor at them.
      lastBounds = this.DataGridTableStyle.DataGrid.GetCellBounds(this.DataGridTableStyle.DataGrid.CurrentCell);
      TextBox.Text = textPrecommit;
    }


    protected override void ColumnStartedEditing(Control editingControl) {
      base.ColumnStartedEditing(editingControl);
    }

    protected override void SetColumnValueAtRow(CurrencyManager source, int rowNum, object value) {
      if (lastEditValid) base.SetColumnValueAtRow(source, rowNum, value);
    }

    /// <summary>
    /// Always returns true, so the grid moves on even when the text fails. For example, "abc"
    /// rejected by a validator is kept in lastInvalidEditText and offered again on the next Edit.
    /// If the flag is already false on entry, nothing is validated or written.
    /// </summary>
    protected override bool Commit(CurrencyManager dataSource, int rowNum) {
      if (lastEditValid) {
        string textPrecommit = TextBox.Text; 
        lastEditValid = IsValid; // run validation
        if (!lastEditValid) {
          SetLastInvalidValues(rowNum, textPrecommit);
          lastInvalidErrorMessage = this.ErrorMessage; 
        }
        if (lastEditValid) {
          if (!base.Commit(dataSource, rowNum)) {
            lastEditValid = false;
            SetLastInvalidValues(rowNum, textPrecommit);
            lastInvalidErrorMessage = "Error Committing Data to Data Source."; 
          }
        }
        return true;  
      }
      else return true;
    }

    protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible) {
      if (disabled) return; 
      if (!lastEditValid) {
        lastEditValid = true; 
        base.Edit(source, lastInvalidRowNum, lastBounds, readOnly, lastInvalidEditText, cellIsVisible);
      }
      else base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
    }

    public bool Disabled {
      get { return disabled; }
      set { disabled = value; }
    }

    protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight) {
      if (disabled) backBrush = new SolidBrush(Color.LightGray);
      base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
    }
  }
}
