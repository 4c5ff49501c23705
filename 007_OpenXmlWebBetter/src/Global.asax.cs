/*
 * Builds the objects every request shares, once at startup: a WebTemplateFactory holding four
 * URLs, and a single db4o server on the configured database file. They are stored in Application
 * state under "webtemplatefactory" and "dbserver". The pages and the web service read these two
 * keys, so they rely on Application_Start having run first. Application_End closes the server, and
 * the other handlers are empty.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Db4objects.Db4o;
using Db4objects.Db4o.CS;
using openxml.butter.controller;
using System.Configuration;

namespace OpenXmlWebBetter {
    public class Global : System.Web.HttpApplication {

        protected void Application_Start(object sender, EventArgs e) {
            // VirginPath is a static property, so this one assignment applies to every
            // DocumentTemplate in the process.
            string virginPath =ConfigurationManager.AppSettings["VirginPath"];
            openxml.butter.definition.DocumentTemplate.VirginPath = virginPath;

            //initialisation de la webtemplatefactory.
            WebTemplateFactory tfac = new WebTemplateFactory();
           
            string server = ConfigurationManager.AppSettings["wtf-server"];

            // Each URL is plain concatenation with no separator added: a wtf-server value "S" and
            // a setting "/x" give "S/x", so the slashes must come from the settings themselves.
            tfac.SpecialTemplateUrl = server + ConfigurationManager.AppSettings["wtf-special-template"];
            tfac.UpdateUrl = server + ConfigurationManager.AppSettings["wtf-upload-url"];
            tfac.WebServiceUrl = server + ConfigurationManager.AppSettings["wtf-oxb-ws"];
            tfac.treeTemplateUrl = server + ConfigurationManager.AppSettings["tree-data-template-url"];
            //stockage
            Application["webtemplatefactory"]=tfac;
            //un seul server db4o pour toutes les requêtes : le fichier ne s'ouvre qu'une fois
            Application["dbserver"] = Db4oClientServer.OpenServer(ConfigurationManager.AppSettings["DatabaseFileName"], 0);
        }

        protected void Session_Start(object sender, EventArgs e)
        {
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected void Application_Error(object sender, EventArgs e)
        {
        }

        protected void Session_End(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {
            ((IObjectServer)Application["dbserver"]).Close();
        }
    }
}
