using TelriDor;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Entitys
{
    /// <summary>
    /// Header of a bill of materials. The date fields default to the moment the object is built, so
    /// a new instance never carries a null or empty date.
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey =true)]
    public class Bas_BomIndex_Entity : IEntity
    {
        public DateTime BillDate { get; set; } = DateTime.Now;

        public DateTime CreateDate { get; set; } = DateTime.Now;

        public DateTime LastUpdateTime { get; set; } = DateTime.Now;

        public DateTime AuditTime { get; set; } = DateTime.Now;

        public DateTime BillTime { get; set; } = DateTime.Now;

        public Bas_BomIndex_Entity()
        {
        }

        /// <summary>
        /// 物料清单标识 
        /// </summary>
        public int BomID { get; set; }

        /// <summary>
        /// BOM代码 
        /// </summary>
        public string BomCode { get; set; }

        /// <summary>
        /// BOM名称 
        /// </summary>
        public string BomName { get; set; }

        /// <summary>
        /// BOM类型标识 
        /// </summary>
        public int BomTypeID { get; set; }

        /// <summary>
        /// 父级标识 
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 产品标识 
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 基本数量 
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// BOM版本号 
        /// </summary>
        public string BomVersion { get; set; }

        /// <summary>
        /// Backing field for FixedTime. It always holds a value rounded to 4 decimals.
        /// </summary>
        private decimal _fixedTime;

        /// <summary>
        /// 工时
        /// </summary>
        public decimal FixedTime { get { return _fixedTime; } set { _fixedTime = Math.Round(value, 4); } }

        /// <summary>
        /// 备注 
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明 
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 制单人 
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人 
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核人 
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 是否审核 
        /// </summary>
        public bool IfAudit { get; set; }

        public int ItemID { get; set; }
    }
}
