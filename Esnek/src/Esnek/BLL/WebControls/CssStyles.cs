/*
 * Holds a required CSS style name and value, shown name first by SortNo, and can be constructed
 * from a DataRow passed to the base class.
 */
using System.Data;
namespace Esnek.BLL
{
   public class CssStyles : ControlFactoryOutputBase
   {
      public CssStyles()
      {
      }
      public CssStyles(DataRow CustomProperty) : base(CustomProperty)
      {
      }
      [TitledTextBox(Title = "Stil Adı :", IsRequired = true, SortNo = 100)]
      public string StyleName { get; set; }
      [TitledTextBox(Title = "Değer :", IsRequired = true, SortNo = 200)]
      public string StyleValue { get; set; }
   }
}
