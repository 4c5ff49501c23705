using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace OpenXmlWebBetter
{
    public class treeTemplateView : PageWithData
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
