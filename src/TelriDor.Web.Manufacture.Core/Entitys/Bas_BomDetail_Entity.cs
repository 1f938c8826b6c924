using TelriDor;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Entitys
{
    /// <summary>
    /// One component row of a bill of materials, belonging to BomID. The EntityClass attribute
    /// makes its keys lower case when it is serialized for the web layer.
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class Bas_BomDetail_Entity : IEntity
    {
       
        /// <summary>
        /// 资料标识
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 物料清单ID
        /// </summary>
        public int BomID { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 基本数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 损耗百分比
        /// </summary>
        public decimal LossRate { get; set; }

        /// <summary>
        /// 需求数量
        /// </summary>
        public decimal RequireQty { get; set; }

        /// <summary>
        /// Product this row sits under.
        /// </summary>
        public int ParPID { get; set; }
    }
}
