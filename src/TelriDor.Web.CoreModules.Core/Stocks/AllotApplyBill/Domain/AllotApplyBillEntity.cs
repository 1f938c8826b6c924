using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain
{
    /// <summary>
    /// 调拨申请单实体 表头
    /// </summary>
    public class AllotApplyBillEntity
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
        /// 调入往来单位
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 转入仓库
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 转出仓库
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 往来部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 往来业务员
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public Int32 Maker { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public Int32 Reviser { get; set; }

      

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
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal? TotalQty { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal? TotalMoney { get; set; }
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
        public IfAuditStatus IfAudit { get; set; }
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
        /// 导入状态
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 单据附件Id列表[;相隔]
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        public List<AllotApplyBillDetailEntity> Details { get; set; }

        /// <summary>
        /// Custom-field index record for this bill; the matching field items are carried in
        /// UserDefineDetail below. Being a reference with no initializer, it stays null until set,
        /// so code reading it must allow for null.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义字段项
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 更改审核数量M
        /// </summary>
        public bool IsModifyVerifyMQty { get; set; }
    }


}
