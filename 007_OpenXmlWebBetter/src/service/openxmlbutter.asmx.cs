/*
 * Exposes DataFactory operations as SOAP web methods, each working through the db4o client _db.
 * They cover document templates, data templates, data items and control-data associations. The
 * constructor opens that client from the shared server stored under "dbserver", and Dispose closes
 * it, so each service instance holds its own client. Lookups return what DataFactory returns. The
 * two association methods turn exceptions into false, and two of the create methods turn them into
 * null. getDocumentTemplates rethrows with the connection state and the stored open error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Db4objects.Db4o.CS;
using Db4objects.Db4o;
using System.Configuration;
using openxml.butter.controller;
using openxml.butter.definition;
using System.Diagnostics;

namespace OpenXmlWebBetter.service
{
    /// <summary>
    /// Description résumée de OpenXmlButter
    /// </summary>
    [WebService(Name="OpenXml Butter Service",
        Description="OXB Studio WebService",
        Namespace = "http://www.oxb-maker.example/service/openxmlbutter")]
    public class WebService1 : System.Web.Services.WebService
    {
        IObjectServer _server;
        IObjectContainer _db;
        /// <summary>
        /// Set once the server entry has been read, even when opening the client then failed.
        /// </summary>
        Boolean flgOne= false;
        /// <summary>
        /// Holds "!" plus the message of a failed OpenClient and is reported by
        /// getDocumentTemplates.
        /// </summary>
        string erreur="";

        [WebMethod(Description="Liste des associations Control-DataItem d'un modèle de document")]
        public List<DataControlAssociation> getDocumentAssociations(String code)
        {
            List<DataControlAssociation> found = DataFactory.Instance.getDocumentAssociations(_db,code);
            Console.WriteLine("nb assos : " + found.Count);
            return found;

        }

        [WebMethod(Description="Liste des modèles de données")]
        public List<DataTemplate> getDataTemplates()
        {
            List<DataTemplate> found = DataFactory.Instance.get<DataTemplate>(_db);
            Console.WriteLine("nb tpls : " + found.Count);
            return found;
        }

        [WebMethod(Description = "Un modèle de données")]
        public DataTemplate getDataTemplate(string code)
        {
            DataTemplate dt = DataFactory.Instance.loadDataTemplate(_db,code);
            if (dt != null)
            {
                Console.WriteLine("Data Template dont le code est '{0}' ", code);
                
            }
            else
            {
                Console.WriteLine("Pas de data template '{0}'",code);
            }
            return dt;
        }

        [WebMethod(Description = "Données d'un modèle de données")]
        public List<DataItem> getDataTemplateItems(string code)
        {
            List<DataItem> found = DataFactory.Instance.getDataTemplateItems(_db, code);
            Console.WriteLine("nb data items : " + found.Count);
            return found;
        }

        [WebMethod(Description="Liste des modèles de données associés au modèle de document")]
        public List<DataTemplate> getDocumentDataTemplates(string code)
        {
            List<DataTemplate> d = DataFactory.Instance.getDocumentDataTemplates(_db, code);
            Console.WriteLine("NB de tpls = "+d.Count);
            return d;
        }

        [WebMethod(Description="Liste des modèles de documents")]
        public List<DocumentTemplate> getDocumentTemplates()
        {
            try
            {
                List<DocumentTemplate> d = DataFactory.Instance.get<DocumentTemplate>(_db);
                Console.WriteLine("nb tpls : " + d.Count);
                return d;
            }
            catch (Exception e)
            {
                // _server is cleared when OpenClient failed, so "True" here together with erreur
                // shows that the client was never opened.
                string s="Server = null : "+(_server==null)+" - erreur :"+erreur+" ; "+e.Message;
                throw new Exception(s);
            }
        }

        [WebMethod(Description="Un modèle de de document")]
        public DocumentTemplate getDocumentTemplate(String code)
        {
            DocumentTemplate d= DataFactory.Instance.get<DocumentTemplate>(_db, code);
            Console.WriteLine("Document Template dont le code est '" + code + "' : "+(d!=null));
            return d;
        }

        [WebMethod(Description="Associer une donnée à un control")]
        public Boolean associerControlData(string codeDocument, string controlId, string dataUid)
        {
            try
            {
                // Any exception becomes false; the cause goes only to the console.
                DataFactory.Instance.associateControlToData(_db,codeDocument, controlId, dataUid);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Pb lors de l'association Control-Donnée :" + e.Message);
                return  false;
            }
        }


        [WebMethod(Description = "Associer un modèle de données à un modèle de document")]
        public Boolean associerTemplate(string codeDocument, string codeData)
        {
            try
            {
                DataFactory.Instance.associateTemplate(_db, codeDocument, codeData);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Impossible d'associer les données au modèle de document : " + e.Message);
                return false;
            }
        }

        [WebMethod(Description="Créer un data item au sein d'un data template")]
        public DataItem createDataItem(string code, string description, string exemple, string dataTemplateCode)
        {
            // No try block here, unlike the other create methods, so an exception reaches the
            // caller as a SOAP fault.
            DataItem di = DataFactory.Instance.createDataItem(_db, code, description, exemple, dataTemplateCode);
            Console.WriteLine("Data Item Créé");
            return di;
        }

        [WebMethod(Description="Créer un datatemplate, le code doit être unique")]
        public DataTemplate createDataTemplate(String code, string description)
        {
            try
            {
                // Every exception, whatever its cause, reaches the caller only as a null result.
                DataTemplate dt = DataFactory.Instance.createTemplate<DataTemplate>(_db, code, description);
                Console.WriteLine("Data Template Créé");
                return dt;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        [WebMethod(Description="Créer un document template, le code doit être unique")]
        public DocumentTemplate createDocumentTemplate(String code, string description)
        {
            try
            {
                DocumentTemplate dt = DataFactory.Instance.createDocumentTemplate(_db, code, description);
                // A null result from createDocumentTemplate makes this line throw, and the catch
                // turns that into null as well.
                Trace.WriteLine("Document Template Créé:"+(dt.BinaryContent==null));
                return dt;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                return null;
            }
        }

        public WebService1()
        {
            Trace.WriteLine("new Webservice1");
            try
            {
                // Application is the state of the current HTTP context, where Global stored the
                // shared server.
                _server = (IObjectServer)Application["dbserver"];
                Trace.WriteLine("Server ouvert");

                try
                {
                    _db = _server.OpenClient();
                    Trace.WriteLine("Client ouvert");
                }
                catch (Exception e2)
                {
                    Trace.WriteLine("Pb lors de l'ouverture client : {0} ", e2.Message);
                    erreur="!" + e2.Message;
                    // Clearing _server marks the failure in getDocumentTemplates' message and
                    // makes Dispose skip the close.
                    _server = null;
                }

                flgOne = true;
            }
            catch (Exception e1)
            {
                Trace.WriteLine("Impossiblie d'ouvrir le server :{0}", e1.Message);
                return;
            }

            
        }

        /// <summary>
        /// Closes this instance's client after the base dispose; the shared server itself stays
        /// open.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Trace.WriteLine("Fin du service");
            if (_server == null) return;
            try
            {
                if (_db != null) { _db.Close(); _db = null; Trace.WriteLine("Client fermé"); }
            }
            catch (Exception e){Trace.WriteLine("Pb de fermeture client : {0}", e.Message); }
            finally
            {
                _server = null;
                Trace.WriteLine("server libéré");
            }
        }
    }
}
