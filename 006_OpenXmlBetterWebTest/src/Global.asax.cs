using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Db4objects.Db4o;
using Db4objects.Db4o.CS;


namespace OpenXmlBetterWebTest
{
	/// <summary>
	/// Description résumée de Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
			System.Console.WriteLine("Démarrage");
			// the name of the db4o database file (Db4o is an embedded database and data are saved as simple file)
			// un seul server pour toutes les requêtes : le fichier ne s'ouvre qu'une fois
			Application["dbserver"] = Db4oClientServer.OpenServer(System.Configuration.ConfigurationManager.AppSettings["DatabaseFileName"], 0);
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{
			((IObjectServer)Application["dbserver"]).Close();
		}
			
		private void InitializeComponent()
		{	
		}
	}
}
