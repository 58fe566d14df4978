using System;
using System.Windows.Forms;

namespace IxlaZo.Exceptions {
  /// <summary>
  /// Implements a class to handle Global Exceptions
  /// </summary>
  public class GlobalExceptionHandler {
    // *********************************
    // ********** FIELDS ***************
    // *********************************

    // Exception Dialog Titles
    const string GLOBAL_EXCEPTION_TITLE = "Global Exception";
    const string GLOBAL_THREAD_EXCEPTION_TITLE = "Global Thread Exception";
    const string VALIDATION_EXCEPTION_TITLE = "Failed Validation";

    // Establish this as Singleton
    private static GlobalExceptionHandler instance;

    // *********************************
    // ******* CONSTRUCTORS ************
    // *********************************

    /// <summary>
    /// Constructor instantiates the global exception handler
    /// to look for both thread and application exceptions
    /// </summary>
    public GlobalExceptionHandler()
    {
      // The Current Domain's UnhandledException will catch all fatal exceptions
      AppDomain currentDomain = AppDomain.CurrentDomain;
      // Covers exceptions that reach the top of any thread in the domain.
      currentDomain.UnhandledException += new UnhandledExceptionEventHandler(ExceptionHandler);

      // The Thread Exception event will catch all non-windows recoverable exceptions
      Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ThreadExceptionHandler);
    }

    // *********************************
    // ********** METHODS **************
    // *********************************

    /// <summary>
    /// Singleton Pattern
    /// </summary>
    /// <returns></returns>
    public static GlobalExceptionHandler getInstance()
    {
      // Later calls return the first instance. Every constructed instance adds its own pair of
      // handlers, so each one would show its own dialog.
      if(instance == null)
        instance = new GlobalExceptionHandler();
      return instance;
    }

    /// <summary>
    /// Returns a display string, with exception and stack trace formatted in a
    /// readable message
    /// </summary>
    /// <param name='ex'></param>
    /// <returns></returns>
    private string getExceptionMessageToDisplay(Exception ex) { 
      return ex.Message + " " + ex.StackTrace;
    }

    /// <summary>
    /// Handles the unhandled exception passed by the OSI and displays the exception message.
    /// </summary>
    /// <param name='sender'> the object that sends the event (ignored) </param>
    /// <param name='args'> unhandled exception arguments that contain exception details.</param>     
    private void ExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
      // The exception object is passed on as an Exception. A null ends in the "unknown Exception"
      // box.
      this.displayExceptionBox((Exception) args.ExceptionObject);
    } 

    /// <summary>
    /// Displays a message box containing the details of the exception passed to it.
    /// If no exception is passed to it, a default dialog is displayed indicating an unknown exception occurred.
    /// Note: This method is not specific to the section.  It is a generalizable utility method.
    /// </summary>
    /// <param name='e'> Exception containing details about the exception.</param>     
    private void displayExceptionBox(Exception e)
    {
      // If the dialog itself throws, a plain MessageBox reports that error, so the failure does
      // not escape the global handler.
      try 
      {
        if(e != null) 
          ExceptionDialogBox.ShowExceptionDialog(e, GLOBAL_EXCEPTION_TITLE);
        else
          MessageBox.Show("An unknown Exception occurred.", GLOBAL_EXCEPTION_TITLE, MessageBoxButtons.OK);
      } 
      catch (Exception ex) 
      {
        MessageBox.Show("Error in GloabalException Handler: " + ex.Message, GLOBAL_EXCEPTION_TITLE, MessageBoxButtons.OK);
      }
    }

    /// <summary>
    /// Handles the thread exception and displays the exception message.
    /// </summary>
    /// <param name='sender'> the object that sends the event (ignored) </param>
    /// <param name='args'> Thread Exception arguments that contain exception details. (assumed not to be null)</param>     
    private void ThreadExceptionHandler(object sender, System.Threading.ThreadExceptionEventArgs args)
    {
      this.displayExceptionBox(args.Exception);
    }
  }
}
