/*
 * Describes one form field as settings edited through generated controls: each attributed property
 * has a title, a SortNo that orders it and an editor kind, and SortNo itself is marked as a
 * database property. The parameterless constructor builds an empty instance, while the DataRow
 * constructor hands a stored row to the base class.
 */
using System.Security.AccessControl;
using System.Web;
using Esnek.DAL;
using Esnek.BLL.WebControls;
using System.Data;

namespace Esnek.BLL
{
    public class FormInputV2:ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        /// <summary>
        /// The field-type list takes its choices from FormInputTypesDataSource and is linked to
        /// ContainerID.
        /// </summary>
        [FormInputList(Title = "Alan Tipi", SortNo = 100, InputProperties = new string[] { "ContainerID" },
            DataSource=typeof(FormInputTypesDataSource))]
        public string FormInputType { get; set; }
        [TitledTextBoxAttribute(Title = "Başlık :", IsRequired = true, SortNo = 200)]
        public string InputTitle { get; set; }
        [TitledTextBoxAttribute(Title = "Öndeğer veya Değerler :", SortNo = 300, TextMode = System.Web.UI.WebControls.
            TextBoxMode.MultiLine, Rows = 4)]
        public string InputValue { get; set; }
        [CheckBoxAttribute(Title = "Gerekli Alan :", SortNo = 400)] 
        public bool IsRequiredField { get; set; }
        [TitledTextBoxAttribute(Title = "Konteyner Sınıfı :", SortNo = 500)]
        public string InputContainerClass { get; set; }
        [DBPropertyAttribute()]
        public int SortNo { get; set; }

        public FormInputV2()
        {
            
        }
        public FormInputV2(DataRow CustomProperty)
            : base(CustomProperty)
        {

        }
    }
}
