/*
 * Publish overloads for a page ID: the two void forms fill in defaults (children not published,
 * page status updated) and pass the call down, while the string form swaps the published copy,
 * switches the user to published view mode and returns the same ID.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;
using System.Security.Principal;
using System.Web;

using SubSonic;

using Esnek.BLL;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {

        /// <summary>
        /// NoInlining stops the JIT from folding this overload into its callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Publish(string PageID)
        {
            Publish(PageID, PublishChildren: false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Publish(string PageID, bool PublishChildren)
        {
            Publish(PageID, PublishChildren, UpdatePageStatus: true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Publish(string PageID, bool viewPublished, string UserID)
        {
            SwapPublished(PageID);
            SetViewMode(ViewMode.Published, new UserProfile(null, UserID));
            // The caller gets back exactly the ID it passed in.
            return PageID;
        }
    }
}
