namespace Esnek.BLL{using System.Web.UI.WebControls;public class CheckBoxAttribute:DisplayablePropertyAttribute
{private string _title;public string Title{get{string q=this._title;return(q);}set{this._title=value;
}}public override System.Web.UI.Control CreateControl(object PropertyOwner,object value,
string name){System.Web.UI.HtmlControls.
HtmlGenericControl div=new System.Web.UI.HtmlControls.HtmlGenericControl(KH19QiBoCV3hAZ5mO5.
EQ2oMY7mYVUla3QrdQ.d0CIq0oAG(227516));var e=div.Attributes;e[KH19QiBoCV3hAZ5mO5.
EQ2oMY7mYVUla3QrdQ.d0CIq0oAG(227526)]=KH19QiBoCV3hAZ5mO5.EQ2oMY7mYVUla3QrdQ.d0CIq0oAG(
227540);Label p=new Label();p.Text=Title;p.CssClass=KH19QiBoCV3hAZ5mO5.EQ2oMY7mYVUla3QrdQ.
d0CIq0oAG(227570);div.Controls.Add(p);CheckBox f=new CheckBox();f.ID=name;f.Checked
=(bool)CommonMethods.ModifyValue<bool>(value);div.Controls.Add(f);return(div);}}}
