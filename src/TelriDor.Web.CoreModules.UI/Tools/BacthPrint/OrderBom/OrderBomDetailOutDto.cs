using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom
{
    /// <summary>
    /// A material line of a production order BOM, serialized with lower-case keys. Pid points to
    /// the parent item of this line within the same BomId.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class OrderBomDetailOutDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 层级
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// BOM单ID
        /// </summary>
        public int BomId { get; set; }
        /// <summary>
        /// 父件ID
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 是否计算损耗范围内
        /// </summary>
        public bool IfLossRange { get; set; }
        /// <summary>
        /// 损耗率
        /// </summary>
        public decimal? LossRate { get; set; }
        /// <summary>
        /// 需求数量
        /// </summary>
        public decimal? RequireQty { get; set; }
        /// <summary>
        /// 原始物料父件明细ID
        /// </summary>
        public long ParDetailID { get; set; }
        /// <summary>
        /// 明细ID
        /// </summary>
        public long DetailID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 工序编码
        /// </summary>
        public string procedureusercode { get; set; }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string procedurefullname { get; set; }
        /// <summary>
        /// ProcedureId
        /// </summary>
        public int procedureid { get; set; }
    }
}
