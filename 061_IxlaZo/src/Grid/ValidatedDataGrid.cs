/*
 * Extends the WinForms DataGrid so that edits are checked as the user moves between cells and
 * rows, and the host can veto row changes and deletes. It also adds Edit/New/Delete context-menu
 * commands, reordering rows by dragging a row header, and one-click toggling of boolean cells.
 * OnCurrentCellChanged and OnValidated feed ValidateData, which checks the cell just left and
 * then, when the row changed, every column of that row before raising RowChanging. Row indices
 * added through the grid's new-row line but not yet accepted are kept in addedRowsToPersist until
 * RowChanging passes, Escape is pressed or the change is cancelled. okToValidate stops the cell
 * moves made during a failed validation from validating again. OnDataSourceChanged hooks
 * ListChanged and resets all of this state for each new source.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using IxlaZo.Exceptions;
using IxlaZo.Common.Collections;

namespace IxlaZo.Grid
{
	/// <summary>
	/// This control is an extension of the System.Windows.Forms.DataGrid class
	/// that adds validated editing, context menu functions, and single-click
	/// boolean cells.
	/// </summary>	
	public class ValidatedDataGrid : DataGrid
	{
		/// <summary>
		/// Cleared while a failed validation moves the current cell back, so the
		/// OnCurrentCellChanged raised by that move skips validation; ValidateData sets it back to
		/// true when it finishes.
		/// </summary>
		private bool okToValidate = true;
        private int newCurrentRow;
		private int newCurrentCol;
		/// <summary>
		/// Row and column of the cell that was current before the latest cell change; validation
		/// runs against this cell because it is the one the user just left. Starts at 0,0 to match
		/// the grid's first cell.
		/// </summary>
		private int oldCurrentRow = 0;
		private int oldCurrentCol = 0;
        protected string validationCaption = "Validation Error";
        protected string confirmDeleteMessage = "Are you sure you want to delete this item?";
        protected string confirmDeleteCaption = "Confirm Delete";
        protected bool promptOnDelete = true;
        protected bool singleClickBooleanColumns = true;
        /// <summary>
        /// Set by ProcessDialogKey for every dialog key, so it is true only right after a Tab;
        /// OnValidated skips its check in that case.
        /// </summary>
        private bool inTabKey = false;
        /// <summary>
        /// Row selected by the last row-header click, or -1 when there is none; the next click in a
        /// cell or header unselects it.
        /// </summary>
        private int oldSelectedRow = -1;

        /// <summary>
        /// Indices of rows added but not yet accepted by RowChanging. RowChanging receives newRow
        /// true for these, DeleteRowItem skips RowDeleting for them, and Escape or a cancelled
        /// RowChanging removes them from the list.
        /// </summary>
        private IntegerCollection addedRowsToPersist = new IntegerCollection();
        /// <summary>
        /// Outcome of the latest row validation, which SaveCurrentRow returns. While it is false, a
        /// row the grid adds on its own is removed as soon as ListChanged reports it.
        /// </summary>
        private bool lastRowValidationPassed = true;

        #region Events
        /// <summary>
        /// Raised after every validated column of a row passes. The handler gets the bound item,
        /// its index, whether the row is still unaccepted, and a CancelEventArgs; setting Cancel
        /// keeps the user on that row.
        /// </summary>
        public event RowChangingEventHandler RowChanging;
        /// <summary>
        /// Raised by DeleteRowItem before removal, but only for rows not in addedRowsToPersist;
        /// newRow is always passed as false.
        /// </summary>
        public event RowDeletingEventHandler RowDeleting;
        public event EditItemEventHandler EditItem;
        /// <summary>
        /// The handler returns the new item, or null to add nothing; a non-null item is appended
        /// through AddRowItem as already persisted.
        /// </summary>
        public event AddItemEventHandler AddItem;
        /// <summary>
        /// Raised after a drag has moved an item within the list, with its old and new indices.
        /// </summary>
        public event RowMovedEventHandler RowMoved;
        #endregion

        #region Constructor

        /// <summary>
        /// The MouseUp subscription drives single-click boolean toggling. The event is raised only
        /// from base.OnMouseUp, which the OnMouseUp override skips at the end of a row drag, so a
        /// drag never toggles a checkbox.
        /// </summary>
        public ValidatedDataGrid() : base()
        {
            BuildContextMenu();
            this.MouseUp +=new MouseEventHandler(ValidatedDataGrid_MouseUp);
        }

        #endregion

        /// <summary>
        /// Resets this control's state to be a blank and refreshed grid control.
        /// Reinitialize's internal memory in this class so that the next time this
        /// grid is built, the boundary conditions are the same as when it was
        /// first built.
        /// </summary>
        protected void Reinitialize()
        {
            // Called from OnDataSourceChanged; the stored row indices refer to the old list, so
            // they are reset to their starting values.
            oldCurrentRow = 0;
            oldCurrentCol = 0;
            okToValidate = true;
            inTabKey = false;
            oldSelectedRow = -1;
            addedRowsToPersist = new IntegerCollection();
            lastRowValidationPassed = true;
            manuallyAdding = false;
        }

        /// <summary>
        /// Only IValidatedList sources are affected; for any other source the call does nothing.
        /// The CurrencyManager refresh makes the grid redraw, including the new-row line.
        /// </summary>
        public void ShowAddRow(bool showAddRow)
        {
            if( this.DataSource is IValidatedList )
            {
                ((IValidatedList)this.DataSource).SetAllowNew(showAddRow);
                ((CurrencyManager)BindingContext[this.DataSource]).Refresh();
            }
        }

        #region ContextMenu

		/// <summary>
		/// Kept as fields so the Show*Menu properties can remove and re-add the same instances, and
		/// the *MenuText properties can rename an item even while it is hidden.
		/// </summary>
		protected MenuItem editMenu;
		protected MenuItem addMenu;
		protected MenuItem deleteMenu;

        /// <summary>
        /// Replaces any existing context menu. Items start in the order Edit, New, Delete; showing
        /// a hidden item again appends it to the end, so that order can change.
        /// </summary>
        protected void BuildContextMenu()
        {
            ContextMenu = new ContextMenu();

			editMenu = new MenuItem("Edit...");
			addMenu = new MenuItem("New...");
			deleteMenu = new MenuItem("Delete");
				
			editMenu.Click += new EventHandler(editMenu_Click);
			addMenu.Click += new EventHandler(addMenu_Click);
			deleteMenu.Click += new EventHandler(deleteMenu_Click);

			this.ContextMenu.MenuItems.Add(editMenu);
			this.ContextMenu.MenuItems.Add(addMenu);
			this.ContextMenu.MenuItems.Add(deleteMenu);
        }

        #endregion  //ContextMenu

        #region Validation

        /// <summary>
        /// Checks only the flag the validated column kept from its latest edit, and only in the
        /// first table style; a grid with no table styles always passes. On failure the message is
        /// shown, okToValidate is cleared before CurrentCell is set so the resulting cell-change
        /// event does not validate again, and the rejected text is reset.
        /// </summary>
        protected bool ValidateCellLastEdit(int rowNum, int colNum)
        {
            if( this.TableStyles.Count == 0 )
                return true;

            DataGridColumnStyle gridColumn = TableStyles[0].GridColumnStyles[colNum];

            if (gridColumn is DataGridValidatedTextBoxColumn)
            {
                DataGridValidatedTextBoxColumn validatedGridColumn =
                    (DataGridValidatedTextBoxColumn)gridColumn;

                if (! validatedGridColumn.LastEditValid)
                {
                    MessageBox.Show(validatedGridColumn.LastInvalidErrorMessage,
                        validationCaption);
                    okToValidate = false;
                    this.CurrentCell = new DataGridCell(rowNum, colNum);
                    this.CurrentRowIndex = rowNum;
                    validatedGridColumn.ResetLastInvalidText();
                    return false;
                }
            }

            return true;
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            base.OnDataSourceChanged (e);

            // Unhooked first: one assignment can raise DataSourceChanged more than once, and the
            // list must hold the handler once.
            if( this.DataSource is IBindingList )
            {
                ((IBindingList)this.DataSource).ListChanged -=
                    new ListChangedEventHandler(ValidatedDataGrid_ListChanged);
                ((IBindingList)this.DataSource).ListChanged +=
                    new ListChangedEventHandler(ValidatedDataGrid_ListChanged);
            }

            // Runs after the handler is hooked, so row indices kept for the previous source never
            // carry over to the new one.
            Reinitialize();
        }

        /// <summary>
        /// Asks the column whether the stored value of the given row is valid, rather than looking
        /// at the last edit. It reads TableStyles[0] without a count check, so it needs at least
        /// one table style.
        /// </summary>
        protected bool ValidateCell(int rowNum, int colNum)
        {
            DataGridColumnStyle gridColumn = TableStyles[0].GridColumnStyles[colNum];

            if (gridColumn is DataGridValidatedTextBoxColumn)
            {
                DataGridValidatedTextBoxColumn validatedGridColumn =
                    (DataGridValidatedTextBoxColumn)gridColumn;

                if (! validatedGridColumn.IsRowValid(rowNum))
                { 
                    MessageBox.Show(validatedGridColumn.ErrorMessage,
                        validationCaption);
                    okToValidate = false;
                    this.CurrentCell = new DataGridCell(rowNum, colNum);
                    this.CurrentRowIndex = rowNum;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stops at the first failing column, so only one message appears. For example, if columns
        /// 1 and 3 both hold bad values, only column 1 is reported and made current.
        /// </summary>
        protected bool ValidateRow(int rowNum)
        {
            int numCols = TableStyles[0].GridColumnStyles.Count;

            for (int x = 0; x < numCols; x++)
            { 
                if (! ValidateCell(rowNum, x))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the full row check and RowChanging for the current row. When there are no table
        /// styles or the list is empty, nothing is validated and the previous result is returned
        /// unchanged. The source must implement IList.
        /// </summary>
        public bool SaveCurrentRow()
        {
            if( TableStyles.Count > 0 && ((IList)DataSource).Count > 0 )
                ValidateData(CurrentCell.RowNumber, CurrentCell.ColumnNumber, true);

            return lastRowValidationPassed;
        }

        /// <summary>
        /// Runs when focus leaves the grid. It checks only the last edit, not the whole row, and is
        /// skipped when the focus change came from Tab.
        /// </summary>
        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated (e);
            if( ! inTabKey )
                ValidateData(CurrentCell.RowNumber, CurrentCell.ColumnNumber, false);
        }

        /// <summary>
        /// Example: a user edits row 2 and then clicks row 5, which calls ValidateData(2, col,
        /// true). The last edit is checked first, then every column of row 2, then RowChanging with
        /// newRow set if row 2 is unaccepted. If RowChanging cancels, an unaccepted row 2 is
        /// removed and the current cell returns to row 2; otherwise row 2 is marked accepted.
        /// </summary>
        protected void ValidateData(int rowNum, int colNum, bool validateRow)
        {
            // A failed last-edit check skips the row check entirely and records the row as failed.
            okToValidate = ValidateCellLastEdit(rowNum, colNum);

            if( ! okToValidate )
                lastRowValidationPassed = false;

            if (okToValidate)
            {
                if (validateRow)
                {
                    lastRowValidationPassed = ValidateRow(rowNum);

                    if( lastRowValidationPassed )
                    {
                        CancelEventArgs cancelArgs = new CancelEventArgs();
                        // RowChanging is raised only after every validated column has passed.
                        OnRowChanging( rowNum, addedRowsToPersist.Contains(rowNum), cancelArgs );
                        if( cancelArgs.Cancel )
                        {
                            // A cancelled new row is dropped from the list; a cancelled existing
                            // row stays and keeps the current cell.
                            RemoveAddRow(rowNum);
                            CurrentCell = new DataGridCell(rowNum, colNum);
                            CurrentRowIndex = rowNum;
                            lastRowValidationPassed = false;
                        }
                        else if( addedRowsToPersist.Contains(rowNum) )
                        {
                            // The row is no longer treated as new, so a later RowChanging for it
                            // passes newRow false and DeleteRowItem will raise RowDeleting for it.
                            addedRowsToPersist.Remove(rowNum);
                            ((CurrencyManager)BindingContext[this.DataSource]).Refresh();
                        }
                    }
                }
            }

            // Restored whatever the outcome, so the next ordinary cell move is validated again.
            okToValidate = true;
        }

        /// <summary>
        /// Validation runs against the cell being left. Moving from (3,1) to (3,2) calls
        /// ValidateData(3,1,false), which checks only the last edit; moving from (3,2) to (4,0)
        /// calls ValidateData(3,2,true), which checks the whole of row 3.
        /// </summary>
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged (e);

            // The destination is read before validation, because a failed validation changes
            // CurrentCell.
            newCurrentRow = this.CurrentCell.RowNumber;
            newCurrentCol = this.CurrentCell.ColumnNumber;

            if (okToValidate)
                ValidateData(oldCurrentRow, oldCurrentCol, (oldCurrentRow != newCurrentRow));

            oldCurrentRow = newCurrentRow;
            oldCurrentCol = newCurrentCol;
        }

        public string ValidationCaption
        {
            get { return validationCaption; }
            set { validationCaption = value; }
        }

        protected virtual void OnRowChanging( int rowNum, bool newRow, CancelEventArgs e )
        {
            if( RowChanging != null )
            {
                // The item comes from the CurrencyManager's list at the validated row index, not
                // from the current position.
                object rowItem = ((CurrencyManager)BindingContext[this.DataSource]).List[rowNum];
                RowChanging( rowItem, rowNum, newRow, e );
            }
        }

        protected virtual void OnRowDeleting( CancelEventArgs e )
        {
            if( RowDeleting != null )
            {
                // The current cell's row decides which item is reported.
                object rowItem = ((CurrencyManager)BindingContext[this.DataSource]).List[CurrentCell.RowNumber];
                RowDeleting( rowItem, CurrentCell.RowNumber, false, e );
            }
        }

        protected virtual void OnRowMoved( object rowItem, int oldRowNum, int newRowNum )
        {
            if( RowMoved != null )
                RowMoved( rowItem, oldRowNum, newRowNum );
        }
        
        //this method will assume the row is already persisted
        public void AddRowItem( object item )
        {
            AddRowItem(item, true);
        }

        /// <summary>
        /// manuallyAdding tells ListChanged to ignore the ItemAdded this call causes. A binding
        /// list gets the item directly. A resizable IList gets it and is then rebound as an
        /// ArrayList copy. An array is rebuilt one element longer with the same element type. A
        /// fixed-size list that is not an array is left unchanged. Rebinding raises
        /// OnDataSourceChanged, which runs Reinitialize and clears every earlier unaccepted index.
        /// </summary>
        public void AddRowItem( object item, bool isAlreadyPersisted )
        {
            manuallyAdding = true;
            if( this.DataSource is IBindingList )
                ((IBindingList)this.DataSource).Add( item );
            else if( this.DataSource is IList )
            {
                if( ((IList)this.DataSource).IsFixedSize ) //This list won't allow merely adding to it...
                {   //...so we recreate it, adding the additional element each time, and reset it.
                    if( this.DataSource is Array )
                    {
                        Type arrayType = this.DataSource.GetType().GetElementType();
                        ArrayList newList = new ArrayList((Array)this.DataSource);
                        newList.Add( item );
                        this.DataSource = newList.ToArray(arrayType);
                    }
                }
                else
                {
                    ((IList)this.DataSource).Add( item );
                    this.DataSource = new ArrayList((IList)this.DataSource);
                }
            }

            // The grid's current row index is the one recorded as unaccepted.
            if( ! isAlreadyPersisted )
                addedRowsToPersist.Add(this.CurrentRowIndex);
            manuallyAdding = false;
        }

        /// <summary>
        /// Returns false only when the user answers No to the prompt. It returns true when the row
        /// is removed, when a binding list does not allow removal, and when a RowDeleting handler
        /// cancels. The item removed is the binding context's Current item, so the current row
        /// decides which item goes.
        /// </summary>
        public bool DeleteRowItem()
        {
            if( this.DataSource is IBindingList
                && ! ((IBindingList)this.DataSource).AllowRemove )
                return true; 

            if (!promptOnDelete ||
                MessageBox.Show(confirmDeleteMessage, confirmDeleteCaption, 
                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                CancelEventArgs e = new CancelEventArgs();
                // An unaccepted row was never persisted, so no RowDeleting is raised for it.
                if( ! addedRowsToPersist.Contains(this.CurrentRowIndex) )
                    OnRowDeleting( e );
                if( e.Cancel )
                    return true;

                // This is a kluge to clear any error condition before deleting the row.
                // Otherwise, you get that annoying error icon in the row header.
                MakeAllColumnsValid();

                // Array and resizable IList sources are rebound after removal, in the same way as
                // in AddRowItem.
                if( this.DataSource is IBindingList )
                    ((IBindingList)this.DataSource).Remove( this.BindingContext[this.DataSource].Current );
                else if( this.DataSource is IList )
                {
                    if( ((IList)this.DataSource).IsFixedSize ) //This list won't allow merely deleting from it...
                    {   //...so we recreate it, removing the element each time, and reset it.
                        if( this.DataSource is Array )
                        {
                            Type arrayType = this.DataSource.GetType().GetElementType();
                            ArrayList newList = new ArrayList((Array)this.DataSource);
                            newList.Remove( this.BindingContext[this.DataSource].Current );
                            this.DataSource = newList.ToArray(arrayType);
                        }
                    }
                    else
                    {
                        ((IList)this.DataSource).Remove(this.BindingContext[this.DataSource].Current);
                        this.DataSource = new ArrayList((IList)this.DataSource);
                    }
                }

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns true when no EditItem handler is attached or the handler does not cancel; either
        /// way the list view is refreshed.
        /// </summary>
        public bool EditRowItem()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnEditItem( e );
            if( ! e.Cancel )
            {
                ((CurrencyManager)BindingContext[this.DataSource]).Refresh();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The item is appended inside OnAddItem; this overload only reports whether the handler
        /// cancelled.
        /// </summary>
        public bool AddRowItem()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnAddItem( e );

            return ! e.Cancel;
        }

        /// <summary>
        /// Delete is swallowed when the delete key is disabled. When the current row is selected,
        /// Delete goes through DeleteRowItem, with its prompt and RowDeleting, instead of the base
        /// grid. Escape on an unaccepted row removes that row before the base grid handles Escape.
        /// An exception is shown in a dialog and the key is reported as not handled.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            try
            {
                inTabKey = keyData == Keys.Tab;

                if( keyData == Keys.Delete && ! allowDeleteKey )
                	return true;
                else if( keyData == Keys.Delete && this.IsSelected(this.CurrentRowIndex) )
                {
                    DeleteRowItem();
                    return true;
                }
                else if( keyData == Keys.Escape
                    && addedRowsToPersist.Contains(this.CurrentRowIndex) )
                    RemoveAddRow( this.CurrentRowIndex );

                return base.ProcessDialogKey (keyData);
            }
            catch(Exception ex)
            {
                ExceptionDialogBox.ShowExceptionDialog(ex, null);
                return false;
            }
        }

        #endregion

        #region Properties

        public string ConfirmDeleteMessage
        {
            get { return confirmDeleteMessage; }
            set { confirmDeleteMessage = value; }
        }

        public string ConfirmDeleteCaption
        {
            get { return confirmDeleteCaption; }
            set { confirmDeleteCaption = value; }
        }

        public bool PromptOnDelete
        {
            get { return promptOnDelete; }
            set { promptOnDelete = value; }
        }

        #endregion

        /// <summary>
        /// Clears each validated column's failure flag and hides its edit textbox, and records the
        /// row as passed, so a row the grid adds afterward is not removed by ListChanged.
        /// </summary>
        private void MakeAllColumnsValid()
        {
            lastRowValidationPassed = true;

            int numCols = TableStyles[0].GridColumnStyles.Count;
            for (int x = 0; x < numCols; x++)
            {
                DataGridColumnStyle gridColumn = TableStyles[0].GridColumnStyles[x];
                if (gridColumn is DataGridValidatedTextBoxColumn)
                {
                    DataGridValidatedTextBoxColumn validatedGridColumn =
                        (DataGridValidatedTextBoxColumn)gridColumn;
                    validatedGridColumn.LastEditValid = true;
                    validatedGridColumn.TextBox.Visible = false;
                }
            }
        }
        
        /// <summary>
        /// Only rows still in addedRowsToPersist are removed, so accepted rows can never be deleted
        /// this way. For a binding list the RemoveAt raises ItemDeleted back into
        /// ValidatedDataGrid_ListChanged.
        /// </summary>
        protected void RemoveAddRow( int rowNum )
        {
            if( addedRowsToPersist.Contains(rowNum) )
            {
                addedRowsToPersist.Remove(rowNum);
                ((IList)this.DataSource).RemoveAt(rowNum);
            }
        }

        /// <summary>
        /// On ItemDeleted, oldCurrentRow moves up one row but never below 0; for example, 4 becomes
        /// 3. A grid-created ItemAdded is recorded as unaccepted, and is removed at once if the
        /// last row validation failed. Items added through AddRowItem are ignored here.
        /// </summary>
        private void ValidatedDataGrid_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                if (oldCurrentRow != 0)
                    oldCurrentRow--;

                MakeAllColumnsValid();
            }
            else if (e.ListChangedType == ListChangedType.ItemAdded &&
                !manuallyAdding)
            {
                this.DisableColumnValidation();
                addedRowsToPersist.Add( e.NewIndex );
                if( ! lastRowValidationPassed )
                    RemoveAddRow( e.NewIndex );
            }
        }

        /// <summary>
        /// Turns off CausesValidation on every validated column's edit textbox, so focus leaving
        /// those textboxes raises no Validating or Validated events.
        /// </summary>
        private void DisableColumnValidation()
        {
            foreach (DataGridColumnStyle gridColumn in TableStyles[0].GridColumnStyles)
            {
                if (gridColumn is DataGridValidatedTextBoxColumn)
                {
                    DataGridValidatedTextBoxColumn validatedGridColumn =
                        (DataGridValidatedTextBoxColumn)gridColumn;

                    validatedGridColumn.TextBox.CausesValidation = false;
                }
            }
        }

        #region Custom Column Context Menu

        protected bool IsContextMenuItemShown( MenuItem menuItem  )
        {
            return this.ContextMenu.MenuItems.Contains( menuItem );
        }

        /// <summary>
        /// The contains check keeps an item from being added twice.
        /// </summary>
        protected void SetContextMenuItem( MenuItem menuItem, bool show )
        {
            if( show )
            {
                if( ! IsContextMenuItemShown( menuItem ) )
                    this.ContextMenu.MenuItems.Add( menuItem );
            }
            else
                this.ContextMenu.MenuItems.Remove( menuItem );
        }

        public string AddMenuText
        {
            get { return addMenu.Text; }
            set { addMenu.Text = value; }
        }

        public string EditMenuText
        {
            get { return editMenu.Text; }
            set { editMenu.Text = value; }
        }

        public string DeleteMenuText
        {
            get { return deleteMenu.Text; }
            set { deleteMenu.Text = value; }
        }

        public bool ShowAddMenu
        {
            get { return IsContextMenuItemShown(addMenu); }
            set { SetContextMenuItem( addMenu, value ); }
        }

        public bool ShowEditMenu
        {
            get { return IsContextMenuItemShown(editMenu); }
            set { SetContextMenuItem( editMenu, value ); }
        }

        public bool ShowDeleteMenu
        {
            get { return IsContextMenuItemShown(deleteMenu); }
            set { SetContextMenuItem( deleteMenu, value ); }
        }

        /// <summary>
        /// When false, ProcessDialogKey consumes Delete before the base grid sees it.
        /// </summary>
        protected bool allowDeleteKey = true;

        public bool AllowDeleteKey
        {
            get { return allowDeleteKey; }
            set { allowDeleteKey = value; }
        }

        #endregion

        #region Drag-rows

        /// <summary>
        /// True only while AddRowItem is adding, so ListChanged can tell programmatic adds from
        /// grid ones.
        /// </summary>
        private bool manuallyAdding = false;
        /// <summary>
        /// Set only by a left-button press on a row header while row dragging is on; cleared on
        /// every mouse up.
        /// </summary>
        private bool okToDrag = false;
        private bool enableRowDrag = false;

        public bool EnableRowDrag
        {
            get { return enableRowDrag; }
            set { enableRowDrag = value; }
        }

        /// <summary>
        /// Clears the drop marker by repainting the whole control, which removes anything DrawLine
        /// drew outside of painting.
        /// </summary>
        private void EraseLine(int row)
        {
            Refresh();
        }

        /// <summary>
        /// Draws straight onto the window with its own Graphics, outside OnPaint, so the next
        /// repaint removes it; EraseLine depends on this. Pen and Graphics are disposed here.
        /// </summary>
        private void DrawLine(int rowCoordinate)
        {
            Graphics g = Graphics.FromHwnd(this.Handle);

            Pen p = new Pen(Color.Black, 2.0f);

            g.DrawLine(p, 0, rowCoordinate, Size.Width, rowCoordinate);

            p.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// A negative target, as HitTest reports when the pointer is over no row, does nothing.
        /// Example: for [A,B,C,D,E,F], moving from 1 to 4 removes B and inserts it at 4, giving
        /// [A,C,D,E,B,F], which matches the marker drawn below E.
        /// </summary>
        private void MoveRowFromTo(int fromRow, int toRow)
        {
            if (toRow < 0)
                return;

            if (this.DataSource is IList)
            {
                IList source = (IList)DataSource;

                object rowItem = source[fromRow];

                source.RemoveAt(fromRow);
                source.Insert(toRow, rowItem);

                ((CurrencyManager)BindingContext[this.DataSource]).Refresh();

                OnRowMoved( rowItem, fromRow, toRow );
            }
        }

        /// <summary>
        /// Row under the pointer when the drag started; the marker goes below the target row when
        /// dragging down and above it when dragging up.
        /// </summary>
        private int mouseDownRow;
        /// <summary>
        /// Row the marker points at; OnMouseUp moves the dragged item to this index.
        /// </summary>
        private int currentMouseRow;
        /// <summary>
        /// True once a marker has been drawn, so the first move has nothing to erase.
        /// </summary>
        private bool movingMouseDown;
        private int oldY;

        /// <summary>
        /// While dragging, the marker is redrawn only when the hovered row changes, and the method
        /// returns without calling base, so the base grid does not extend a selection. Exceptions
        /// from hit testing or cell bounds are swallowed, and control falls through to the normal
        /// path. Outside a drag, base handling runs only when the left button is not held.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (enableRowDrag && okToDrag)
            {
                try
                {
                    HitTestInfo htInfo = base.HitTest(e.X, e.Y);

                    if (htInfo.Row != currentMouseRow)
                    {
                        // Erase the previous line that was drawn
                        if (movingMouseDown)
                            EraseLine(oldY);

                        currentMouseRow = htInfo.Row;
                        oldY = e.Y;
                        movingMouseDown = true;

                        if (mouseDownRow < htInfo.Row)
                            DrawLine(GetCellBounds(htInfo.Row, 0).Bottom);
                        else
                            DrawLine(GetCellBounds(htInfo.Row, 0).Top);
                    }

                    return;
                }
                catch { }
            }

            if (e.Button != MouseButtons.Left)
                base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            HitTestInfo htInfo = base.HitTest(new Point(e.X, e.Y));

            if (enableRowDrag)
            {
                // A press on a row border starts no drag, so the base grid can resize the row.
                if (htInfo.Type == HitTestType.RowResize)
                    okToDrag = false;
                else
                {
                    okToDrag = (htInfo.Type == HitTestType.RowHeader) &&
                        (e.Button == MouseButtons.Left);

                    mouseDownRow = htInfo.Row;
                    currentMouseRow = htInfo.Row;
                    movingMouseDown = false;
                }
            }

            if (htInfo.Type == HitTestType.Cell)
            {
                // The range check guards against a remembered row that no longer exists after
                // deletions.
                if( oldSelectedRow > -1 && oldSelectedRow < ((IList)this.DataSource).Count )
                    this.UnSelect(oldSelectedRow);
                oldSelectedRow = -1;

                base.OnMouseDown(e);
            }
            else if (htInfo.Type == HitTestType.RowHeader)
            {
                if( oldSelectedRow > -1 && oldSelectedRow < ((IList)this.DataSource).Count )
                    this.UnSelect(oldSelectedRow);

                // With Ctrl held, base handling is skipped and only the current cell is set. In
                // both cases the clicked row is then selected and remembered.
                if ((ModifierKeys & Keys.Control) == 0)
                    base.OnMouseDown(e);
                else
                    this.CurrentCell = new DataGridCell(htInfo.Row, htInfo.Column);

                this.Select(htInfo.Row);
                oldSelectedRow = htInfo.Row;
            }
            else
                base.OnMouseDown(e);
        }

        /// <summary>
        /// A completed drag moves the item and skips base.OnMouseUp. Hit info is recorded for every
        /// button, not only the right one, so the context menu acts on where the last mouse-up
        /// happened.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (enableRowDrag && okToDrag)
            {
                EraseLine(oldY);
                MoveRowFromTo(mouseDownRow, currentMouseRow);
            }
            else
                base.OnMouseUp(e);

            okToDrag = false;

            lastRightMouseUpHTI = HitTest(new Point(e.X, e.Y));	
        }

        #endregion

        #region Context Menu Handlers
        /// <summary>
        /// Null until the first mouse up. If a menu command reads it while null, the exception goes
        /// to that command's error dialog.
        /// </summary>
        private HitTestInfo lastRightMouseUpHTI;

        private void SetCurrentCellAtMouseLocation()
        {
            CurrentCell = new DataGridCell(lastRightMouseUpHTI.Row, lastRightMouseUpHTI.Column);
        }

        protected void OnEditItem(CancelEventArgs cancelEventArgs)
        {
            if (EditItem != null)
            {
                // Passes the CurrencyManager's current item and the grid's current row index; the
                // list view is refreshed unless the handler cancels.
                EditItem(((CurrencyManager)BindingContext[this.DataSource]).Current, CurrentRowIndex,
                    cancelEventArgs);

                if (!cancelEventArgs.Cancel)
                    ((CurrencyManager)BindingContext[this.DataSource]).Refresh();
            }
        }

        protected void OnAddItem(CancelEventArgs cancelEventArgs)
        {
            if (AddItem != null)
            {
                // The cancel flag is not checked here; any non-null item is appended as already
                // persisted, so it never enters addedRowsToPersist.
                object rowItem = AddItem(cancelEventArgs);
                if (rowItem != null)
                    this.AddRowItem( rowItem );
            }
        }

        private void editMenu_Click(object sender, EventArgs e)
        {
            try
            {
                // Makes the clicked cell current first, so Current and CurrentRowIndex refer to
                // the row under the pointer and not the previous row.
                SetCurrentCellAtMouseLocation();

                Focus();

                EditRowItem();
            }
            catch(Exception ex)
            {
                IxlaZo.Exceptions.ExceptionDialogBox.ShowExceptionDialog(ex,
                    "Error Editing Item");
            }
        }

        private void addMenu_Click(object sender, EventArgs e)
        {
            try
            {
                // New does not move the current cell, since the item is appended rather than tied
                // to a row.
                CancelEventArgs cancelEventArgs = new CancelEventArgs();

                Focus();

                OnAddItem( cancelEventArgs );
            }
            catch(Exception ex)
            {
                ExceptionDialogBox.ShowExceptionDialog(ex,
                    "Error Adding Item");
            }
        }

        private void deleteMenu_Click(object sender, EventArgs e)
        {
            try
            {
                // As with Edit, the row under the pointer becomes current, so DeleteRowItem
                // removes that row.
                SetCurrentCellAtMouseLocation();

                Focus();

                DeleteRowItem();
            }
            catch(Exception ex)
            {
                IxlaZo.Exceptions.ExceptionDialogBox.ShowExceptionDialog(ex,
                    "Error Deleting Item");
            }
        }
        #endregion

        #region Single-click boolean columns

        public bool SingleClickBooleanColumns
        {
            get { return singleClickBooleanColumns; }
            set { singleClickBooleanColumns = value; }
        }

        /// <summary>
        /// Flips the bound bool value on a single click in a boolean cell. Columns of the two types
        /// with a Disabled flag are left alone while disabled, and because the tests form an
        /// else-if chain, such a column never reaches the plain DataGridBoolColumn branch. A value
        /// that is not a bool makes the cast throw, which is reported through the exception dialog.
        /// </summary>
        private void ValidatedDataGrid_MouseUp(object sender, MouseEventArgs e)
        {
            if (singleClickBooleanColumns)
            {
                HitTestInfo htInfo = base.HitTest(e.X, e.Y);

                try
                {
                    if (htInfo.Type == HitTestType.Cell)
                    {
                        DataGridColumnStyle col = TableStyles[0].GridColumnStyles[htInfo.Column];

                        if (col is DisabledDataGridBoolColumn)
                        {
                            if (!((DisabledDataGridBoolColumn)col).Disabled)
                                this[htInfo.Row, htInfo.Column] =
                                    !((bool)this[htInfo.Row, htInfo.Column]);
                        }
                        else if (col is DataGridNullableBooleanColumn)
                        {
                            if (!((DataGridNullableBooleanColumn)col).Disabled)
                                this[htInfo.Row, htInfo.Column] =
                                    !((bool)this[htInfo.Row, htInfo.Column]);
                        }
                        else if (col is DataGridBoolColumn)
                            this[htInfo.Row, htInfo.Column] =
                                !((bool)this[htInfo.Row, htInfo.Column]);
                    }
                }
                catch(Exception ex)
                {
                    ExceptionDialogBox.ShowExceptionDialog(ex,
                        "Error Clicking ValidatedDataGrid Checkbox");
                }
            }
        }

        #endregion
    }
}
