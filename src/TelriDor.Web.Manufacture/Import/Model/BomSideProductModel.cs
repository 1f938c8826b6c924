using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Import.Model
{
    /// <summary>
    /// 材料/副产品
    /// </summary>
    public class BomSideProductModel: BomSideProductEntity
    {
        /// <summary>
        /// Empty by default; a non-empty value marks this side-product row as failed validation.
        /// </summary>
        public string ErrMsg { get; set; } = "";
        /// <summary>
        /// 副产品编码
        /// </summary>
        public string SideProductCode { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public string SideProductQty { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string SideProductRemark { get; set; }
        /// <summary>
        /// 副产品分摊系数
        /// </summary>
        public string SideProductShareRate { get; set; }
        /// <summary>
        /// Source row number in the import sheet, used when reporting errors.
        /// </summary>
        public int RowId { get; set; }
    }
}
