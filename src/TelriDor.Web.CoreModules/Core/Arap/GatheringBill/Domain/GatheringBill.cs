using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    //单据主表实体
    public class GatheringBillEntity
    {
        /// <summary>
        /// Carries the header of a receipt voucher together with its account lines, write-off rows
        /// and custom-column data, so the whole voucher travels as one object through validation
        /// and saving.
        /// </summary>
        public GatheringBillEntity()
        {
        }
        /// <summary>
        ///  单据唯一标示
        /// </summary>
        public long BillNumberId { get; set; }
        ///<summary>
        /// 单据日期
        ///</summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据时间（此字段用于记录录入单据的具体时间）
        /// </summary>
        public Nullable<DateTime> BillTime { set; get; }
        ///<summary>
        /// 单据编号
        ///</summary>
        public string BillCode { get; set; }
        ///<summary>
        /// 单据类型
        ///</summary>
        public BillType BillType { get; set; }
        ///<summary>
        /// 往来单位Id
        ///</summary>
        public int BID { get; set; }
        /// <summary>
        /// Display name of the unit in BID; it is held next to the id so callers need not look it
        /// up again.
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 该往来单位所属客户，根据此值，会有相应的统计
        /// </summary>
        public int DealBID { get; set; }
        ///<summary>
        /// 业务员Id
        ///</summary>
        public int EID { get; set; }
        ///<summary>
        /// 部门Id
        ///</summary>
        public int DID { get; set; }
        ///<summary>
        /// 店铺Id
        ///</summary>
        public int SID { get; set; }
        ///<summary>
        /// 核算单位Id
        ///</summary>
        public int CID { get; set; }
        ///<summary>
        /// 汇率
        ///</summary>
        public decimal Rate { get; set; }
        ///<summary>
        /// 制单人Id
        ///</summary>
        public int Maker { get; set; }
        ///<summary>
        /// 修改人Id
        ///</summary>
        public int Reviser { get; set; }
        ///<summary>
        /// 过账人Id
        ///</summary>
        public int Poster { get; set; }
        /// <summary>
        /// Display name belonging to the Reviser id.
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// Display name belonging to the Poster id.
        /// </summary>
        public string PosterName { get; set; }
        ///<summary>
        /// 最后修改日期
        ///</summary>
        public DateTime LastUpdateTime { get; set; }
        ///<summary>
        /// 更新时间
        ///</summary>
        public DateTime CheckTime { get; set; }
        ///<summary>
        /// 过账时间
        ///</summary>
        public DateTime Posttime { get; set; }
        ///<summary>
        /// 折本位币
        ///</summary>
        public decimal TotalMoney { get; set; }
        ///<summary>
        /// 折本币
        ///</summary>
        public decimal NTotalMoney { get; set; }
        ///<summary>
        /// 优惠金额折本位币
        ///</summary>
        public decimal PreferenceMoney { get; set; }
        ///<summary>
        /// 优惠金额折本币
        ///</summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// Accounting period the voucher belongs to.
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// Free-text explanation entered on the voucher header.
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// Header comment, kept apart from Explain.
        /// </summary>
        public string Comment { get; set; }
        ///<summary>
        /// 红冲原因
        ///</summary>
        public string RedReason { get; set; }
        ///<summary>
        /// 是否草稿，1草稿，0非草稿
        ///</summary>
        public bool Draft { get; set; }
        ///<summary>
        /// 审核状态：0无须审核，1已审核，2未审核
        ///</summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 是否期初结存单
        /// </summary>
        public bool IfYearBill { get; set; }
        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 0正常、1预付款满额核销、2预收款满额核销、3挂账、4免收（付）
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 0未核销、1已核销、2部分核销
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 账套Id
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 会计科目-针对多账户制
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 0未转，1已转，2部分转
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 冲销机构往来单位ID
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 冲销机构客户类型 -1：冲销明细、0：单个店铺冲销 1：全部门店的异店兑冲
        /// </summary>
        public int ChargeOffType { get; set; }
        /// <summary>
        /// 冲销本位币金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 冲销本币金额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 已完成金额本位币 
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 已完成金额本币 
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 对账标志  'false'代表未对账 'true'代表已对账
        /// </summary>
        public bool IsCheckAccount { get; set; }
        /// <summary>
        /// 优惠抹零方式 -1.自动计算, 0 不抹零, 1 抹到角, 2 抹到元, 3 抹到十元, 4 抹到百元
        /// </summary>
        public int Reconciliation { get; set; }
        /// <summary>
        /// 是否跳过保存（不加入数据库保存集合中），主要为了兼容组合商品
        /// </summary>
        public bool IfSkipSave { get; set; } = false;
        /// <summary>
        /// 计算时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// 从业务导单时，保存对应的业务类型
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 校验单据编号重复
        /// </summary>
        public bool IsCheckBillCode { get; set; } = true;
        /// <summary>
        /// 是否跳过审核
        /// </summary>
        public bool IfSkipAudit { get; set; } = false;
        //多账户分录集合
        public List<ATypeDetailEntity> MultAType { get; set; }
        //单据明细
        public List<GatheringBillDetailEntity> Details { get; set; }
        //应收商品明细
        public List<CompleteTotalByGoodsEntity> GoodsDetails { get; set; }
        //应收发票明细
        public List<CompleteTotalByBillEntity> BillDetails { get; set; }
        //单据自定义列基础资料
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        //单据自定义列明细数据
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 附件列表
        /// </summary>
        public string FileIDList { get; set; }
        //全部修改 用来判断是否修改了系统盘点锁定的商品，防止表头表体都修改，表体修改多余的商品
        public bool IsAllModify { set; get; }
        /// <summary>
        /// 表体索引
        /// </summary>
        public int CheckIndex { set; get; }

        /// <summary>
        /// Stored as an int rather than a bool, so values other than 0 and 1 may reach it; do not
        /// change the type to bool without checking every place that reads it.
        /// </summary>
        public int IsAssetInit { get; set; }
    }
    //单据明细表
    public class GatheringBillDetailEntity
    {
        /// <summary>
        /// Position of the row in the submitted grid, kept so a validation message can point back
        /// to the row that failed.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据唯一标示
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 账户Id
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// Free-text remark for this account line.
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 更换所属店铺之前的单据表体标识
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 单据内部标示ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 店铺Id
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 会员Id
        /// </summary>
        public int VipID { get; set; }

        /// <summary>
        /// 卡内余额，会员卡账户时，应收金额使用卡内余额和现金输入
        /// </summary>
        public Nullable<decimal> CZYEMoney { get; set; }

        /// <summary>
        ///为应对收款单关联储值销货单 账户本身是“卡账户”，由于应收的“卡内余额”可编辑，应收的时候优先计算余额多的 经营单位层面开启的需求
        /// </summary>
        public Nullable<decimal> BalanceChargeMoney { get; set; }
        /// <summary>
        /// 源单类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 源单Id
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        /// <summary>
        /// 源单单据流水号
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;

        /// <summary>
        /// 本位币金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 序号，按照此值从小到大排序，用来定制所有单据的表格显示列的顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 草稿标志，保存为草稿时，此字段为1，已保存为正式单据时，此字段为0
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否是红字，入库、出库、往来单据红冲时，该字段为1
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string FullName { get; set; }
    }
    //应收商品冲销
    public class CompleteTotalByGoodsEntity
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 对应信息表ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 往来单位对账单/销货单流水号
        /// </summary>
        public long GoodsBillNumberID { get; set; }
        /// <summary>
        /// 收款单流水号
        /// </summary>
        public long MoneyBillNumberID { get; set; }
        /// <summary>
        /// 进出类型
        /// </summary>
        public int InOrOut { get; set; }
        /// <summary>
        /// 已冲数量
        /// </summary>
        public decimal CompleteQTY { get; set; }
        /// <summary>
        /// 未冲数量
        /// </summary>
        public decimal UnCompleteQTY { get; set; }
        /// <summary>
        /// 草稿标志，保存为草稿时，此字段为1，已保存为正式单据时，此字段为0
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 商品Id
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 成本计算方法单据里的无用属性 不用管值
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 关联的往来单据ID销货单或对账单ID
        /// </summary>
        public int GoodsBillID { get; set; }
        /// <summary>
        /// 已冲金额本位币
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 已冲金额本币
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 未冲金额本币
        /// </summary>
        public decimal NUnCompleteTotal { get; set; }
        /// <summary>
        /// 是否是红字，入库、出库、往来单据红冲时，该字段为1
        /// </summary>
        public int RedWord { get; set; }
        //单据类型 0：销货开票，1：销货退货开票，2：其他应收开票
        public int BillType { get; set; }
        //序号
        public int ShowOrder { get; set; }
        //表名
        public string TableName { get; set; }
        /// <summary>
        /// 业务员Id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 单价本位币
        /// </summary>
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// 核算单位Id
        /// </summary>
        public int CID { get; set; }
    }
    //应收冲销额
    public class CompleteTotalByBillEntity
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 往来单位对账单/销货单流水号
        /// </summary>
        public long GoodsBillNumberID { get; set; }
        /// <summary>
        /// 收款单流水号
        /// </summary>
        public long MoneyBillNumberID { get; set; }
        /// <summary>
        /// 本位币核销额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 明细表id
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 草稿标志，保存为草稿时，此字段为1，已保存为正式单据时，此字段为0
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 业务员Id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 本币核销额
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 核销未核额本位币
        /// </summary>
        public decimal NUnCompletetotal { get; set; }
        /// <summary>
        ///关联的往来单据ID
        /// </summary>
        public int GoodsBillID { get; set; }
        /// <summary>
        /// 是否是红字，入库、出库、往来单据红冲时，该字段为1
        /// </summary>
        public int RedWord { get; set; }
        //单据类型 0：应收对账单，2：其他应收开票
        public int BillType { get; set; }
        //序号
        public int ShowOrder { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 核算单位Id
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string DealBName { get; set; }
        //客户优惠券金额
        public decimal Nfppreferencemoney { get; set; }
    }
}
