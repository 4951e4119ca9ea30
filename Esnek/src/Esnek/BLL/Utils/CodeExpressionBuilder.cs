using System.Web.Compilation;
using System.CodeDom;
using System.Web.UI;

namespace Esnek.BLL.Utils {
    /// <summary>
    /// 'Code:' prefix'i ile tanımlanmış herhangi bir bilgiyi bir ifadeye çeviriyor. Bilgilerin doğru halde olmasını sağlıyacak güvenlik mekanizmaları var değil,
    /// bu kodun kullanımı tehlike arz edebilir.
    /// </summary>
    [ExpressionPrefix("Code")]
    public class CodeExpressionBuilder : ExpressionBuilder {
        /// <summary>
        /// Property'ye yerleştirilen kodu doğrudan ifadeye çeviriyor.
        /// </summary>
        /// <param name="entry">İfade bilgisi, Expression özelliği string bilgiyi içeriyor.</param>
        /// <param name="parsedData">Kullanılmıyor</param>
        /// <param name="context">Kullanılmıyor</param>
        /// <returns>Ayrıştırılmış bilginin dönüşü.</returns>
        public override CodeExpression GetCodeExpression(BoundPropertyEntry entry, object parsedData, ExpressionBuilderContext context) {
            // The expression text from the markup is emitted verbatim as source code, so it must
            // be a valid expression in the page language and is compiled with no checking.
            CodeExpression expr = new CodeSnippetExpression(entry.Expression);
            return expr;
        }
    }
}
