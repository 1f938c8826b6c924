using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    /// <summary>
    /// bom详情副产品输入参数
    /// </summary>
    [Serializable]
    public class BomSideProductInPutDto
    {
        /// <value>The NFZ row index.</value>
        public int __RowIndex { get; set; }

        /// <summary>
        /// Long identifier; the output DTO returns it as int.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// bomId
        /// </summary>
        /// <value>The bom identifier.</value>
        public int BomId { get; set; }
        /// <summary>
        /// 副产品Id
        /// </summary>
        /// <value>The p identifier.</value>
        public int PID { get; set; }

        /// <summary>
        /// 副产品名称
        /// </summary>
        /// <value>The name of the full.</value>
        public string FullName { get; set; }
        /// <summary>
        /// 副产品数量
        /// </summary>
        /// <value>The qty.</value>
        public decimal Qty
        {
            get; set;
        }
        /// <summary>
        /// 联副产品比例
        /// </summary>
        /// <value>The share rate.</value>
        public decimal ShareRate
        {
            // Expected to add up, with the other side products, to ShareRateTotal.
            get; set;
        }
        /// <summary>
        /// 常规排序
        /// </summary>
        /// <value>The show order.</value>
        public int ShowOrder
        {
            get; set;
        }
        /// <summary>
        /// 备注
        /// </summary>
        /// <value>The remarks.</value>
        public string Remarks
        {
            get; set;
        }
    }
}
