using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos
{
    /// <summary>
    /// 采购订购单详情实体对象
    /// </summary>
    [EntityClassAttribute(LowerCaseKey = true)]//添加特性声明类
    public class BuyOrderWithAskPriceBillDto : IBillUserDefineIndexAgreeOn
    {
        /// <summary>
        /// 用途说明
        /// </summary>
        public string Explain
        {
            // Property names are serialized with lower-case keys because of LowerCaseKey on the
            // class.
            get;
            set;
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public int EID
        {
            get;
            set;
        }
        /// <summary>
        /// 经办人全名
        /// </summary>
        public string EFullName
        {
            get;
            set;
        }
        /// <summary>
        /// 部门编号
        /// </summary>
        public int DID
        {
            get;
            set;
        }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName
        {
            get;
            set;
        }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KId
        {
            get;
            set;
        }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullname
        {
            get;
            set;
        }
        /// <summary>
        /// 明细数据
        /// </summary>
        public List<BuyOrderWithAskPriceBillDetailsDto> Details
        {
            // Lines of the purchase order built from a price quote.
            get;
            set;
        }
        /// <summary>
        /// 购货单位
        /// </summary>
        public int BID
        {
            get;
            set;
        }
        /// <summary>
        /// 购货单位名称
        /// </summary>
        public string BFullName
        {
            get;
            set;
        }
        /// <summary>
        /// 经销商
        /// </summary>
        public int DealBID
        {
            get;
            set;
        }
        /// <summary>
        /// 经销商名称
        /// </summary>
        public string DealBName
        {
            get;
            set;
        }
        /// <summary>
        /// 资源账套ID
        /// </summary>

        public int SId
        {
            get;
            // The setter is internal, so code outside this assembly can read the account id but
            // cannot assign it.
            internal set;
        }
        /// <summary>
        /// 采购费率
        /// </summary>
        public decimal Rate
        {
            get;
            set;
        }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal npreferencemoney
        {
            // The name is lower case, unlike the other members. It is kept as is because bindings
            // may match it by this exact name.
            get;
            set;
        }
        /// <summary>
        /// 表头级自定义1
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        /// <summary>
        /// 表头级自定义2
        /// </summary>
        public string BillDIY_Ud2 { get; set; }

        /// <summary>
        /// 表头级自定义3
        /// </summary>
        public string BillDIY_Ud3 { get; set; }

        /// <summary>
        /// 表头级自定义4
        /// </summary>
        public string BillDIY_Ud4 { get; set; }

        /// <summary>
        /// 表头级自定义5
        /// </summary>
        public string BillDIY_Ud5 { get; set; }

        /// <summary>
        /// 表头级自定义6
        /// </summary>
        public string BillDIY_Ud6 { get; set; }

        /// <summary>
        /// 表头级自定义7
        /// </summary>
        public string BillDIY_Ud7 { get; set; }

        /// <summary>
        /// 表头级自定义8
        /// </summary>
        public string BillDIY_Ud8 { get; set; }

        /// <summary>
        /// 表头级自定义9
        /// </summary>
        public string BillDIY_Ud9 { get; set; }

        /// <summary>
        /// 表头级自定义10
        /// </summary>
        public string BillDIY_Ud10 { get; set; }

        /// <summary>
        /// 表头级自定义11
        /// </summary>
        public string BillDIY_Ud11 { get; set; }

        /// <summary>
        /// 表头级自定义12
        /// </summary>
        public string BillDIY_Ud12 { get; set; }

        /// <summary>
        /// 表头级自定义13
        /// </summary>
        public string BillDIY_Ud13 { get; set; }

        /// <summary>
        /// 表头级自定义14
        /// </summary>
        public string BillDIY_Ud14 { get; set; }

        /// <summary>
        /// 表头级自定义15
        /// </summary>
        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// 表头级自定义16
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }

        /// <summary>
        /// 表头级自定义17
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }

        /// <summary>
        /// 表头级自定义18
        /// </summary>
        public decimal? BillDIY_Ud18 { get; set; }

        /// <summary>
        /// 表头级自定义19
        /// </summary>
        public decimal? BillDIY_Ud19 { get; set; }

        /// <summary>
        /// 表头级自定义20
        /// </summary>
        public decimal? BillDIY_Ud20 { get; set; }

        /// <summary>
        /// 表头级自定义21
        /// </summary>
        public decimal? BillDIY_Ud21 { get; set; }

        /// <summary>
        /// 表头级自定义22
        /// </summary>
        public decimal? BillDIY_Ud22 { get; set; }

        /// <summary>
        /// 表头级自定义23
        /// </summary>
        public decimal? BillDIY_Ud23 { get; set; }

        /// <summary>
        /// 表头级自定义24
        /// </summary>
        public decimal? BillDIY_Ud24 { get; set; }

        /// <summary>
        /// 表头级自定义25
        /// </summary>
        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// 表头级自定义26
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        /// <summary>
        /// 表头级自定义27
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }

        /// <summary>
        /// 表头级自定义28
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }

        /// <summary>
        /// 表头级自定义29
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }

        /// <summary>
        /// 表头级自定义30
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }

        /// <summary>
        /// 表头级自定义31
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// 表头级自定义26
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        /// <summary>
        /// 表头级自定义27
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }

        /// <summary>
        /// 表头级自定义28
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }

        /// <summary>
        /// 表头级自定义29
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }

        /// <summary>
        /// 表头级自定义30
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }

        /// <summary>
        /// 表头级自定义31
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// 表头级自定义32
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// 表头级自定义33
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }

        /// <summary>
        /// 表头级自定义34
        /// </summary>
        public string BillDisplay_Ud34 { get; set; }

        /// <summary>
        /// 表头级自定义35
        /// </summary>
        public string BillDisplay_Ud35 { get; set; }

        /// <summary>
        /// 表头级自定义36
        /// </summary>
        public string BillDisplay_Ud36 { get; set; }

        /// <summary>
        /// 表头级自定义37
        /// </summary>
        public string BillDisplay_Ud37 { get; set; }

        /// <summary>
        /// 表头级自定义38
        /// </summary>
        public string BillDisplay_Ud38 { get; set; }

        /// <summary>
        /// 表头级自定义39
        /// </summary>
        public string BillDisplay_Ud39 { get; set; }

        /// <summary>
        /// 表头级自定义40
        /// </summary>
        public string BillDisplay_Ud40 { get; set; }

        /// <summary>
        /// 表头级自定义41
        /// </summary>
        public string BillDisplay_Ud41 { get; set; }

        /// <summary>
        /// 表头级自定义42
        /// </summary>
        public string BillDisplay_Ud42 { get; set; }

        /// <summary>
        /// 表头级自定义43
        /// </summary>
        public string BillDisplay_Ud43 { get; set; }

        /// <summary>
        /// 表头级自定义44
        /// </summary>
        public string BillDisplay_Ud44 { get; set; }

        /// <summary>
        /// 表头级自定义45
        /// </summary>
        public string BillDisplay_Ud45 { get; set; }

        /// <summary>
        /// 表头级自定义46
        /// </summary>
        public string BillDisplay_Ud46 { get; set; }

        /// <summary>
        /// 表头级自定义47
        /// </summary>
        public string BillDisplay_Ud47 { get; set; }

        /// <summary>
        /// 表头级自定义48
        /// </summary>
        public string BillDisplay_Ud48 { get; set; }

        /// <summary>
        /// 表头级自定义49
        /// </summary>
        public string BillDisplay_Ud49 { get; set; }

        /// <summary>
        /// 表头级自定义50
        /// </summary>
        public string BillDisplay_Ud50 { get; set; }
    }

    /// <summary>
    /// 采购订购单明细实体对象
    /// </summary>
    public class BuyOrderWithAskPriceBillDetailsDto : SaleModules_DetailsBaseDto, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 源单单据类型
        /// </summary>
        [MapFrom("Billtype")]
        public int FromBilltype
        {
            // MapFrom fills this from the source bill's Billtype, so the line records which kind
            // of bill it came from.
            get;
            set;
        }
        /// <summary>
        /// 源单单据编号ID
        /// </summary>
        [MapFrom("BillNumberId")]
        public long FromBillNumberID
        {
            // Filled from the source bill's BillNumberId.
            get;
            set;
        }
        /// <summary>
        /// 源单明细ID
        /// </summary>
        [MapFrom("ID")]
        public int FromBillID
        {
            // Filled from the source detail's ID. It identifies the quoted line this order line
            // came from.
            get;
            set;
        }
        /// <summary>
        /// 源单单据编号
        /// </summary>
        [MapFrom("BillCode")]
        public string FromBillCode
        {
            // Filled from the source bill's BillCode.
            get;
            set;
        }
        /// <summary>
        /// 是否停止
        /// </summary>
        public bool IsStop
        {
            get;
            set;
        }
        /// <summary>
        /// 未订购数量
        /// </summary>
        public decimal UnOrderQty
        {
            // Quantity on the source line not yet ordered.
            get;
            set;
        }
        /// <summary>
        /// 未到货数量
        /// </summary>
        public decimal UnReachQty
        {
            // Quantity ordered but not yet received.
            get;
            set;
        }
        /// <summary>
        /// 合格证
        /// </summary>
        public string GoodsNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift
        {
            get;
            set;
        }
        /// <summary>
        /// 计价类型
        /// </summary>
        public int PQType
        {
            get;
            set;
        }
        /// <summary>
        /// 计价比例
        /// </summary>
        public decimal PQRatio
        {
            get;
            set;
        }
    }
}
