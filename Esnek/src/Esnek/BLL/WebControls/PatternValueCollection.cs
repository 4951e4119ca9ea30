/*
 * Defines a fixed list of sort options as a configuration element collection. The constructor
 * seeds seventeen PatternValueElement entries, each built from three strings and a true flag. The
 * configuration system calls CreateNewElement to get a blank element for each entry it reads, and
 * GetElementKey to index entries by Name. GetElementName returns the same key through a static
 * helper.
 */
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Runtime.CompilerServices;

namespace Esnek.BLL.WebControls
{
    public class PatternValueCollection : ConfigurationElementCollection
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
		public PatternValueCollection()
        {
				// The first string is ASC or DESC in every entry except the last one.
				BaseAdd(new PatternValueElement("DESC", "Daha Büyükten Küçüğe (Z-S)", "", true));
				BaseAdd(new PatternValueElement("ASC", "İsme göre A'dan Z'ye", "first_letter", true));
				BaseAdd(new PatternValueElement("DESC", "İsme göre Z'den A'ya", "last_letter", true));
				BaseAdd(new PatternValueElement("DESC", "Son oluşturulma tarihine göre (Önce yeniler).", "max_date_added", true));
				BaseAdd(new PatternValueElement("ASC", "Sayıya göre: Küçükten Büyüğe", "active_count_and_total", true));
				BaseAdd(new PatternValueElement("DESC", "Sayıya göre: Büyükten Küçüğe", "active_count_total_desc", true));
				BaseAdd(new PatternValueElement("DESC", "Daha Büyükten Küçüğe (99-0).", "pattern_integer_desc", true));
				BaseAdd(new PatternValueElement("DESC", "Fiyata göre Büyükten Küçüğe", "default_price_desc", true));
				BaseAdd(new PatternValueElement("DESC", "Yayınlanma tarihine göre (Önce yeniler).", "MAX_PUBLISH_TIME", true));
				BaseAdd(new PatternValueElement("ASC", "Fiyata göre Küçükten Büyüğe", "min_default_price", true));
				BaseAdd(new PatternValueElement("DESC", "Markaya göre Büyükten Küçüğe (Z-A)", "brand_desc", true));
				BaseAdd(new PatternValueElement("ASC", "Modele göre Küçükten Büyüğe (A-Z)", "pattern", true));
				BaseAdd(new PatternValueElement("DESC", "Modele göre Büyükten Küçüğe (Z-A)", "pattern_desc", true));
				BaseAdd(new PatternValueElement("ASC", "Markaya göre Küçükten Büyüğe (A-Z)", "brand", true));
				BaseAdd(new PatternValueElement("ASC", "Daha Fazla Stok Olan", "active_count", true));
				BaseAdd(new PatternValueElement("DESC", "Toplam / Aktif Stok Oranı", "total_count", true));
				// This entry uses the same text for its first two arguments and passes an empty
				// third argument, as the first entry does.
				BaseAdd(new PatternValueElement("Bizim Sıra", "Bizim Sıra", "", true));
		}
        
        [MethodImpl(MethodImplOptions.NoInlining)]
protected override ConfigurationElement CreateNewElement()
        {
            return new PatternValueElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PatternValueElement)element).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetElementName(object element)
        {
            return ((PatternValueElement)element).Name;
		}
    }
}
