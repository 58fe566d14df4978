/*
 * Shows an exception in a modal dialog whose details button switches the form between a short
 * height and a taller one showing the inner exception message and stack trace.
 */
using System;
using System.Windows.Forms;

namespace IxlaZo.Exceptions;

public partial class ExceptionDialogBox : Form
{
    private const int NO_DETAILS_HEIGHT = 200;
    private const int DETAILS_HEIGHT = 360;
    private const string HIDE_DETAILS_CAPTION = "<< Hide Details";
    private const string SHOW_DETAILS_CAPTION = "Show Details >>";

    /// <summary>
    /// Static, so all dialogs share it; init sets it to false on every construction, so each dialog
    /// opens collapsed.
    /// </summary>
    private static bool showDetails = false;

    #region Methods

    public static void ShowExceptionDialog(Exception e, string title)
    {
        ExceptionDialogBox exceptionDialogBox = new ExceptionDialogBox(e, title);
        exceptionDialogBox.ShowDialog();
    } 

    #endregion
}
