using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
    /// <summary>
    /// 自制任务单主表实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeOrderIndex", "")]
    public class Bill_SelfMadeTaskOrderIndex_Entity : IEntity, IModel
    {
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { set; get; } = DateTime.Now;
        /// <summary>
        /// 停产原因
        /// </summary>
        public string StopReason { set; get; } = "";
        /// <summary>
        /// 导入类型(-999按手工录入保存，订单生成-999，直接生成)
        /// </summary>
        public int ImportType { set; get; } = -999;
        /// <summary>
        /// 开始/结束时间标识
        /// </summary>
        public DateTime BillTime { set; get; } = DateTime.Now;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { set; get; } = DateTime.Now;
        /// <summary>
        /// 自制品类型（1业务版、2财务版）
        /// </summary>
        public int SelfMadeType { set; get; } = 1;
        /// <summary>
        /// 客户单号
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { set; get; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { set; get; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { set; get; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { set; get; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public int EID { set; get; }
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { set; get; }
        /// <summary>
        /// 停产
        /// </summary>
        public bool IsStop { set; get; }
        /// <summary>
        /// 是否提取最后一次用量
        /// </summary>
        public int IfGetLastMatr { set; get; }
        /// <summary>
        /// 完工
        /// </summary>
        public bool IsDone { set; get; }
        /// <summary>
        /// These two flags carry no IgnoreColumn attribute, so the mapper treats them as columns of
        /// Bill_SelfMadeOrderIndex and they are read and written with the rest of the header.
        /// Renaming either one will break that mapping.
        /// </summary>
        public bool IsReceive { set; get; }
        /// <summary>
        /// Flag marking whether the bill has been referenced; it is stored with the header like
        /// IsReceive.
        /// </summary>
        public bool IsBillRefer { set; get; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { set; get; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { set; get; }
        /// <summary>
        /// 审核标识
        /// </summary>
        [IgnoreColumn]
        public int IfAudit { set; get; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { set; get; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { set; get; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { set; get; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { set; get; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { set; get; }
        /// <summary>
        /// 明细数据
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeTaskBill_Entity> Details { set; get; }
        /// <summary>
        /// 产品数据
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeTaskBill_Product_Entity> Products { set; get; }
        /// <summary>
        /// 工序流程数据
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeTaskBill_ProcedureFlow_Entity> Procedure { set; get; }
        /// <summary>
        /// 自定义数据
        /// </summary>
        [IgnoreColumn]
        public BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { set; get; }
        /// <summary>
        /// This property is skipped by the mapper, like Details, Products and Procedure. It holds
        /// the user-defined detail rows that belong to the bill, and those rows are saved
        /// separately from the header table. Removing IgnoreColumn would make the mapper look for a
        /// column that does not exist.
        /// </summary>
        [IgnoreColumn]
        public List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { set; get; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { set; get; }
        /// <summary>
        /// 是否是母任务
        /// </summary>
        public bool IsMain { set; get; }
    }
}
