using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Esnek.Web.UI
{
    public partial class HtmlForm : System.Web.UI.HtmlControls.HtmlForm
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RenderAttributes(HtmlTextWriter writer)
		{
			// When this check is true, no attributes are written at all, not even name, method or
			// action.
			if (HiddenStrings.GetFlag(668))
			{
				return;
			}
			// Each value written directly is followed by removing a key from Attributes, so the
			// collection rendered below cannot emit a second copy of an attribute already written.
			writer.WriteAttribute(HiddenStrings.Get(192540), Name);
			Attributes.Remove(HiddenStrings.Get(192552));
			writer.WriteAttribute(HiddenStrings.Get(192564), Method);
			Attributes.Remove(HiddenStrings.Get(192580));
			// RawUrl is the path and query exactly as the visitor requested them, so a rewritten
			// address posts back to itself rather than to the physical page. It is attribute-encoded,
			// so "&" comes out as "&amp;" and a quote cannot end the attribute.
			writer.WriteAttribute(HiddenStrings.Get(192596), HttpUtility.HtmlAttributeEncode(HttpContext.Current.Request.RawUrl));
			Attributes.Remove(HiddenStrings.Get(192612));
			// Remaining custom attributes are rendered only after the keys above are removed;
			// moving this call earlier would let them be written twice.
			Attributes.Render(writer);
			// The id is written only when the control has a server ID, and uses ClientID so it
			// matches the naming-container prefix the page generates.
			if (ID != null)
			{
				writer.WriteAttribute(HiddenStrings.Get(192628), ClientID);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlForm()
		{
			InitializeRuntime();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();
		}
	}
}
