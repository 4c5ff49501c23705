/*
 * Exposes document-template and data-template operations as an ASMX web service backed by db4o.
 * Each instance takes the single server that Global.Application_Start stores in application state
 * under "dbserver", and opens its own client container in the constructor. Every web method then
 * passes that container, _db, to the DataFactory singleton and returns or logs what comes back.
 * Dispose closes the client and leaves the shared server open, because Global.Application_End
 * closes the server.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Collections.Generic;
using openxml.butter.definition;
using openxml.butter.controller;
using Db4objects.Db4o.CS;
using Db4objects.Db4o;
using System.Configuration;



namespace OpenXmlBetterWebTest.service
{	/// <summary>
	/// Description résumée de WebService1.
	/// </summary>
	[WebService(Name="OpenXml Butter Service",  
	Description="Template Service",  
	Namespace="http://studio.example/service/openxmlbutter")]
	public class WebService1 : System.Web.Services.WebService
	{
		/// <summary>
		/// Shared server read from application state. It is set back to null when no client could
		/// be opened, and Dispose only closes the client while this field is non-null.
		/// </summary>
		private IObjectServer _server;

		/// <summary>
		/// Client container owned by this instance. The constructor opens it, every web method
		/// passes it to DataFactory, and Dispose closes it.
		/// </summary>
		private IObjectContainer _db;

		/// <summary>
		/// Runs before any web method, so _db is ready for them. If "dbserver" is absent, the cast
		/// yields null and OpenClient throws a NullReferenceException. The inner catch handles that
		/// and leaves both fields null. The outer catch handles failures reading application state
		/// or casting the stored value, and then _server may stay null as well.
		/// </summary>
		public WebService1()
		{
			System.Console.WriteLine("new Webservice1");
            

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
                    // Clearing _server makes Dispose skip the close step, since no client exists
                    // here.
                    _server = null;
                }


            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Impossiblie d'ouvrir le server :{0}", ex.Message);
            }
		}
		#region Code généré par le Concepteur de composants
		/// <summary>
		/// base.Dispose runs first, and only then is the client closed. _db is nulled after a
		/// successful Close, so a second call does not close it again.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            base.Dispose(disposing);
            System.Console.WriteLine("Fin du service");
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
                    // Runs in finally so the reference is dropped even when Close throws. The
                    // server itself is not closed here, because other pages and service instances
                    // share it.
                    _server = null;
                    System.Console.WriteLine("server libéré");
                }

                
            }
        }
		

		#endregion
        [WebMethod(Description = "Liste des associations Control-DataItem d'un modèle de document")]
        public List<DataControlAssociation> getDocumentAssociations(string code)
        {
            // Passes the document code straight to the factory. The logged Count is the number of
            // associations returned.
            List<DataControlAssociation> lst = DataFactory.Instance.getDocumentAssociations(this._db, code);
            System.Console.WriteLine("nb assos : " + lst.Count);
            return lst;
        }
        [WebMethod(Description="Liste des modèles de données")]
        public List<DataTemplate> getDataTemplates()
        {
            // Uses the generic get with only the container, which returns every stored
            // DataTemplate, unlike the code-based lookups below.
            List<DataTemplate> templates = DataFactory.Instance.get<DataTemplate>(_db);
            System.Console.WriteLine("nb tpls : " + templates.Count);
            return templates ;
        }
        [WebMethod(Description = "Un modèle de données")]
        public  DataTemplate getDataTemplate(string code)
        {
            DataTemplate tpl = DataFactory.Instance.loadDataTemplate(_db, code);
            // The null check only chooses the log message; a null template is still returned to
            // the caller.
            if (tpl != null)
                System.Console.WriteLine("Data Template dont le code est '{0}' ", code);
            else
                System.Console.WriteLine("Pas de data template '{0}'", code);
            return tpl;
            
        }
        [WebMethod(Description = "Données d'un modèle de données")]
        public List<DataItem> getDataTemplateItems(string code)
        {
            List<DataItem> datas = DataFactory.Instance.getDataTemplateItems(_db, code);
            
            System.Console.WriteLine("nb data items : " + datas.Count);
            return datas;
        }
        [WebMethod(Description = "Liste des modèles de données associés au modèle de document")]
        public List<DataTemplate> getDocumentDataTemplates(string code)
        {
            List<DataTemplate> templates = DataFactory.Instance.getDocumentDataTemplates(_db, code);
            System.Console.WriteLine("NB de tpls = " + templates.Count);
            return templates;
        }
        [WebMethod(Description = "Liste des modèles de documents")]
        public DocumentTemplate[] getDocumentTemplates()
        {
            List<DocumentTemplate> templates = DataFactory.Instance.get<DocumentTemplate>(_db);
            System.Console.WriteLine("nb tpls : " + templates.Count);
            // Converted to an array, so this method returns DocumentTemplate[] while the other
            // list methods return List.
            return templates.ToArray();
        }
        [WebMethod(Description = "Un modèle de de document")]
        public DocumentTemplate getDocumentTemplate(string code)
        {
            // Looks up by code with the two-argument generic get, instead of a dedicated load
            // method like getDataTemplate.
            DocumentTemplate tpl = DataFactory.Instance.get<DocumentTemplate>(_db, code);
            System.Console.WriteLine("Document Template dont le code est '{0}' : {1}", code, tpl != null);
            return tpl;
        }

        [WebMethod(Description = "Associer une donnée à un control")]
        public bool associerControlData(string codeDocument, string controlId, string dataUid)
        {
            // Any exception from the factory is logged and turned into false, so callers see a
            // boolean instead of a SOAP fault.
            try
            {
                DataFactory.Instance.associateControlToData(this._db, codeDocument, controlId, dataUid);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine ("Pb lors de l'association Control-Donnée :" + ex.Message);
                return false;
            }
        }
        [WebMethod(Description = "Associer un modèle de données à un modèle de document")]
        public bool associerTemplate(string codeDocument, string codeData)
        {
            try 
            {
                // Same pattern as associerControlData: true only when associateTemplate returns
                // without throwing.
                DataFactory.Instance.associateTemplate(this._db, codeDocument, codeData);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Impossible d'associer les données au modèle de document : " + ex.Message);
                return false;
            }
        }

        [WebMethod(Description = "Créer un data item au sein d'un data template")]
        public DataItem createDataItem(string code, string description, string exemple,string dataTemplateCode)
        {
            // No try/catch here, so an exception from the factory reaches the caller as an ASMX
            // SOAP fault rather than a null or false.
            DataItem item = DataFactory.Instance.createDataItem ( this._db,code,description,exemple,dataTemplateCode);
            System.Console.WriteLine("Data Item Créé");
            return item ;
            

        }
        [WebMethod(Description="Créer un datatemplate, le code doit être unique")]
        public DataTemplate createDataTemplate(string code, string description)
        {
            // Any exception, its message logged, yields null, so a null result means creation did
            // not complete.
            try 
            {
                DataTemplate dt =  DataFactory.Instance.createTemplate<DataTemplate>(this._db, code, description);
                System.Console.WriteLine("Data Template Créé");
                return dt;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }

        }
        [WebMethod(Description = "Créer un documenttemplate, le code doit être unique")]
        public DocumentTemplate createDocumentTemplate(string code, string description)
        {
            try
            {
                // Same generic createTemplate as createDataTemplate, with DocumentTemplate as the
                // type argument, and the same null-on-exception result.
                DocumentTemplate dt = DataFactory.Instance.createTemplate<DocumentTemplate>(this._db, code, description);
                System.Console.WriteLine("Document Template Créé");
                return dt;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
