/*
 * Import model for a BOM header that adds a production code and a parent item code to
 * BomIndexEntity.
 */
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Import.Model
{
    /// <summary>
    /// 物料表
    /// </summary>
    public class BomIndexModel: BomIndexEntity
    {
        public string ProductionCode { get; set; }
        /// <summary>
        /// 父编码
        /// </summary>
        public string ItemCode { get; set; }
    }
}
