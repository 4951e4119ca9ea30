/*
 * Describes one input field of a form: its type, title, default or listed values, required flag
 * and sort position. It can be built empty or from a DataRow that is handed to the base class, and
 * its values are plain auto-properties rather than entries in a keyed store.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Esnek.DAL;

namespace Esnek.BLL
{
    public class FormInput : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormInput()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormInput(DataRow CustomProperty)
            : base(CustomProperty)
        {
        }

        [FormInputList(Title = "Alan Tipi", SortNo = 100, InputProperties = new string[] { "ContainerID" }, DataSource = typeof(FormInputTypesDataSource))]
        public string FormInputType { get; set; }

        [TitledTextBox(Title = "Başlık :", IsRequired = true, SortNo = 200)]
        public string InputTitle { get; set; }

        [TitledTextBox(Title = "Öndeğer veya Değerler :", SortNo = 300, TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine, Rows = 4)]
        public string InputValue { get; set; }

        [CheckBox(Title = "Gerekli Alan :", SortNo = 400)]
        public bool IsRequiredField { get; set; }

        /// <summary>
        /// Only DBProperty marks SortNo; unlike the four settings above, it has no editor title.
        /// </summary>
        [DBProperty]
        public int SortNo { get; set; }
    }
}
