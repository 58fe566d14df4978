using System;
using System.Windows.Forms;

namespace IxlaZo.Exceptions;

partial class ExceptionDialogBox
{
    internal TextBox tbExceptionMessage;
    internal TextBox tbExceptionDetails;
    internal Button btnOk;
    internal Button btnShowDetails;
    private System.ComponentModel.Container components = null;

    private ExceptionDialogBox(Exception e, string title)
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();
        init(e, title);
    }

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

    private void InitializeComponent()
    {
        System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExceptionDialogBox));
        tbExceptionMessage = new TextBox();
        tbExceptionDetails = new TextBox();
        btnOk = new Button();
        btnShowDetails = new Button();
        SuspendLayout();
        //
        // tbExceptionMessage
        //
        tbExceptionMessage.Location = new System.Drawing.Point(8, 8);
        tbExceptionMessage.Multiline = true;
        tbExceptionMessage.Name = "tbExceptionMessage";
        tbExceptionMessage.ReadOnly = true;
        tbExceptionMessage.ScrollBars = ScrollBars.Vertical;
        tbExceptionMessage.Size = new System.Drawing.Size(568, 120);
        tbExceptionMessage.TabIndex = 8;
        tbExceptionMessage.Text = "Exception Message";
        tbExceptionMessage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        //
        // tbExceptionDetails
        //
        tbExceptionDetails.Location = new System.Drawing.Point(8, 168);
        tbExceptionDetails.Multiline = true;
        tbExceptionDetails.Name = "tbExceptionDetails";
        tbExceptionDetails.ReadOnly = true;
        tbExceptionDetails.ScrollBars = ScrollBars.Vertical;
        tbExceptionDetails.Size = new System.Drawing.Size(568, 152);
        tbExceptionDetails.TabIndex = 6;
        tbExceptionDetails.Text = "";
        //
        // btnOk
        //
        btnOk.Location = new System.Drawing.Point(496, 136);
        btnOk.Name = "btnOk";
        btnOk.TabIndex = 7;
        btnOk.Text = "OK";
        btnOk.Click += new System.EventHandler(btnOk_Click);
        //
        // btnShowDetails
        //
        btnShowDetails.Location = new System.Drawing.Point(8, 136);
        btnShowDetails.Name = "btnShowDetails";
        btnShowDetails.Size = new System.Drawing.Size(96, 23);
        btnShowDetails.TabIndex = 5;
        btnShowDetails.Text = SHOW_DETAILS_CAPTION;
        btnShowDetails.Click += new System.EventHandler(btnShowDetails_Click);
        //
        // ExceptionDialogBox
        //
        AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        ClientSize = new System.Drawing.Size(584, 334);
        Controls.Add(tbExceptionMessage);
        Controls.Add(tbExceptionDetails);
        Controls.Add(btnOk);
        Controls.Add(btnShowDetails);
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        Name = "ExceptionDialogBox";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Exception";
        ResumeLayout(false);
    }

    void init(Exception e, string title)
    {
        string prettyStack = string.Empty;
        tbExceptionMessage.Text = e.Message;

        if (e.InnerException != null)
        {
            prettyStack = "Inner Exception: " + e.InnerException.Message + "\r\n";
        }
        prettyStack += e.StackTrace;

        tbExceptionDetails.Text = prettyStack;
        this.Text = title;
        this.Height = NO_DETAILS_HEIGHT;
        btnShowDetails.Text = SHOW_DETAILS_CAPTION;
        showDetails = false;
    }

    private void btnShowDetails_Click(object sender, System.EventArgs e)
    {
        if (showDetails == true)
        {
            this.Height = NO_DETAILS_HEIGHT;
            btnShowDetails.Text = SHOW_DETAILS_CAPTION;
            showDetails = false;
        }
        else
        {
            this.Height = DETAILS_HEIGHT;
            btnShowDetails.Text = HIDE_DETAILS_CAPTION;
            showDetails = true;
        }
    }
    private void btnOk_Click(object sender, System.EventArgs e)
    {
        this.Close();
    }
}
