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
			WriteWriterAttribute(writer, HiddenStrings.Get(192540), GetFormName(this));
			RemoveAttribute(GetAttributes(this), HiddenStrings.Get(192552));
			WriteWriterAttribute(writer, HiddenStrings.Get(192564), GetFormMethod(this));
			RemoveAttribute(GetAttributes(this), HiddenStrings.Get(192580));
			// RawUrl is the path and query exactly as the visitor requested them, so a rewritten
			// address posts back to itself rather than to the physical page. It is attribute-encoded,
			// so "&" comes out as "&amp;" and a quote cannot end the attribute.
			WriteWriterAttribute(writer, HiddenStrings.Get(192596), HttpUtility.HtmlAttributeEncode((string)GetRawUrl(GetRequest(GetCurrentContext()))));
			RemoveAttribute(GetAttributes(this), HiddenStrings.Get(192612));
			// Remaining custom attributes are rendered only after the keys above are removed;
			// moving this call earlier would let them be written twice.
			RenderAttributeCollection(GetAttributes(this), writer);
			// The id is written only when the control has a server ID, and uses ClientID so it
			// matches the naming-container prefix the page generates.
			if (GetControlId(this) != null)
			{
				WriteWriterAttribute(writer, HiddenStrings.Get(192628), GetClientId(this));
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HtmlForm()
		{
			InitializeRuntime();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFormName(object form)
		{
			return ((System.Web.UI.HtmlControls.HtmlForm)form).Name;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteWriterAttribute(object writer, object name, object value)
		{
			((System.Web.UI.HtmlTextWriter)writer).WriteAttribute((string)name, (string)value);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAttributes(object control)
		{
			return ((System.Web.UI.HtmlControls.HtmlControl)control).Attributes;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveAttribute(object attributes, object key)
		{
			((System.Web.UI.AttributeCollection)attributes).Remove((string)key);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFormMethod(object form)
		{
			return ((System.Web.UI.HtmlControls.HtmlForm)form).Method;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentContext()
		{
			return System.Web.HttpContext.Current;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRequest(object context)
		{
			return ((System.Web.HttpContext)context).Request;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRawUrl(object request)
		{
			return ((System.Web.HttpRequest)request).RawUrl;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RenderAttributeCollection(object attributes, object writer)
		{
			((System.Web.UI.AttributeCollection)attributes).Render((System.Web.UI.HtmlTextWriter)writer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlId(object control)
		{
			return ((System.Web.UI.Control)control).ID;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetClientId(object form)
		{
			return ((System.Web.UI.HtmlControls.HtmlForm)form).ClientID;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();
		}
	}
}
