/*
 * Describes one form input as a set of properties, each tagged with an editor attribute whose
 * Title and SortNo (100 to 400) set its label and place, while the DataRow constructor passes the
 * row on to the base class.
 */
using System.Web.UI.WebControls;
using Esnek.DAL;
using System.Data;

namespace Esnek.BLL
{
    public class FormInputV3 : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        public FormInputV3()
            : base()
        {
        }

        public FormInputV3(DataRow CustomProperty)
            : base(CustomProperty)
        {
        }

        private int _SortNo;

        /// <summary>
        /// The type list takes its entries from FormInputTypesDataSourceV2 and names ContainerID as
        /// an input property.
        /// </summary>
        [FormInputList(Title = "Alan Tipi", SortNo = 100, InputProperties = new string[] { "ContainerID" }, DataSource = typeof(FormInputTypesDataSourceV2))]
        public string FormInputType { get; set; }

        [TitledTextBox(Title = "Başlık :", IsRequired = true, SortNo = 200)]
        public string InputTitle { get; set; }

        [TitledTextBox(Title = "Öndeğer veya Değerler :", SortNo = 300, TextMode = TextBoxMode.MultiLine, Rows = 4)]
        public string InputValue { get; set; }

        [CheckBoxAttribute(Title = "Gerekli Alan :", SortNo = 400)]
        public bool IsRequiredField { get; set; }

        [DBProperty]
        public int SortNo
        {
            get
            {
                return _SortNo;
            }
            set
            {
                _SortNo = value;
            }
        }  
    }
}
