using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain
{
    #region 录入参数父类    

    /// <summary>
    /// 录入参数父类
    /// </summary>
    public class GatherAddBillEntity
    {
        /// <summary>
        /// Identifier of the document. It is 64-bit, like BillNumberID on the detail lines, so both
        /// must stay Int64 or ids above the int range are cut off when header and lines are
        /// matched. BillDate is a string while the other times on this class are DateTime, so its
        /// format is not checked by these types.
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 业务员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 业务员名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门代码
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 结算单位代码
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 结算单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 结算方式代码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 结算方式名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 币种代码
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 记账员
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 记账人姓名
        /// </summary>
        public string tallyername { get; set; }

        /// <summary>
        /// 制单时间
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
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 单据金额(原币)
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠金额（原币）
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 优惠单位
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 优惠类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 优惠金额(原币)
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 已核金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已核金额（原币）
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 采购期间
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
        /// 红字原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 业务阶段
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 单据审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 已核对证明
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 年初数据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 初始建账
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 滞纳金形式
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 逾期结算方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 是否已经计算逾期
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 账期(账期组方式下需要该ATID)
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 收付款计划档案ID(账期组方式下需要该ARAPACID)
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 抵消单号
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 抵消日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否发起对账通知
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 往来对账单ID;
        /// </summary>

        public int Reconciliation { get; set; }
        /// <summary>
        /// 单据录入时间（用于修改对账金额时自行计算采购时间）
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 修改审批ID
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 待编辑多账期数据；
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据子表
        /// </summary>
        public List<GatherAddBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 用户自定义数据
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义子表
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件ID集合
        /// </summary>
        public string FileIDList { get; set; }
        public long FromBillNumberId { get; set; }
        public BillType FromBillType { get; set; }
        public int IsAssetInit { get; set; }
    }
    #endregion 录入参数父类

    #region 子参数
    /// <summary>
    /// 子参数
    /// </summary>
    public class GatherAddBillDetailEntity
    {
        /// <summary>
        /// 行标志
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 原始单据编码
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 供应商代码
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 供应商全称
        /// </summary>
        public string FullName { get; set; }

        ///<summary>
        ///已核对证明
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 套号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 子表自动编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 结算方式代码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 结算金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 结算金额(原币)
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 已核金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已核金额(原币)
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 初始已核金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 初始核原币金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 优惠金额(原币)
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
        public int AlertDay { get; set; }

        /// <summary>
        /// Late-fee flag for this line, a bool like IfStopMoney on the header. AlertDay above is a
        /// non-nullable int here but int? on AddebtBillDetailOutputEntity, so a payment term left
        /// out of the input reads as 0. When converting an output line back to input, a null
        /// AlertDay needs an explicit value.
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 草稿明细
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否年初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
    #endregion 子参数

    #region 业务类型一

    /// <summary>
    /// 业务类型一
    /// </summary>
    public class GatherAddBillOutputEntity
    {
        /// <summary>
        /// Returned form of the header. Field names largely follow GatherAddBillEntity, with these
        /// differences: IfAudit is an int, not IfAuditStatus. The poster's name is PosterName, not
        /// tallyername. There is no MultAType or FileIDList. Details are
        /// AddebtBillDetailOutputEntity. Any copy between the two types has to map these by hand,
        /// because matching only by name drops the poster name, and IfAudit changes type on the
        /// way.
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 业务员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 业务员名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门代码
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 结算单位代码
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 结算单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 结算方式代码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 结算方式名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 币种代码
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 记账员
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 记账人姓名
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 制单时间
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
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 单据金额(原币)
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠金额（原币）
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 优惠单位
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 优惠类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 优惠金额(原币)
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 已核金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已核金额（原币）
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 采购期间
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
        /// 红字原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 业务阶段
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 单据审核状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 已核对证明
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 年初数据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 初始建账
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 滞纳金形式
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 逾期结算方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 是否已经计算逾期
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 账期(账期组方式下需要该ATID)
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 收付款计划档案ID(账期组方式下需要该ARAPACID)
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 抵消单号
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 抵消日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否发起对账通知
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 往来对账单ID;
        /// </summary>

        public int Reconciliation { get; set; }
        /// <summary>
        /// 单据录入时间（用于修改对账金额时自行计算采购时间）
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 修改审批ID
        /// </summary>
        public int ModifyAuditBill { get; set; }

         /// <summary>
        /// 单据子表
        /// </summary>
        public List<AddebtBillDetailOutputEntity> Details { get; set; }

        /// <summary>
        /// 用户自定义数据
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义子表
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
    #endregion

    #region 业务类型一子表

    /// <summary>
    /// 业务类型一子表
    /// </summary>
    public class AddebtBillDetailOutputEntity
    {
        /// <summary>
        /// 行标志
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 原始单据编码
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 供应商代码
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 供应商全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string UserCode { get; set; }

        ///<summary>
        ///已核对证明
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 套号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 子表自动编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 结算方式代码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 结算金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 结算金额(原币)
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 已核金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已核金额(原币)
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 初始已核金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 初始核原币金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 优惠金额(原币)
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// Late-fee flag for the returned line. Apart from this class adding UserCode and making
        /// AlertDay nullable, it has the same properties as GatherAddBillDetailEntity. A property
        /// added to one line type should be added to the other, or it is lost when a line is read
        /// back and saved again.
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 草稿明细
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否年初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
    #endregion
}
