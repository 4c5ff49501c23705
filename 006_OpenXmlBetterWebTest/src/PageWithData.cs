using System;
using Db4objects.Db4o.CS;
using Db4objects.Db4o;

namespace OpenXmlBetterWebTest
{
	/// <summary>
	/// Description résumée de PageWithData.
	/// </summary>
	public class PageWithData:System.Web.UI.Page
    {
        protected IObjectServer _server = null;

        protected IObjectContainer _db = null;

        protected void PageInit(Object sender, EventArgs e)
        {
            //nous ouvrons un client sur le server db4o de l'application
            System.Console.WriteLine("Init Page");
            try
            {
                // le server est ouvert une seule fois pour l'application (Global)
                _server = (IObjectServer)Application["dbserver"];
                System.Console.WriteLine("Server ouvert");
                
               
                try
                {
                    // OpenClient returns an ObjectContainer
                    _db = _server.OpenClient();
                    System.Console.WriteLine("Client ouvert");

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Pb lors de l'ouverture client : {0} ", ex.Message);
                    _server = null;
                }

                    
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Impossiblie d'ouvrir le server :{0}", ex.Message);
            }

        }

        protected void PageExit(Object sender, EventArgs e)
        {
            System.Console.WriteLine("Exit Page");
            if (_server != null)
            {
                try
                {
                    if (_db != null)
                    {
                        // close the client
                        _db.Close();
                        _db = null;
                        System.Console.WriteLine("Client fermé");
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Pb de fermeture client : {0}", ex.Message);
                }
                finally
                {
                    _server = null;
                    System.Console.WriteLine("server libéré");
                }


            }
        }
		public PageWithData()
		{
			
		}
        private void Page_Load(object sender, System.EventArgs e)
        {

        }	
        #region Code généré par le Concepteur Web Form
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN : cet appel est requis par le Concepteur Web Form ASP.NET.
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
            this.Init += new System.EventHandler(this.PageInit);
            this.Unload += new System.EventHandler(this.PageExit);

        }
        #endregion
    }
}
