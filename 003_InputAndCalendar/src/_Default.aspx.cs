/*
 * ASP.NET page class whose only member is a protected server-side HtmlForm field.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.WebControls;

namespace InputAndCalendar
{
    public class _Default : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
