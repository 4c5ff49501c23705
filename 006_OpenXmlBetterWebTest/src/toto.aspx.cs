using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using openxml.butter.controller;
using System.Collections.Generic;
using openxml.butter.definition;


namespace OpenXmlBetterWebTest
{
	/// <summary>
	/// Description résumée de toto.
	/// </summary>
	public class toto : PageWithData
	{
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// Placer ici le code utilisateur pour initialiser la page
			try 
			{
				System.Console.WriteLine("avant data");
				List<DataTemplate> lst = DataFactory.Instance.get<DataTemplate>(_db);
				System.Console.WriteLine ("après data, avant parcours");
				foreach (DataTemplate item in lst)
				{
					Response.Write("item : " + Server.HtmlEncode(item.Description) + "<br/>");
				}
			}
			catch (Exception ex)
			{
				Response.Write(Server.HtmlEncode(ex.Message));
			}
			
		}

		#region Code généré par le Concepteur Web Form
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN : cet appel est requis par le Concepteur ASP.NET Web Form.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
