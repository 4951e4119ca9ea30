using Esnek.BLL.Utils;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Esnek.BLL
{
    /// <summary>
    /// Hem sistem hem de kullanıcı kriterlerine göre çalışan bir UI Factory Output kontrol. Veri tabanındaki bazı alanları esnek bir kodla doldurabilmek için taban sınıf.
    /// </summary>
    public abstract class SharedControlFactoryOutputBase : Control, ISharedControlFactoryOutput, IDatabaseMappedPropertyOwner
    {
        public SharedControlFactoryOutputBase()
        {
            // Database-mapped properties are bound as soon as the control is constructed, before
            // any page lifecycle event runs.
            this.DataBindDatabaseMappedProperties(this);
        }

        public SharedControlFactoryOutputBase(object item)
        {
            // The item argument is not used; this overload binds the same way as the parameterless
            // one.
            this.DataBindDatabaseMappedProperties(this);
        }

        public abstract bool Deleted
        {
            get;
            set;
        }
    }
}
