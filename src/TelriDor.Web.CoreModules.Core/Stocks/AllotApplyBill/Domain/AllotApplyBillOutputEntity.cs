using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain
{
    /// <summary>
    /// 调拨申请单输出实体 表头
    /// </summary>
    public class AllotApplyBillOutputEntity
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public Int64 BillNumberId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 到货日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 调出往来单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 调出往来单位
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 交货单位ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 交货单位
        /// </summary>
        public string DealBFullName { get; set; }
        /// <summary>
        /// 调入往来单位ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 调入往来单位
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 转入仓库ID
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 转入仓库
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 转出仓库ID
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 转出仓库
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 往来部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 往来部门
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 往来业务员ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 往来业务员
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public Int32 Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public Int32 Reviser { get; set; }
        /// <summary>
        /// 修改人名称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 录入时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime AuditDate { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public int BillStatus { get; set; }
        /// <summary>
        /// 是否自动生成
        /// </summary>
        public bool IsAutoGenerate { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 是否结案
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 是否被下游单据引用
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        public List<AllotApplyBillDetailOutputEntity> Details { get; set; }

        /// <summary>
        /// 导入状态
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// Same custom-field index as on the saved header entity, so the header can be mapped
        /// across without losing it. It stays null unless filled, so display code should check it
        /// before reading any of its fields.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义字段项
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 更改审核数量
        /// </summary>
        public bool IsModifyVerifyMQty { get; set; }
    }

}
