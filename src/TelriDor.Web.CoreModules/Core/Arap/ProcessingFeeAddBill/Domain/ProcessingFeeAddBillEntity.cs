using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain
{
    /// <summary>
    /// Header record for a processing-fee payable bill as received on save; the region names the
    /// AddebtBill table, and Details and the user-defined lists ride along with it.
    /// </summary>
    public class ProcessingFeeAddBillEntity
    {
        #region AddebtBill表
        /// <summary>
        /// 单据编码
        /// </summary>                       
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>                       
        public string BillDate { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>                       
        public string BillCode { get; set; }


        /// <summary>
        /// Bill type; the same value is carried again on each detail row.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// BID, EID and DID each pair an Int32 id with the display name that follows it.
        /// </summary>
        public Int32 BID { get; set; }
        /// <summary>
        /// Display name for BID, kept next to the id so it need not be looked up again.
        /// </summary>
        public string BFullName { get; set; }


        /// <summary>
        /// EID pairs with EFullName; the id is what gets stored and the name is for display.
        /// </summary>
        public Int32 EID { get; set; }
        public string EFullName { get; set; }


        /// <summary>
        /// DID pairs with DFullName in the same way as BID and EID.
        /// </summary>
        public Int32 DID { get; set; }
        public string DFullName { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public Int32 DealBID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>                       
        public Int32 SID { get; set; }


        /// <summary>
        /// Display name for SID, the branch id above.
        /// </summary>
        public string SFullName { get; set; }


        /// <summary>
        /// 币种
        /// </summary>                       
        public Int32 CID { get; set; }


        /// <summary>
        /// Display name for CID, the currency id above.
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 单据汇率
        /// </summary>                       
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>                       
        public Int32 Maker { get; set; }


        /// <summary>
        /// Display name for Maker; the name is lower case, unlike ReviserName and PosterName.
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>                       
        public Int32 Reviser { get; set; }


        /// <summary>
        /// Id of the user who posted the bill; PosterName holds its display name.
        /// </summary>
        public Int32 Poster { get; set; }


        /// <summary>
        /// Display name for Reviser.
        /// </summary>
        public string ReviserName { get; set; }


        /// <summary>
        /// Display name for Poster.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 制单时间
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
        /// 过账时间
        /// </summary>                       
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>                       
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// N币单据金额
        /// </summary>                       
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 购货折扣额
        /// </summary>                       
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 购货N币折扣额
        /// </summary>                       
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 坏账注销单位
        /// </summary>                       
        public Int32 ChargeOffBID { get; set; }

        /// <summary>
        /// 注销类型
        /// </summary>                       
        public Int32 ChargeOffType { get; set; }
        /// <summary>
        /// 注销金额
        /// </summary>                       
        public decimal ChargeOffTotal { get; set; }


        /// <summary>
        /// N币注销金额
        /// </summary>                       
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 已核销金额
        /// </summary>                       
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已核销N币金额
        /// </summary>                       
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 账龄天数
        /// </summary>                       
        public Int32 Period { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>                       
        public string Explain { get; set; }

        /// <summary>
        /// 摘要2
        /// </summary>                       
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>                       
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>                       
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>                       
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 单据性质
        /// </summary>                       
        public Int32 RedWord { get; set; }


        /// <summary>
        /// Flag kept with the bill next to IsIni; no code shown here reads it.
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>   
        public bool IsIni { get; set; }

        /// <summary>
        /// 中止标志
        /// </summary>                       
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>                       
        public Int32 SettleStyle { get; set; }

        /// <summary>
        /// 是否核销完全
        /// </summary>                       
        public Int32 SettleState { get; set; }

        /// <summary>
        /// 导入方式
        /// </summary>                       
        public Int32 ImportType { get; set; }

        /// <summary>
        /// 科目标识
        /// </summary>                       
        public Int32 ATID { get; set; }

        /// <summary>
        /// 明细科目
        /// </summary>                       
        public Int32 ARAPACID { get; set; }

        /// <summary>
        /// 是否已自动核销
        /// </summary>                       
        public Int32 WriteOff { get; set; }

        /// <summary>
        /// 已核销时间
        /// </summary>                       
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否已标识勾对标记
        /// </summary>                       
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 是否与总账对账期末标记
        /// </summary>                       
        public Int32 Reconciliation { get; set; }

        /// <summary>
        /// 单据时点
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// Int counter or flag for modify-audit handling; it sits apart from the per-row
        /// BillDetailState.
        /// </summary>
        public int ModifyAuditBill { get; set; }
        #endregion

        /// <summary>
        /// 具有相同往来单位相同科目的单据
        /// 必须都具有辅助项，且辅助项个数相同
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Bill lines in screen order; each line carries its own __RowIndex.
        /// </summary>
        public List<ProcessingFeeAddBillDetailEntity> Details { get; set; }

        #region 自定义

        /// <summary>
        /// 单据头的自定义项
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单据行的自定义项
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// File ids attached to the bill, kept as one string; the input record has this field but
        /// the output view does not.
        /// </summary>
        public string FileIDList { get; set; }
        #endregion
    }

    /// <summary>
    /// One line of the fee bill; fields follow the AddebtBillDetail table, plus __RowIndex to map
    /// errors back to the grid row.
    /// </summary>
    public class ProcessingFeeAddBillDetailEntity
    {
        /// <summary>
        /// 数据行对应界面列表上的行（从0开始）
        /// </summary>
        public int __RowIndex { get; set; }

        #region AddebtBillDetail 表
        /// <summary>
        /// 单据编码
        /// </summary>                       
        public long BillNumberID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>                       
        public string Remarks { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>                       
        public Int32 BID { get; set; }
        /// <summary>
        /// 人员姓名
        /// </summary>      
        public string FullName { get; set; }
        /// <summary>
        /// 人员编码
        /// </summary>      
        public string UserCode { get; set; }

        /// <summary>
        /// 单据性质
        /// </summary>                       
        public Int32 RedWord { get; set; }

        /// <summary>
        /// 批量编码
        /// </summary>                       
        public Int32 TeamNo { get; set; }

        /// <summary>
        /// 订单标识
        /// </summary>                       
        public Int32 ID { get; set; }

        /// <summary>
        /// 订单分支机构
        /// </summary>                       
        public Int32 SID { get; set; }

        /// <summary>
        /// 业务金额
        /// </summary>                       
        public decimal Total { get; set; }

        /// <summary>
        /// 外币金额
        /// </summary>                       
        public decimal NTotal { get; set; }

        /// <summary>
        /// 已核销金额
        /// </summary>                       
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 外币金额核销
        /// </summary>                       
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// IniCompleteTotal
        /// </summary>                       
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// IniNCompleteTotal
        /// </summary>                       
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 坏账注销
        /// </summary>                       
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 外币坏账注销
        /// </summary>                       
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 显示排序
        /// </summary>                       
        public Int32 ShowOrder { get; set; }

        /// <summary>
        /// Non-nullable here, while the output detail uses int?; a missing value arrives as 0 on
        /// input.
        /// </summary>
        public Int32 AlertDay { get; set; }

        /// <summary>
        /// Stop flag kept for each line as well as on the header.
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// Draft and IsIni repeat the header flags on every line.
        /// </summary>
        public bool Draft { get; set; }
        public bool IsIni { get; set; }

        /// <summary>
        /// Bill type repeated on the line.
        /// </summary>
        public BillType BillType { get; set; }

        #endregion

        /// <summary>
        /// Per-line state used for modify-audit handling; its type is shared with other bills.
        /// </summary>
        public TelriDor.Web.CoreModules.Core.Common.Entities.ModifyAuditBillDetailState BillDetailState { get; set; }
    }

}
