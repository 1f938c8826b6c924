using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.Dtos
{
    /// <summary>
    /// Carries an edited customer or supplier record; it mirrors the creation DTO field for field,
    /// so a field added to one usually belongs in the other.
    /// </summary>
    public class BtypeModifycationDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Typeid
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// Parid
        /// </summary>
        public string ParId { get; set; }
        /// <summary>
        /// UserCode
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// FullName
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 销售扣
        /// </summary>
        public decimal SaleZekou { get; set; }
        /// <summary>
        /// 购入扣
        /// </summary>
        public decimal BuyZekou { get; set; }
        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// CId
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 价格追踪
        /// </summary>
        public int PriceTrackEnable { get; set; }
        /// <summary>
        /// Holds price data as a string rather than a number.
        /// </summary>
        public string Price { get; set; }
        /// <summary>
        /// 分级价
        /// </summary>
        public string Buyprice { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int DenominatedId { get; set; }
        /// <summary>
        /// 是否承运商
        /// </summary>
        public int IsCarrier { get; set; }
        /// <summary>
        /// ArId
        /// </summary>
        public int ArID { get; set; }
        /// <summary>
        /// TelAndAddress
        /// </summary>
        public string TelAndAddress { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }
        /// <summary>
        /// 税号
        /// </summary>
        public string TaxNumber { get; set; }
        /// <summary>
        /// 银行及账号
        /// </summary>
        public string BankAndAcount { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// 电话1
        /// </summary>
        public string Tel1 { get; set; }
        /// <summary>
        /// 电话2
        /// </summary>
        public string Tel2 { get; set; }
        /// <summary>
        /// 电话3
        /// </summary>
        public string Tel3 { get; set; }
        /// <summary>
        /// 传真
        /// </summary>
        public string Fax { get; set; }
        /// <summary>
        /// www
        /// </summary>
        public string WWW { get; set; }
        /// <summary>
        /// 开户行
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// 银行账号名
        /// </summary>
        public string BankName { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        ///  应收信用额度天数
        /// </summary>
        public int ARLimitTime { get; set; }
        /// <summary>
        /// 供应商信用额度天数
        /// </summary>
        public int paymentLTime { get; set; }
        /// <summary>
        /// 沉淀天数
        /// </summary>
        public int cqdays { get; set; }
        /// <summary>
        /// 收款每月几号
        /// </summary>
        public int chkskmonthday { get; set; }
        //结算日--收款
        public int skmonthday { get; set; }
        /// <summary>
        /// 付款每月几号
        /// </summary>
        public int chkfkmonthday { get; set; }
        //结算日--付款
        public int fkmonthday { get; set; }
        /// <summary>
        /// 应收对账天数间隔
        /// </summary>
        public int dzdays { get; set; }
        /// <summary>
        /// 应收预警间隔
        /// </summary>
        public int dzwarningdays { get; set; }
        /// <summary>
        /// Switches for the credit day limits, paired with ARLimitTime and paymentLTime.
        /// </summary>
        public int ckarlimittime { get; set; }
        public int ckpaymentltime { get; set; }
        /// <summary>
        /// //供应商沉淀天数
        /// </summary>
        public int fkcqdays { get; set; }
        /// <summary>
        /// //供应商对账预警间隔
        /// </summary>
        public int fkdzdays { get; set; }
        /// <summary>
        /// Supplier-side counterpart of dzwarningdays.
        /// </summary>
        public int fkdzwarningdays { get; set; }
        /// <summary>
        /// //上次采购入库日期
        /// </summary>
        public DateTime ltbuyinsday { get; set; }
        /// <summary>
        /// //上次采购订单日期
        /// </summary>
        public DateTime ltbuyorderday { get; set; }
        /// <summary>
        /// //供应商退货日期
        /// </summary>
        public DateTime ltbuyrtday { get; set; }
        /// <summary>
        /// //上次销售发货日期
        /// </summary>
        public DateTime ltsaleoutsday { get; set; }
        /// <summary>
        /// //上次销售订单日期
        /// </summary>
        public DateTime ltsaleorderday { get; set; }
        /// <summary>
        /// //客户退货日期
        /// </summary>
        public DateTime ltsalertday { get; set; }
        /// <summary>
        /// 信用额度
        /// </summary>
        public int arlimit { get; set; }
        /// <summary>
        /// 联系人列表
        /// </summary>
        public List<LinkManDetail> linkmandetails { get; set; }
        /// <summary>
        /// Custom field values for the record being changed.
        /// </summary>
        public CustomValueDto CustomData { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
        /// <summary>
        /// 款套Id
        /// </summary>
        public int Eid { get; set; } = SessionManager.EID;
    }
}
