/*
 * Carries a pager's page index, page size and total record count to event handlers.
 */
using System;
using System.Web;

namespace Esnek.BLL.WebControls
{

   public class PagerEventArgs : EventArgs
   {
      public int PageIndex { get; set; }
      public int PageSize { get; set; }
      public int TotalRecords { get; set; }
   }
}
