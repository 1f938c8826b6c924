using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee.Entity
{
    //分包费                                                                                               
    /// <summary>                                                                                           
    ///     分包费表体实体                              
    /// </summary>
    public class SubcontractShareFeeBillEntity
    {
        /// <summary>
        /// A share line belongs to the bill named by BillNumberId and BillType, and is read into
        /// the index entity's Details list.
        /// </summary>
        public long BillNumberId { get; set; }
        public int BillType { get; set; }
        public int Id { get; set; }
        public int Aid { get; set; }
        public int Pid { get; set; }
        /// <summary>
        /// The Receive fields name the receipt bill and line that this share of fees is charged to,
        /// by bill number, bill type and line id.
        /// </summary>
        public long ReceiveBillNumberId { get; set; }
        public int ReceiveBillType { get; set; }
        public long ReceiveBillId { get; set; }
        /// <summary>
        /// Qty is the received quantity the share is spread over, not a quantity of fees.
        /// </summary>
        public Decimal Qty { get; set; }
        /// <summary>
        /// ProcessingCosts and OtherFee are in bill currency, and the N-prefixed fields below hold
        /// the same amounts in base currency.
        /// </summary>
        public Decimal ProcessingCosts { get; set; }
        public Decimal OtherFee { get; set; }
        public Decimal NProcessingCosts { get; set; }
        public Decimal NOtherFee { get; set; }
        /// <summary>
        /// Fee and NFee sit beside the processing and other fee fields as their combined amount for
        /// this line, in bill and base currency.
        /// </summary>
        public Decimal Fee { get; set; }
        public Decimal NFee { get; set; }
        public string Remarks { get; set; }
        public int Sid { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// RedWord marks the line as a red or blue entry and should match the RedWord of the owning
        /// bill.
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// ShowOrder gives the display order of lines inside one bill.
        /// </summary>
        public int ShowOrder { get; set; } 
    }

    /// <summary>                                                                                           
    ///     分包费索引实体                              
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractShareFeeIndex", "")]
    public class SubcontractShareFeeIndexEntity : IBillIndexEntity
    {
        /// <summary>
        /// The parameterless constructor lets the ORM and serializer build instances, and it leaves
        /// the detail lists null until they are loaded.
        /// </summary>
        public SubcontractShareFeeIndexEntity()
        {
        }

        /// <summary>
        /// 单据号码
        /// </summary>        		
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型   单据类型
        /// </summary>        		
        public int BillType { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>        		
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>        		
        public string BillCode { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>        		
        public int BID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>        		
        public int DealBID { get; set; }

        /// <summary>
        /// 生产部门
        /// </summary>        		
        public int SID { get; set; }

        /// <summary>
        /// 单据部门
        /// </summary>        		
        public int DID { get; set; }

        /// <summary>
        /// 币种
        /// </summary>        		
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>        		
        public decimal Rate { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>        		
        public int EID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>        		
        public string Explain { get; set; }

        /// <summary>
        /// 注释
        /// </summary>        		
        public string Comment { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>        		
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 是否审核
        /// </summary>        		
        public int IfAudit { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>        		
        public int ImportType { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>        		
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>        		
        public int Maker { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>        		
        public int Reviser { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>        		
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>        		
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>        		
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>        		
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>        		
        public int Poster { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>        		
        public bool Draft { get; set; }

        /// <summary>
        /// 金额
        /// </summary>        		
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本位币金额
        /// </summary>        		
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 期间
        /// </summary>        		
        public int Period { get; set; }

        /// <summary>
        /// 年度单据
        /// </summary>        		
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 期初单据
        /// </summary>        		
        public bool IsIni { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>        		
        public int RedWord { get; set; }

        /// <summary>
        /// 收支总额
        /// </summary>        		
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 本位币收支总额
        /// </summary>        		
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 多账户
        /// </summary>        		
        public int IfMulAccount { get; set; }

        /// <summary>
        /// 账户
        /// </summary>        		
        public int AID { get; set; }

        /// <summary>
        /// 结算标识
        /// </summary>        		
        public int SettleState { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>        		
        public int SettleStyle { get; set; }

        /// <summary>
        /// 核销金额
        /// </summary>        		
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 本位币核销金额
        /// </summary>        		
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 期初核销金额
        /// </summary>        		
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 本位币期初核销
        /// </summary>        		
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>        		
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 本位币优惠金额
        /// </summary>        		
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 提前天数
        /// </summary>        		
        public int AlertDay { get; set; }

        /// <summary>
        /// 对账
        /// </summary>        		
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 对账标识
        /// </summary>        		
        public int Reconciliation { get; set; }

        /// <summary>
        /// 审核后修改过
        /// </summary>        		
        public bool IsRevisedAfterChecked { get; set; }

        /// <summary>
        /// 附加标识
        /// </summary>        		
        public bool IsAppended { get; set; }

        /// <summary>
        /// 生产班组
        /// </summary>        		
        public int TeamNo { get; set; }

        /// <summary>
        /// 财务复核
        /// </summary>        		
        public bool FinanceReview { get; set; }

        /// <summary>
        /// 财务复核人
        /// </summary>        		
        public int FinancialAuditor { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>        		
        public string RedReason { get; set; }

        /// <summary>
        /// 明细表
        /// </summary>
        [IgnoreColumn]
        public List<SubcontractShareFeeBillEntity> Details { get; set; }

        /// <summary>
        /// Fee lines are kept apart from the share lines in Details, and like them they carry
        /// IgnoreColumn, so they must be loaded and saved as rows of their own.
        /// </summary>
        [IgnoreColumn]
        public List<SubcontractFeeBillEntity> FeeDetails { get; set; }

        /// <summary>
        /// 自定义项表
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义项明策表
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 是否修改标识（启用后强制不能修改）
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; }

        /// <summary>
        /// 是否异常单据修改标识（在异常执行节点组件中清除缓存赋值）
        /// </summary>
        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; }
    }
}
