using Galbenia.AutoMappers;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    /// <summary>BomDetail 创建或者编辑 bom 物料时  用的输入DTO参数</summary>
    [Serializable]
    [CreateMapTo(typeof(BomDetailEntity))]
    public class BomDetailInPutDto
    {

        /// <value>The NFZ row index.</value>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Zero or a new id marks a row not yet saved; long, unlike the int id in the output DTO.
        /// </summary>
        public long Id { get; set; }
        /// <summary>物料样式Id</summary>
        /// <value>The bom identifier.</value>
        public int BomId
        {
            get; set;
        }
        /// <summary>联产品态样的Bomid。</summary>
        /// <value>The bom identifier.</value>
        public int PIdBomId
        {
            get;
            set;
        }
        /// <summary>物料Id</summary>
        /// <value>The p identifier.</value>
        public int PId
        {
            get;
            set;
        }
        /// <summary>
        /// 物料名称
        /// </summary>
        /// <value>The name of the full.</value>
        public string FullName { get; set; }
        /// <value>The procedure identifier.</value>
        public int ProcedureID { get; set; }
        /// <value>The name of the procedure full.</value>
        public string ProcedureFullName { get; set; }

        /// <value>The qty.</value>
        public decimal Qty
        {
            get; set;
        }
        /// <value>The loss rate.</value>
        public decimal LossRate
        {
            // Used when IfLossRange is off; otherwise DetailRangeList holds the rates.
            get; set;
        }
        /// <value>The require qty.</value>
        public decimal RequireQty
        {
            get; set;
        }
        /// <value>The par p identifier.</value>
        public int ParPId
        {
            get; set;
        }


        /// <summary>常规排序</summary>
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

        /// <summary>
        /// 是否区间损耗
        /// </summary>
        public int IfLossRange { set; get; }

        /// <value>The detail range list.</value>
        public List<BomDetailRangeLossInPutDto> DetailRangeList { get; set; }

    }
}
