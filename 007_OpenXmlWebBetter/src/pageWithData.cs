/*
 * Base page that gives derived pages a db4o client in _db for one request. OnInit attaches
 * PageInit to Init and PageExit to Unload. PageInit takes the shared server that Global stores
 * under "dbserver" and opens a client from it, and PageExit closes that client. Failures are only
 * traced, so a derived page can run with _db null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Db4objects.Db4o;
using Db4objects.Db4o.CS;
using System.Configuration;
using System.Diagnostics;

namespace OpenXmlWebBetter
{
    public class PageWithData :Page
    {
        protected IObjectServer _server=null;
        protected IObjectContainer _db=null;

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Init += new EventHandler(PageInit);
            this.Unload += new EventHandler(PageExit);
        }

        protected void PageInit(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Init Page");
            try
            {
                    // A missing entry casts to null and then fails in OpenClient, which clears
                    // _server; an entry of another type fails the cast and lands in the outer
                    // catch.
                    _server = (IObjectServer)Application["dbserver"];
                System.Diagnostics.Trace.WriteLine("Server ouvert");
                try
                {
                    _db = _server.OpenClient();
                    System.Diagnostics.Trace.WriteLine("Client ouvert");
                }
                catch (Exception e2)
                {
                    System.Diagnostics.Trace.WriteLine("Pb lors de l'ouverture client : {0} ", e2.Message);
                    _server = null;
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Impossiblie d'ouvrir le server :{0}", e1.Message);
                return;
            }

        }
        protected void PageExit(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Exit Page");
            // A null _server means no client was opened, so there is nothing to close.
            if (_server == null) return;
            try
            {
                if (_db != null) { _db.Close(); _db = null; System.Diagnostics.Trace.WriteLine("Client fermé"); }
            }
            catch (Exception ex){System.Diagnostics.Trace.WriteLine("Pb de fermeture client : {0}", ex.Message); }
            finally
            {
                // Only the reference is dropped; the shared server stays open until
                // Application_End closes it.
                _server = null;

                System.Diagnostics.Trace.WriteLine("server libéré");
            }

        
        }
        
    }
}
