using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// One detail line of a bill, with partner, warehouse, item, unit, quantity, price, tax, batch,
    /// serial and custom-field data. Quantities, rates and tax are decimal, but most prices and
    /// money amounts are strings, so callers must parse them before doing arithmetic and must
    /// convert back when copying. Unset strings stay null while unset decimals read 0, so an empty
    /// amount and a zero amount look different here. A few members have non-zero defaults: FloatUId
    /// is -1, GoodsCostPrice is "-1" and IsImportPrice is true. Any code that builds or compares
    /// instances must allow for these defaults.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OtherBillDetailsDto
    {
        /// <summary>
        /// 要获得字段信息的单据的billtype(出库明细也取入库需要给)
        /// </summary>
        public int OriginalBilltype { get; set; }
        /// <summary>
        /// This is kept separate from OriginalBilltype. Nothing in this class ties the two values
        /// together, so the caller must set each one.
        /// </summary>
        public int TargetBilltype { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary> 
        public string BillNumberID { get; set; }
        /// <summary>
        /// 明细ID
        /// </summary> 
        public string BillDetailId { get; set; }
        /// <summary>
        /// 单据能力明细表名
        /// </summary> 
        public string Billcode { get; set; }       
        /// <summary>
        /// 往来户Eid
        /// </summary>  
        public int Eid { get; set; } = 0;
        /// <summary>
        /// 往来户KID
        /// </summary>  
        public int KID { get; set; }
        /// <summary>
        /// 往来户code，不验证ID绑定时的返回
        /// </summary>  
        public string KUserCode { get; set; }
        /// <summary>
        /// 往来户全名
        /// </summary>  
        public string KFullName { get; set; }
        /// <summary>
        /// 转入往来户Eid
        /// </summary>  
        public int Kinid { get; set; } = 0;
        /// <summary>
        ///  转入往来户全名
        /// </summary>  
        public string Kinfullname { get; set; }
        /// <summary>
        /// 转出往来户Eid
        /// </summary>  
        public int Koutid { get; set; }
        /// <summary>
        /// 转出往来户全名
        /// </summary> 
        public string Koutfullname { get; set; }
        /// <summary>
        /// 往来户cargoid
        /// </summary>  
        public int CargoID { get; set; } = 0;
        /// <summary>
        /// 往来户cargo全名
        /// </summary>  
        public string CargoFullName { get; set; }
        /// <summary>
        /// 转入往来户cargoid
        /// </summary>  
        public int InCargoID { get; set; } = 0;
        /// <summary>
        /// 转入往来户cargo全名
        /// </summary>  
        public string InCargoFullName { get; set; }
        /// <summary>
        /// 转出往来户cargoid
        /// </summary>  
        public int OutCargoID { get; set; } = 0;
        /// <summary>
        /// 转出往来户cargo全名
        /// </summary> 
        public string OutCargoFullName { get; set; }
        /// <summary>
        /// 物料PID
        /// </summary>  
        public int PID { get; set; }
        /// <summary>
        /// This defaults to false. GoodsNumber is a separate string, and nothing here clears it or
        /// checks it against this flag.
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 物料Code
        /// </summary>  
        public string UserCode { get; set; }
        /// <summary>
        /// 物料全名
        /// </summary>  
        public string FullName { get; set; }
        /// <summary>
        /// 存货ItemID
        /// </summary>  
        public int ItemId { get; set; }
        /// <summary>
        /// 存货ItemTypeId
        /// </summary>  
        public int ItemTypeId { get; set; }
        /// <summary>
        /// 存货名称
        /// </summary>  
        public string Itemname { get; set; }
        /// <summary>
        /// 主单位名称
        /// </summary>  
        public string Munit { get; set; }

        /// <summary>
        /// 基本单位名称
        /// </summary>      
        public string stockunitname { get; set; }
        /// <summary>
        /// 计价单位名称
        /// </summary>  
        public string Unit { get; set; }
        /// <summary>
        /// 计价单位ID
        /// </summary>   
        public int Uid { get; set; }
        /// <summary>
        /// 主单位ID
        /// </summary>   
        public int Muid { get; set; }
        /// <summary>
        /// 是否服务类型
        /// </summary>   
        public bool IsService { get; set; } = false;
        /// <summary>
        /// 计价单位对应主单位的系数
        /// </summary>  
        public decimal MunitRate { get; set; }
        /// <summary>
        /// 批号
        /// </summary>  
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>  
        public string ProduceDate { get; set; }
        /// <summary>
        /// 到期日期
        /// </summary>  
        public string ValidDate { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>  
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>  
        public string EndDate { get; set; }
        /// <summary>
        /// 申请日期
        /// </summary>  
        public string RequestDate { get; set; }
        /// <summary>
        /// 主单位数量
        /// </summary>  
        public decimal Mqty { get; set; }
        /// <summary>
        /// 计价单位数量
        /// </summary>  
        public decimal Qty { get; set; }
        /// <summary>
        /// 最小数量
        /// </summary>  
        public decimal MinQty { get; set; } = 0;
        /// <summary>
        /// 最大数量
        /// </summary>  
        public decimal MaxQty { get; set; } = 0;
        /// <summary>
        /// 最大主数量
        /// </summary>  
        public decimal? MaxMqty { get; set; }
        /// <summary>
        /// 最小主数量
        /// </summary>  
        public decimal? MinMqty { get; set; }

        /// <summary>
        /// 核销主数量
        /// </summary>  
        public decimal Verifymqty { get; set; }
        /// <summary>
        /// 核销计价数量
        /// </summary>  
        public decimal Verifyqty { get; set; }

        /// <summary>
        /// 核销浮动数量
        /// </summary>  
        public decimal VerifyFloatQty { get; set; }

        /// <summary>
        /// 主单位单价
        /// </summary>  
        public string Mprice { get; set; }
        /// <summary>
        /// 主单位未税单价
        /// </summary>  
        public string Nmprice { get; set; }
        /// <summary>
        /// 计价单位未税单价
        /// </summary>  
        public string Price { get; set; }
        /// <summary>
        /// 计价单位折后单价
        /// </summary>  
        public string DiscountPrice { get; set; }
        /// <summary>
        /// 计价单位含税单价
        /// </summary>  
        public string TaxPrice { get; set; }
        /// <summary>
        /// 未税金额
        /// </summary>  
        public string NTotal { get; set; }
        /// <summary>
        /// 最大未税金额
        /// </summary>  
        public string NMaxTotal { get; set; }
        /// <summary>
        /// 最小未税金额
        /// </summary>  
        public string NMinTotal { get; set; }
        /// <summary>
        /// 金额
        /// </summary>  
        public string Total { get; set; }
        /// <summary>
        /// 最大金额
        /// </summary>  
        public string MaxTotal { get; set; }
        /// <summary>
        /// 最小金额
        /// </summary>  
        public string MinTotal { get; set; }
        /// <summary>
        /// 优惠后金额
        /// </summary>  
        public string DiscountTotal { get; set; }
        /// <summary>
        /// 最大优惠后金额
        /// </summary>  
        public string MaxDiscountTotal { get; set; }
        /// <summary>
        /// 最小优惠后金额
        /// </summary>  
        public string MinDiscountTotal { get; set; }
        /// <summary>
        /// 折扣率
        /// </summary>  
        public decimal Discount { get; set; }
        /// <summary>
        /// 主单位折后单价
        /// </summary>  
        public string NmDiscountPrice { get; set; }
        /// <summary>
        /// 折后金额(未含税)
        /// </summary>  
        public string NDiscountTotal { get; set; }
        /// <summary>
        /// 最大折后金额(未含税)
        /// </summary>  
        public string NMaxDiscountTotal { get; set; }
        /// <summary>
        /// 最小折后金额(未含税)
        /// </summary>  
        public string NMinDiscountTotal { get; set; }
        /// <summary>
        /// 税率
        /// </summary>  
        public decimal Tax { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>  
        public string CostPrice { get; set; }


        /// <summary>
        /// 调整前单价
        /// </summary>  
        public string beforeprice { get; set; }
        /// <summary>
        /// 调整单差额
        /// </summary>  
        public decimal adrate { get; set; }
        /// <summary>
        /// 成本价（调整单位使用）
        /// </summary>  
        public decimal afterprice { get; set; }
        /// <summary>
        ///存货的成本核算方式
        /// </summary>   
        public int CostingMethod { get; set; }
        /// <summary>
        /// 主单位折后单价(含税)
        /// </summary>  
        public string NmTaxPrice { get; set; }
        /// <summary>
        /// 未税税额
        /// </summary>  
        public string NTaxMoney { get; set; }
        /// <summary>
        /// 最大未税税额
        /// </summary>  
        public string NMaxTaxMoney { get; set; }
        /// <summary>
        /// 最小未税税额
        /// </summary>  
        public string NMinTaxMoney { get; set; }
        /// <summary>
        /// 税额
        /// </summary>  
        public string TaxMoney { get; set; }
        /// <summary>
        /// 最大税额
        /// </summary>  
        public string MaxTaxMoney { get; set; }
        /// <summary>
        /// 最小税额
        /// </summary>  
        public string MinTaxMoney { get; set; }
        /// <summary>
        /// 未税折后金额
        /// </summary>  
        public string NTaxTotal { get; set; }
        /// <summary>
        /// 最大未税折后金额
        /// </summary>  
        public string NMaxTaxTotal { get; set; }
        /// <summary>
        /// 最小未税折后金额
        /// </summary>  
        public string NMinTaxTotal { get; set; }
        /// <summary>
        /// 折后金额
        /// </summary>  
        public string TaxTotal { get; set; }
        /// <summary>
        /// 最大折后金额
        /// </summary>  
        public string MaxTaxTotal { get; set; }
        /// <summary>
        /// 最小折后金额
        /// </summary>  
        public string MinTaxTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>  
        public string Remarks { get; set; }
        
        #region 序列号相关
        /// <summary>
        /// 是否启用序列号
        /// </summary>  
        public bool IfSerial { get; set; } = false;
        #endregion
        #region 系数变化
        /// <summary>
        /// 计划量
        /// </summary> 
        public decimal inputplanqty { get; set; }
        /// <summary>
        /// 打包方式
        /// </summary> 
        public int pqtype { get; set; }
        /// <summary>
        /// 系数
        /// </summary> 
        public decimal pqratio { get; set; }
        #endregion

        #region 序列号
        /// <summary>
        /// 序列号
        /// </summary> 
        public string Serial { get; set; }
        #endregion

        #region 备注1，备注2
        /// <summary>
        /// 备注1
        /// </summary> 
        public string remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary> 
        public string remarks2 { get; set; }
        #endregion

        #region 备注类型
        /// <summary>
        /// 备注类型:0.数字输入框;1.单选框;2.复选框;3.下拉框;4.参照选择
        /// </summary> 
        public int detailtype { get; set; } = 0;
        #endregion

        #region 价格来源
        /// <summary>
        /// 价格来源
        /// </summary> 
        public string PriceSource { get; set; }
        #endregion

        #region 计价单位用于换算计价数量
        /// <summary>
        /// 计价单位系数
        /// </summary> 
        public decimal FloatUnitRate { get; set; } = 0;
        /// <summary>
        /// 计价单位值用于去查询 单位换算
        /// </summary> 
        public string FloatUnit { get; set; }
        /// <summary>
        /// 计价数量
        /// </summary> 
        public decimal FloatQty { get; set; } = 0;
        #endregion

        #region 最大最小计价数量
        /// <summary>
        /// 最大计价数量
        /// </summary> 
        public decimal MaxFloatQty { get; set; } = 0;
        /// <summary>
        /// 最小计价数量
        /// </summary> 
        public decimal MinFloatQty { get; set; } = 0;
        /// <summary>
        /// 计价单位ID
        /// </summary> 
        public int FloatUId { get; set; } = -1;
        #endregion

        #region 成本来源
        /// <summary>
        /// 成本来源
        /// </summary> 
        public string GoodsCostPrice { get; set; } = "-1";

        /// <summary>
        /// This defaults to true, unlike the other flags in the class. A freshly built line
        /// therefore counts as an imported price until the caller sets this to false.
        /// </summary>
        public bool IsImportPrice { get; set; } = true;
        #endregion
        /// <summary>
        /// This is separate from Munit, which holds the unit name. Nothing here keeps the two in
        /// step.
        /// </summary>
        public string munitcode { get; set; }

        /// <summary>
        /// 主单位对销售单位的换算关系
        /// </summary>

        public string conversionrelationship { get; set; }


        #region 标准单据助理单位

        /// <summary>
        /// 自定义助理单位
        /// </summary>
        public string CustomAssistantUnit { get; set; }

        /// <summary>
        /// 自定义助理单位列表
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
        #endregion

        /// <summary>
        /// 虚拟库存数量
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        decimal _virtualstockqty;

        /// <summary>
        /// The backing field is hidden from the debugger, so only this property shows up while
        /// debugging. The property stores and returns the field with no other logic, so it behaves
        /// like an auto-property and starts at 0.
        /// </summary>
        public decimal virtualstockqty
        {
            get { return _virtualstockqty; }
            set { _virtualstockqty = value; }
        }

        /// <summary>
        /// 出入库类型
        /// </summary>
        public string inorout { get; set; }

        /// <summary>
        /// 分享-业务员Id
        /// </summary>
        public int PBUsercodeID { get; set; }
        /// <summary>
        /// 分享-用户账号
        /// </summary>
        public string PBUsercode { get; set; }
        /// <summary>
        /// 分享-姓名
        /// </summary>
        public string PBFullname { get; set; }
        /// <summary>
        /// 分享 类型 供货，续单等
        /// </summary>
        public string PBType { get; set; }
        /// <summary>
        /// 分享 简称(暂时未用到)
        /// </summary>
        public string PBStandard { get; set; }
        #region 表头能力字段
        /// <summary>
        /// These are free custom fields. ud1 to ud15 are strings, while ud16 to ud25 are nullable
        /// decimals, so null means "not set" and stays distinct from 0. The region label says
        /// header, but the values sit on each detail line.
        /// </summary>
        public string billdiy_ud1 { get; set; }
        public string billdiy_ud2 { get; set; }
        public string billdiy_ud3 { get; set; }
        public string billdiy_ud4 { get; set; }
        public string billdiy_ud5 { get; set; }
        public string billdiy_ud6 { get; set; }
        public string billdiy_ud7 { get; set; }
        public string billdiy_ud8 { get; set; }
        public string billdiy_ud9 { get; set; }
        public string billdiy_ud10 { get; set; }
        public string billdiy_ud11 { get; set; }
        public string billdiy_ud12 { get; set; }
        public string billdiy_ud13 { get; set; }
        public string billdiy_ud14 { get; set; }
        public string billdiy_ud15 { get; set; }
        public decimal? billdiy_ud16 { get; set; }
        public decimal? billdiy_ud17 { get; set; }
        public decimal? billdiy_ud18 { get; set; }
        public decimal? billdiy_ud19 { get; set; }
        public decimal? billdiy_ud20 { get; set; }
        public decimal? billdiy_ud21 { get; set; }
        public decimal? billdiy_ud22 { get; set; }
        public decimal? billdiy_ud23 { get; set; }
        public decimal? billdiy_ud24 { get; set; }
        public decimal? billdiy_ud25 { get; set; }
        /// <summary>
        /// These full-name fields pair with billdiy_ud26 to billdiy_ud31 by number. billdiy_ud32
        /// has no full-name partner.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        public string billdiy_ud26 { get; set; }
        public string billdiy_ud27 { get; set; }
        public string billdiy_ud28 { get; set; }
        public string billdiy_ud29 { get; set; }
        public string billdiy_ud30 { get; set; }
        public string billdiy_ud31 { get; set; }
        public string billdiy_ud32 { get; set; }
        #endregion

        #region 表体能力字段
        /// <summary>
        /// These are all strings. The numbering continues from the header fields at 33, so each ud
        /// number is used once across both regions.
        /// </summary>
        public string billdisplay_ud33 { get; set; }
        public string billdisplay_ud34 { get; set; }
        public string billdisplay_ud35 { get; set; }
        public string billdisplay_ud36 { get; set; }
        public string billdisplay_ud37 { get; set; }
        public string billdisplay_ud38 { get; set; }
        public string billdisplay_ud39 { get; set; }
        public string billdisplay_ud40 { get; set; }
        public string billdisplay_ud41 { get; set; }
        public string billdisplay_ud42 { get; set; }
        public string billdisplay_ud43 { get; set; }
        public string billdisplay_ud44 { get; set; }
        public string billdisplay_ud45 { get; set; }
        public string billdisplay_ud46 { get; set; }
        public string billdisplay_ud47 { get; set; }
        public string billdisplay_ud48 { get; set; }
        public string billdisplay_ud49 { get; set; }
        public string billdisplay_ud50 { get; set; }
        #endregion
    }
}
