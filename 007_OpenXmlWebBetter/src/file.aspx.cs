/*
 * Serves one document template's content over HTTP, chosen by the code request parameter, using
 * the db4o client _db that PageWithData opens. Page_Load picks the handler. method=edit returns a
 * small XML descriptor. GET sends the content after WebTemplateFactory.PrepareTemplate, and HEAD
 * sends headers only. method=sync pulls the document from this application's /dav/ path and stores
 * it, and POST stores the request body. Handlers that succeed end the request with Response.End;
 * its ThreadAbortException passes the catch filters, while other errors become status 500 with the
 * message in the status description.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using openxml.butter.controller;
using openxml.butter.definition;
using Db4objects.Db4o;
using System.IO;
using System.Net;
using StudioLib;
using System.Xml.Linq;

namespace OpenXmlWebBetter
{
    public  class file : PageWithData
    {


        protected void Page_Load(object sender, EventArgs e)
        {
            // Lowercased so that "GET", "HEAD" and "POST" match the literals below; code, by
            // contrast, is the "method" request parameter and is compared as is.
            string method = Request.HttpMethod.ToLower();
            string code = Request.Params["method"];
            // Only WebForms postbacks, recognised by their view state or event fields, stop here;
            // a raw POST of document bytes is not a postback and goes on to Save.
            if (this.Page.IsPostBack)
            {
                return;
            }
            StudioTrace.WriteLine(method + " : " + code);

            //demande oxb : method=edit
            if ("edit".Equals(code))
            {
                StudioTrace.WriteLine("on va éditer");
                // Checked before the HTTP verb, so method=edit gets the descriptor whatever the
                // verb and returns before the other branches.
                OXBEdit();
                return;
            }
            // The branches below are not exclusive. A handler that succeeds stops the request
            // through Response.End, but one that caught an error returns normally, so later checks
            // still run. For example, a GET with method=sync whose download failed goes on to
            // Synchroniser.
            if ("get".Equals(method))
            {
                Download();
            }

            if ("head".Equals(method))
            {
                Head();
            }

            //demande synchro: method=sync
            if ("sync".Equals(code))
            {
                StudioTrace.WriteLine("on va synchroniser");
                Synchroniser();
            }
            if ("post".Equals(method))
            {
                StudioTrace.WriteLine("on va sauver");
                Save();
            }
         

        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            // base.OnInit runs PageWithData.OnInit, which attaches PageInit and PageExit before
            // Page.OnInit raises Init, so _db is opened before Page_Load uses it.
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(Page_Load);
        }

        private void Synchroniser()
        {
            try
            {
               
                string code = Request.Params["code"];
                // The document is fetched back from this same application. For authority A, an
                // application at "/app" and code "X", the URL is A + "/app/dav/X.docx"; at the
                // site root, ApplicationPath "/" trims to "", giving A + "/dav/X.docx".
                string url = Request.Url.GetLeftPart(UriPartial.Authority) + Request.ApplicationPath.TrimEnd('/') + "/dav/" + code + ".docx";

                StudioTrace.WriteLine("Url à synchroniser = " + url);
                HttpWebRequest webrq = (HttpWebRequest)HttpWebRequest.Create(url);

                webrq.Method = "get";
                HttpWebResponse wrep = (HttpWebResponse )webrq.GetResponse();
                Stream webstream = wrep.GetResponseStream();
                MemoryStream ms = new MemoryStream();
                // The whole body is buffered so that its real size is known before anything is
                // stored.
                webstream.CopyTo(ms);
                byte[] bytes = ms.ToArray();
                long length = bytes.Length;
                webstream.Close();
                wrep.Close();
                StudioTrace.WriteLine("taille du flux :" + length);

                // An empty body is refused with 500 so the stored content is not replaced by
                // nothing; Response.End ends the request by throwing ThreadAbortException, which
                // the catch filter lets pass.
                if (length == 0)
                {
                    StudioTrace.WriteLine("flux vide , abandon code =" + code);
                    Response.StatusCode = 500;
                    Response.StatusDescription = "Flux vide";
                    Response.End();
                    return;
                }
                //recherche du modèle concerné
                DocumentTemplate template = DataFactory.Instance.get<DocumentTemplate>(_db, code);
                //valorisation du contenu
                template.BinaryContent = bytes;
                bytes = null;//raccourcir de temps de mémoire
                //enregistrement template
                DataFactory.Instance.updateDocumentTemplate(_db, template);
                //retour
                Response.StatusCode = 200;
                // The when filter below lets this ThreadAbortException through, so the 200 is not
                // rewritten as a 500.
                Response.End();

            }
            catch (Exception e) when (!(e is System.Threading.ThreadAbortException))
            {
                // A failed fetch, or any exception from the lookup or the update, ends here as
                // 500; the response is not ended, so Page_Load carries on with its later checks.
                StudioTrace.WriteLine("pb de synchro "+e.Message);
                Response.StatusDescription = "pb de synchro :"+ e.Message;
                Response.StatusCode = 500;
            }

        
        }

        private void Save()
        {
            try
            {
                //récupération du document
                string code = Request.Params["code"];
                // The request's Content-Length decides how many bytes are read; zero is rejected
                // before the template is looked up.
                int length = Request.ContentLength;
                foreach (var v in Request.Headers)
                {
                    StudioTrace.WriteLine(v.ToString() +":"+Request.Headers[v.ToString()]);

                }
                StudioTrace.WriteLine("taille du flux :" + length);

                if (length == 0)
                {
                    StudioTrace.WriteLine("flux vide , abandon code =" + code);
                    Response.StatusCode = 500;
                    Response.StatusDescription = "Flux vide";
                    Response.End();
                    return;
                }
                DocumentTemplate template = DataFactory.Instance.get<DocumentTemplate>(_db,code);
                //doc mis à jour
                byte[] bytes = Request.BinaryRead(length);
                //vérif 
                if (bytes.Length.Equals(0))
                {
                    // A second guard, for a body that yields no bytes even though a nonzero length
                    // was announced.
                    StudioTrace.WriteLine("flux vide , abandon code =" + code);
                    Response.StatusCode = 500;
                    Response.StatusDescription = "Flux vide";
                    bytes = null;
                    Response.End();
                    return;

                }
                // The stored content is replaced as a whole by the uploaded bytes and then written
                // back through updateDocumentTemplate.
                template.BinaryContent = bytes;
                bytes = null; //raccourcir de temps de mémoire
                DataFactory.Instance.updateDocumentTemplate(_db, template);
                Response.StatusCode = 200;
                Response.End();
            }
            catch (Exception e) when (!(e is System.Threading.ThreadAbortException))
            {
                StudioTrace.WriteLine("pb save:"+e.Message);
                Response.StatusDescription = "pb save :" + e.Message;
                Response.StatusCode = 500;
            }

        }
        private void Download()
        {
            try
            {
                string code = Request.Params["code"];
                DocumentTemplate template = DataFactory.Instance.get<DocumentTemplate>(_db, code);
                byte[] bytes;

                StudioTrace.WriteLine("template lu:"+template.Code);
                // The stored bytes are read here only for the trace; a template with no content
                // makes .Length throw, and the catch turns that into 500.
                bytes = template.BinaryContent;
                StudioTrace.WriteLine("taille du binaire lu:"+bytes.Length);
                
                WebTemplateFactory wtfac = (WebTemplateFactory)Application["webtemplatefactory"];
                StudioTrace.WriteLine("wtf ok :" + (wtfac!=null));

                // The bytes sent are the array returned by PrepareTemplate from the shared
                // factory, and Content-Length is taken from that array, not from the stored
                // content.
                bytes = wtfac.PrepareTemplate(template);
                StudioTrace.WriteLine("taille du binaire après prépare:" + bytes.Length);
                Response.StatusCode = 200;
                Response.ContentType = "application/msword";
                Response.AddHeader("Content-Length", bytes.Length.ToString());
                Response.AddHeader("Content-Disposition", "attachment;filename=" + template.Code + ".docx");
                Response.AddHeader("Server", "myServer");
                // Expires is the current time and Last-Modified is 1 h 1 min 1 s earlier
                // (TimeSpan(1,1,1)), both written with DateTime.ToString in the server culture.
                Response.AddHeader("Expires", DateTime.Now.ToString());
                Response.AddHeader("Last-Modified", DateTime.Now.Subtract(new TimeSpan(1, 1, 1)).ToString());
                Response.BinaryWrite(bytes);
                bytes = null;
                template = null;
                Response.End();
            }
            catch (Exception e) when (!(e is System.Threading.ThreadAbortException))
            {
                StudioTrace.WriteLine("pb download:" + e.Message);
                Response.StatusDescription = "pb download :" + e.Message;
                Response.StatusCode = 500;
            }




        }

        private void Head()
        {

            try
            {
                string code = Request.Params["code"];
                //récupération du document template avec le code ...
                DocumentTemplate template = DataFactory.Instance.get<DocumentTemplate>(_db, code);
                byte[] bytes = template.BinaryContent;
                // Only the length of the stored content is reported, so it can differ from the
                // Content-Length that a GET sends after PrepareTemplate; no body is written.
                int length = bytes.Length;
                bytes = null;
                //response
                Response.AddHeader("Server", "myServer");
                Response.AddHeader("Content-Length", length.ToString());
                Response.AddHeader("Content-Disposition", "attachment;filename=" + template.Code + ".docx");
                Response.ContentType = "application/msword";
                // Unlike Download, Expires here is one hour ahead and Last-Modified is the current
                // time.
                Response.AddHeader("Expires", DateTime.Now.AddHours(1).ToString());
                Response.AddHeader("Last-Modified", DateTime.Now.ToString());
                Response.StatusCode = 200;
                Response.End();
            }
            catch (Exception e) when (!(e is System.Threading.ThreadAbortException))
            {
                StudioTrace.WriteLine("pb head:"+e.Message);
                Response.StatusDescription = "pb head :" + e.Message;
                Response.StatusCode = 500;
            }

        
        }

        /// <summary>
        /// Answers method=edit with an &lt;oxb&gt; root. It holds an error element when no template
        /// has the code, and server, code and description elements otherwise. There is no try
        /// block, so any exception propagates out of Page_Load.
        /// </summary>
        private void OXBEdit()
        {
            string code = Request.Params["code"];
            DocumentTemplate template = DataFactory.Instance.get<DocumentTemplate>(_db, code);
            XDocument xm = new XDocument(new XElement("oxb"));
            XElement root = xm.Element("oxb");
            if (template == null)
            {
                root.Add(new XElement("error", "Le modèle '" + code + "' n'existe pas!"));
            }
            else
            {
                Uri uri = Request.Url;
                //récupération de l'url du service
                string server = uri.Scheme + "://" + uri.Host + ":" + uri.Port;
                root.Add(new XElement("server", server));
                root.Add(new XElement("code", code));
                root.Add(new XElement("description", template.Description));

            }
            Response.ContentType = "torbevia/oxb";
            // Without a template, the file name falls back to the requested code.
            Response.AddHeader("Content-Disposition", "attachment;filename=" + (template == null ? code : template.Code) + ".oxb");
            string outval = xm.ToString();
            // Counted in bytes of the response encoding, not in characters: with UTF-8, each "é"
            // in the error text counts as 2.
            Response.Headers["Content-Length"] = Response.ContentEncoding.GetByteCount(outval).ToString();
            Response.Write(outval);
            Response.End();
        }
    }
}
