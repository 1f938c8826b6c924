using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill
{
    /// <summary>
    /// 订单查询Dto
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OrderBillQueryParamsDto : IDto, IModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType OrderBillType { get; set; }
        /// <summary>
        /// 订单Id
        /// </summary>
        public List<long> BillNumberId { get; set; }

    }

    /// <summary>
    /// 资金单据读取订单 单据表头实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MoneyBill_LoadOrderIndex : IBillUserDefineIndexAgreeOn
    {
        /// <summary>
        /// Lines loaded from the orders; this is a field, not a property, unlike the other members.
        /// </summary>
        public List<MoneyBill_LoadOrderDetails> Details;

        #region ==============多类型自定义1至32==============

        /// <summary>
        /// HUHUDIY1
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// HUHUDIY2
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// HUHUDIY3
        /// </summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// HUHUDIY4
        /// </summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// HUHUDIY5
        /// </summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>
        /// HUHUDIY6
        /// </summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// HUHUDIY7
        /// </summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        /// HUHUDIY8
        /// </summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        /// HUHUDIY9
        /// </summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// HUHUDIY10
        /// </summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>
        /// HUHUDIY11
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// HUHUDIY12
        /// </summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// HUHUDIY13
        /// </summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// HUHUDIY14
        /// </summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// HUHUDIY15
        /// </summary>
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// HUHUDIY16
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// HUHUDIY17
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// HUHUDIY18
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// HUHUDIY19
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// HUHUDIY20
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// HUHUDIY21
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// HUHUDIY22
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// HUHUDIY23
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// HUHUDIY24
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// HUHUDIY25
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// HUHUDIY26
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// HUHUDIY27
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// HUHUDIY28
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// HUHUDIY29
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// HUHUDIY30
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// HUHUDIY31
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// HUHUDIY26
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// HUHUDIY27
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// HUHUDIY28
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// HUHUDIY29
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// HUHUDIY30
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// HUHUDIY31
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>
        /// HUHUDIY32
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        #endregion
        #region ==============多类型自定义33至50=-=============

        /// <summary>
        /// HUHUDIY33
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        /// <summary>
        /// HUHUDIY34
        /// </summary>
        public string BillDisplay_Ud34 { get; set; }
        /// <summary>
        /// HUHUDIY35
        /// </summary>
        public string BillDisplay_Ud35 { get; set; }
        /// <summary>
        /// HUHUDIY36
        /// </summary>
        public string BillDisplay_Ud36 { get; set; }
        /// <summary>
        /// HUHUDIY37
        /// </summary>
        public string BillDisplay_Ud37 { get; set; }
        /// <summary>
        /// HUHUDIY38
        /// </summary>
        public string BillDisplay_Ud38 { get; set; }
        /// <summary>
        /// HUHUDIY39
        /// </summary>
        public string BillDisplay_Ud39 { get; set; }
        /// <summary>
        /// HUHUDIY40
        /// </summary>
        public string BillDisplay_Ud40 { get; set; }
        /// <summary>
        /// HUHUDIY41
        /// </summary>
        public string BillDisplay_Ud41 { get; set; }
        /// <summary>
        /// HUHUDIY42
        /// </summary>
        public string BillDisplay_Ud42 { get; set; }
        /// <summary>
        /// HUHUDIY43
        /// </summary>
        public string BillDisplay_Ud43 { get; set; }
        /// <summary>
        /// HUHUDIY44
        /// </summary>
        public string BillDisplay_Ud44 { get; set; }
        /// <summary>
        /// HUHUDIY45
        /// </summary>
        public string BillDisplay_Ud45 { get; set; }
        /// <summary>
        /// HUHUDIY46
        /// </summary>
        public string BillDisplay_Ud46 { get; set; }
        /// <summary>
        /// HUHUDIY47
        /// </summary>
        public string BillDisplay_Ud47 { get; set; }
        /// <summary>
        /// HUHUDIY48
        /// </summary>
        public string BillDisplay_Ud48 { get; set; }
        /// <summary>
        /// HUHUDIY49
        /// </summary>
        public string BillDisplay_Ud49 { get; set; }
        /// <summary>
        /// HUHUDIY50
        /// </summary>
        public string BillDisplay_Ud50 { get; set; }

        #endregion
    }

    /// <summary>
    /// 资金单据读取订单 单据表体实体
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MoneyBill_LoadOrderDetails
    {
        /// <summary>
        /// 会计科目
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 科目代号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 会计科目Id
        /// </summary>
        public int AId { get; set; }
        /// <summary>
        /// 订单单据Id
        /// </summary>
        public long OrderBillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 订单单据号
        /// </summary>
        public string OrderBillCode { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 外币金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }


}
