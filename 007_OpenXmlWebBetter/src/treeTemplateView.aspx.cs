/*
 * Writes a nested HTML list of the data templates linked to the document template named by the
 * code parameter. Each template lists its data items with their Uid. Texts go through HtmlEncode;
 * only the tags are written raw.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using openxml.butter.controller;
using openxml.butter.definition;

namespace OpenXmlWebBetter
{
    public class treeTemplateView : PageWithData
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string code = Request.Params["code"];
            Response.Write("<ul>");
            foreach (DataTemplate dt in DataFactory.Instance.getDocumentDataTemplates(_db, code))
            {
                // The inner list opened here is closed after the loop, so a template with no items
                // still gives an empty <ul></ul>.
                Response.Write("<li>" + Server.HtmlEncode(dt.Code + " : " + dt.Description) + "<ul>");
                foreach (DataItem item in DataFactory.Instance.getDataTemplateItems(_db, dt.Code))
                {
                    Response.Write("<li>" + Server.HtmlEncode(item.Code + " : " + item.Description + " (" + item.Uid + ")") + "</li>");
                }
                Response.Write("</ul></li>");
            }
            Response.Write("</ul>");
        }
    }
}
