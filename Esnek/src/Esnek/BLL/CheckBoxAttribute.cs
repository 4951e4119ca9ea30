namespace Esnek.BLL{using System.Web.UI.WebControls;public class CheckBoxAttribute:DisplayablePropertyAttribute
{private string _title;public string Title{get{string q=this._title;return(q);}set{this._title=value;
}}public override System.Web.UI.Control CreateControl(object PropertyOwner,object value,
string name){System.Web.UI.HtmlControls.
HtmlGenericControl div=new System.Web.UI.HtmlControls.HtmlGenericControl(HiddenStrings.Get(227516));var e=div.Attributes;e[HiddenStrings.Get(227526)]=HiddenStrings.Get(
227540);Label p=new Label();p.Text=Title;p.CssClass=HiddenStrings.Get(227570);div.Controls.Add(p);CheckBox f=new CheckBox();f.ID=name;f.Checked
=(bool)CommonMethods.ModifyValue<bool>(value);div.Controls.Add(f);return(div);}}}
