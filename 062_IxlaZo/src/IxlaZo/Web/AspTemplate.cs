using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Security.Authentication;

namespace IxlaZo.Web
{
	/// <summary>
	/// This page is used as the base template for all pages on a given application.  The base template
	/// is responsible for rendering the custom user controls.  By default the base template includes
	/// a precontent user control, postcontent user control.  
	/// 
	/// Look in the project web config AppSettings for customizations of the pre, post template. 
	/// 
	///       &lt;!-- Template settings for precontent and postcontent user controls --&gt;
	///		  &lt;add key="precontentTemplate" value="templates/AspTemplatePreContent.ascx" /&gt; 
	///		  &lt;add key="postcontentTemplate" value="templates/AspTemplatePostContent.ascx" /&gt;
	/// 
	/// </summary>
	public class AspTemplate : System.Web.UI.Page
	{
		/// <summary>
		/// Hold the AppSettings paths; they stay null when IncludePreAndPostContent() returns
		/// false, so the fallback markup logic treats that as "no control configured".
		/// </summary>
		private string webConfigPrecontentControl = null;
		private string webConfigPostcontentControl = null;
		/// <summary>
		/// Only set inside RazorInit when pre/post content is included; OnPreRender reads it under
		/// the same condition.
		/// </summary>
		protected string virtualServerName;

		private void RazorInit()
		{
			// Derived pages can return false to skip both config lookups and header output.
			if( IncludePreAndPostContent() )
			{
				webConfigPrecontentControl = ConfigurationSettings.AppSettings["precontentTemplate"];
				webConfigPostcontentControl = ConfigurationSettings.AppSettings["postcontentTemplate"];
				virtualServerName = Request.ApplicationPath;

				// A derived override can return its own path here; null selects the raw default
				// markup instead.
				if( PrecontentControl() != null )
					Controls.AddAt( 0, LoadControl(JoinVirtualPath(virtualServerName, PrecontentControl())) );
				else
				{
					HtmlTextWriter writer = null;
					try
					{
						// This markup goes straight to the response stream during init, so it
						// precedes everything the page renders later.
						writer = new HtmlTextWriter( new StreamWriter(Response.OutputStream) );
						writer.WriteLine("<HTML>");
						writer.WriteLine("<HEAD>");
						writer.Write("   <link href=\"");
						writer.Write(virtualServerName.TrimEnd('/'));
						writer.WriteLine("/styles.css\" rel=\"stylesheet\" type=\"text/css\">");
						writer.WriteLine("</HEAD>");
						writer.WriteLine("<BODY>");
						writer.Flush();
					}
					finally
					{
						if( writer != null )
							writer.Close();
					}
				}
			}

			// secured access ... 
			if( !IsUserAuthorized() )
			{
				throw new UnauthorizedAccessException("You are not allowed to access the requested page.");
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The OnInit method has been added for post creation initialization.  This is the
		/// simplest form of extensibility for this base ASP template.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);

			// Called after base.OnInit so the page's own controls exist before AddAt(0) inserts
			// the header in front of them.
			RazorInit();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		/// <summary>
		/// Checked after the precontent has been added.  Returning false
		/// denies access to the page with an UnauthorizedAccessException.
		/// </summary>
		protected virtual bool IsUserAuthorized()
		{
			return true;
		}

		/// <summary>
		/// Governs both header and footer; override to return false for pages that emit their own
		/// full markup.
		/// </summary>
		protected virtual bool IncludePreAndPostContent()
		{
			return true;
		}

		protected virtual string PrecontentControl()
		{
			if( webConfigPrecontentControl != null )
				return webConfigPrecontentControl;
			else
				return null;
		}

		protected virtual string PostcontentControl()
		{
			if( webConfigPostcontentControl != null )
				return webConfigPostcontentControl;
			else
				return null;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render (writer);
		
			// Closes the BODY and HTML tags opened by the default header when no footer control
			// supplies them.
			if( PostcontentControl() == null )
			{
				writer.WriteLine("</BODY>");
				writer.WriteLine("</HTML>");
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);

			//post content ... derived classes may write user controls inside the OnInit method.
			if( IncludePreAndPostContent() && PostcontentControl() != null )
				Controls.Add( LoadControl(JoinVirtualPath(virtualServerName, PostcontentControl())) );
		}

		private static string JoinVirtualPath(string basePath, string relativePath)
		{
			return basePath.TrimEnd('/') + "/" + relativePath.TrimStart('/');
		}
	}
}
