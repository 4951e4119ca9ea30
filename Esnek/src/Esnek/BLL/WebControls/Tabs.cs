/*
 * Groups child controls under tab names and renders them as a caption strip, then one content div
 * per used tab, inside a wrapper div whose ID a script passes to Opentabs. Add only collects
 * controls into Items; captions and contents join the child tree at render time.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL.WebControls
{
    public class Tabs:Control
    {
        private Control TabsContainer;
        public Dictionary<TabNames, Tab> Items;
        public Tabs()
        {
            // Added first, so the caption strip renders before any tab content.
            TabsContainer = new HtmlGenericControl("otabs");
            this.Controls.Add(TabsContainer);
            Items = new Dictionary<TabNames, Tab>();
        }
        
        public void Add(Control control)
        {
            this.Add(control, TabNames.General);
        }

        public void Add(Control control, TabNames TabName)
        {
            Tab tab;
            // A tab is built for the first control under its name, and later controls join the
            // same content div.
            bool IsItemsKeyPresent = Items.ContainsKey(TabName);
            if(IsItemsKeyPresent == false)
            {
                tab = new Tab();
                tab.TabCaption = new HtmlGenericControl("caption:");
                tab.TabCaption.InnerText = TabName.GetTranslation();
                tab.TabContent = new HtmlGenericControl("div");
            }
            else
            {
                tab = Items[TabName];                
            }
            tab.TabContent.Controls.Add(control);
            if (IsItemsKeyPresent == false)
            {
                Items.Add(TabName, tab);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Walks the enum values, so tabs appear in TabNames declaration order rather than the
            // order they were added, and names with no controls are skipped.
            foreach (var TabName in (TabNames[])Enum.GetValues(typeof(TabNames)))
            {
                if (this.Items.ContainsKey(TabName))
                {
                    // With ID "t1" and a tab value of 2, the content div gets ID "t1_2" and its
                    // caption's for attribute gets "#t1_2".
                    string id = this.ID + "_" + ((int)TabName).ToString();
                    HtmlGenericControl LabelContainer = new HtmlGenericControl("label");
                    Tab tab = Items[TabName];
                    tab.TabCaption.Attributes["for"]  = "#" + id;
                    tab.TabContent.ID = id;
                    LabelContainer.Controls.Add(tab.TabCaption);
                    TabsContainer.Controls.Add(LabelContainer);
                    this.Controls.Add(tab.TabContent);
                }
            }
            writer.Write("<div id=\"" + this.ID + "\">");
            this.RenderChildren(writer);
            writer.Write("<div style=\"clear:both\"></div></div>");
            writer.Write(string.Format("<script type=\"text/javascript\"  >$(document).ready(function(){{$('#{0}').Opentabs();}});</script>", this.ID));
        }
    }
}
