/*
 * Boxes any value; ToString throws if Value is null.
 */
namespace Esnek.BLL.WebControls
{
	public class GenericProperty
	{
	 public object Value;
	
	 public GenericProperty(object value)
		{
			Value = value;
		}
	 public override string ToString()
	 {
		return Value.ToString();
	 }
	}

}
