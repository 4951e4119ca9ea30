using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Esnek.BLL {
    /// <summary>
    /// Eğer veri tabanında bir kolon yada tablo kolonu 'l' prefix'i ile isimlendirilmiş ise bu kod onu bir dropdownlist'e dönüştürüyor. Eğer isim
    /// '[Dil Codu]' + 'l' ile başlıyor ise başlık olarak kullanılıyor. Örnek: "Trl_IsimList"
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FormInputListAttribute : DataBoundDropDownListAttribute {
        /// <summary>
        /// Kontrol başlığı.
        /// </summary>
        public string Title {
            get;
            set;
        }

        public override System.Web.UI.Control CreateControl(object PropertyOwner, object value, string name) {
            // The base is expected to return an HtmlGenericControl whose first child is the
            // DropDownList; otherwise these casts throw.
            HtmlGenericControl container = (HtmlGenericControl)base.CreateControl(PropertyOwner, value, name);
            container.Attributes["ContainerAttributeName"] = "ContainerAttributeValue";
            DropDownList dropDown= (DropDownList) container.Controls[0];

            /* Tasarıma göre etrafını div'lerle sarmak gerekli 
             * <div class="yEditBoxMName">Some label</div>
                <div class="yEditBoxData">
                    <div class="yQuestDA">Some other label</div>
                    <div class="yQuestR">Some other label</div>
                </div>
             */

            Label label = new Label();
            label.Text = Title;
           
            label.CssClass = "yEditBoxMName";
            // The label goes in at index 0, so it renders before the drop-down and shifts the
            // drop-down to index 1.
            container.Controls.AddAt(0,label);

            // The class is appended with no separating space, so an existing class such as "a"
            // becomes "ayEditBoxData".
            dropDown.Attributes["class"] = dropDown.Attributes["class"] + "yEditBoxData";

            return container;
        }
    }
}
