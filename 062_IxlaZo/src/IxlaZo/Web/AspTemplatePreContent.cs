using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace IxlaZo.Web
{
	/// <summary>
	///		Summary description for AspTemplatePreContent.
	/// </summary>
	public class AspTemplatePreContent : System.Web.UI.UserControl
	{
		protected string virtualServerName;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Set on Load so the control's markup can prefix links with the application root when
			// it renders.
			virtualServerName = Request.ApplicationPath;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so the Load handler is wired before initialization
			// completes.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
