/*
 * Decides whether a bill prints product images: true only when its bill type's GetDetailTable
 * gives a non-empty name.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Print
{
    public partial class ImagePrintProvider
    {
        /// <summary>
        /// 单据是否打印商品图片：有明细表(商品行)的单据类型才打印
        /// </summary>
        private static bool LoadImage(BillType billType)
        {
            return !string.IsNullOrEmpty(billType.GetDetailTable());
        }
    }
}
