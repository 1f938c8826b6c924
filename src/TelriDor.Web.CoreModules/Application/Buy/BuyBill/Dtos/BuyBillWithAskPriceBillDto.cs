using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    /// <summary>
    /// Header of a receipt bill built from supplier quotes. Property names and types must match the
    /// bill custom-field interfaces it implements, so do not rename them. The ajax attribute
    /// serializes keys in lower case, so client code reads "details", "bid" and so on.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BuyBillWithAskPriceBillDto : TelriDor.Web.Models.IBillUserDefineIndexAgreeOn, TelriDor.Web.Models.IBillUserDefineAgreeOn, TelriDor.Web.Models.IBillUserDefineStringAgreeOn, TelriDor.Web.Models.IAgreeOn, TelriDor.IModel, TelriDor.Web.Models.IBillUserDefineNumberAgreeOn, TelriDor.Web.Models.IBillUserDefineBaseSelectorAgreeOn
    {
        #region 重写基类的属性
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        #endregion

        /// <summary>
        /// 经手人id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        public int KId { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullname { get; set; }
        /// <summary>
        /// 明细集合
        /// </summary>
        public List<BuyBillWithAskPriceBillDetailsDto> Details { get; set; }

        /// <summary>
        /// 结算单位Id
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// Settlement unit name. It pairs with BID just above and has no summary of its own.
        /// </summary>
        public string BFullName { get; set; }


        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }


        /// <summary>
        /// 分支机构
        /// </summary>
        public int SId { get; internal set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; } = 0;
        /// <summary>
        /// 备用字段21
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// 备用字段22
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>
        /// 备用字段23
        /// </summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>
        /// 备用字段24
        /// </summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>
        /// 备用字段25
        /// </summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>
        /// 备用字段26
        /// </summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>
        /// 备用字段27
        /// </summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>
        /// 备用字段28
        /// </summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>
        /// 备用字段29
        /// </summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>
        /// 备用字段30
        /// </summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>
        /// 备用字段31
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>
        /// 备用字段32
        /// </summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>
        /// 备用字段33
        /// </summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>
        /// 备用字段34
        /// </summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>
        /// 备用字段35
        /// </summary>
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// 备用字段36
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// 备用字段37
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>
        /// 备用字段38
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>
        /// 备用字段39
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>
        /// 备用字段40
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>
        /// 备用字段41
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>
        /// 备用字段42
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>
        /// 备用字段43
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>
        /// 备用字段44
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>
        /// 备用字段45
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// 备用字段46
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 备用字段47
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 备用字段48
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 备用字段49
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 备用字段50
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 备用字段51
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// 备用字段52
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 备用字段53
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 备用字段54
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 备用字段55
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 备用字段56
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// 备用字段57
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>
        /// 备用字段58
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// 备用字段59
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        /// <summary>
        /// 备用字段60
        /// </summary>
        public string BillDisplay_Ud34 { get; set; }
        /// <summary>
        /// 备用字段61
        /// </summary>
        public string BillDisplay_Ud35 { get; set; }
        /// <summary>
        /// 备用字段62
        /// </summary>
        public string BillDisplay_Ud36 { get; set; }
        /// <summary>
        /// 备用字段63
        /// </summary>
        public string BillDisplay_Ud37 { get; set; }
        /// <summary>
        /// 备用字段64
        /// </summary>
        public string BillDisplay_Ud38 { get; set; }
        /// <summary>
        /// 备用字段65
        /// </summary>
        public string BillDisplay_Ud39 { get; set; }
        /// <summary>
        /// 备用字段66
        /// </summary>
        public string BillDisplay_Ud40 { get; set; }
        /// <summary>
        /// 备用字段67
        /// </summary>
        public string BillDisplay_Ud41 { get; set; }
        /// <summary>
        /// 备用字段68
        /// </summary>
        public string BillDisplay_Ud42 { get; set; }
        /// <summary>
        /// 备用字段69
        /// </summary>
        public string BillDisplay_Ud43 { get; set; }
        /// <summary>
        /// 备用字段70
        /// </summary>
        public string BillDisplay_Ud44 { get; set; }
        /// <summary>
        /// 备用字段71
        /// </summary>
        public string BillDisplay_Ud45 { get; set; }
        /// <summary>
        /// 备用字段72
        /// </summary>
        public string BillDisplay_Ud46 { get; set; }
        /// <summary>
        /// 备用字段73
        /// </summary>
        public string BillDisplay_Ud47 { get; set; }
        /// <summary>
        /// 备用字段74
        /// </summary>
        public string BillDisplay_Ud48 { get; set; }
        /// <summary>
        /// 备用字段75
        /// </summary>
        public string BillDisplay_Ud49 { get; set; }
        /// <summary>
        /// 备用字段76
        /// </summary>
        public string BillDisplay_Ud50 { get; set; }
    }
}
