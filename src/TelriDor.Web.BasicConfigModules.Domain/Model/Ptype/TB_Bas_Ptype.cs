/*
 * Product master record as an aggregate root. It holds scalar values for names, codes, category
 * and brand IDs, units, tax rates and flags. It also holds child collections for barcode groups,
 * unit rows with price tiers, assist units, default stock rows, custom values and a preset price
 * table. The class only stores values, so callers fill and link the collections themselves.
 * Several pairs carry the same label or idea in separate properties, such as Bid and BrandID, ITID
 * and ItemTypeId, and IfUseGoodsNum and IfSerial; setting one leaves the other unchanged.
 */
using System;
using System.Collections.Generic;
using JalviTec.ORM;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype {
    /// <summary>
    /// Every member is an auto-property with no initializer, so a new instance has null strings and
    /// collections, zero numbers, false flags and null nullable values.
    /// </summary>
    public class TB_Bas_Ptype : AggregateRoot {
        
        /// <summary>
        ///全称;
        ///
        /// </summary>
        public string FullName {
            get;
            set;
        }
        
        /// <summary>
        ///上级类目;
        ///
        /// </summary>
        public string Parid {
            get;
            set;
        }
        
        /// <summary>
        ///类目ID;
        ///
        /// </summary>
        public string Typeid {
            // Typeid and Parid are strings, while PCID, ITID and the brand IDs are ints, so
            // category trees and other lookups compare different types.
            get;
            set;
        }
        
        /// <summary>
        ///品牌ID;
        ///
        /// </summary>
        public int Bid {
            get;
            set;
        }
        
        /// <summary>
        ///拼音码;
        ///
        /// </summary>
        public string PyCode {
            get;
            set;
        }
        
        /// <summary>
        ///编码;
        ///
        /// </summary>
        public string UserCode {
            get;
            set;
        }
        
        /// <summary>
        ///条码;
        ///
        /// </summary>
        public string EntryCode {
            get;
            set;
        }
        
        /// <summary>
        ///生产企业类目ID;
        ///
        /// </summary>
        public int PCID {
            get;
            set;
        }
        
        /// <summary>
        ///项目类目ID;
        ///
        /// </summary>
        public int ITID {
            get;
            set;
        }
        
        /// <summary>
        ///项目类目ID;
        ///
        /// </summary>
        public int ItemTypeId {
            // This is separate from ITID despite the shared label, so a caller that fills only one
            // leaves the other at 0.
            get;
            set;
        }
        
        /// <summary>
        ///规格;
        ///
        /// </summary>
        public string Standard {
            get;
            set;
        }
        
        /// <summary>
        ///型号;
        ///
        /// </summary>
        public string Type {
            get;
            set;
        }
        
        /// <summary>
        ///产地;
        ///
        /// </summary>
        public string ProducingArea {
            get;
            set;
        }
        
        /// <summary>
        ///重量;
        ///
        /// </summary>
        public decimal Weight {
            // Weight and Volume are non-nullable decimals, so an unset value reads as 0 rather
            // than null.
            get;
            set;
        }
        
        /// <summary>
        ///体积;
        ///
        /// </summary>
        public decimal Volume {
            get;
            set;
        }
        
        /// <summary>
        ///使用条码管理;
        ///
        /// </summary>
        public bool IfUseEntryCode {
            get;
            set;
        }
        
        /// <summary>
        ///启用序列号;
        ///
        /// </summary>
        public bool IfUseGoodsNum {
            get;
            set;
        }
        
        /// <summary>
        ///服务类商品;
        ///
        /// </summary>
        public bool IsService {
            get;
            set;
        }
        
        /// <summary>
        ///组合产品;
        ///
        /// </summary>
        public bool IsCombinationProduct {
            get;
            set;
        }
        
        /// <summary>
        ///称重商品;
        ///
        /// </summary>
        public bool IsScaleweight {
            get;
            set;
        }
        
        /// <summary>
        ///称重类型;
        ///
        /// </summary>
        public int ScaleWeightType {
            get;
            set;
        }
        
        /// <summary>
        ///成本计算方法;
        ///
        /// </summary>
        public int CostingMethod {
            get;
            set;
        }
        
        /// <summary>
        ///有效期天数;
        ///
        /// </summary>
        public int Validdays {
            get;
            set;
        }
        
        /// <summary>
        ///使用天数;
        ///
        /// </summary>
        public int Usefullifeday {
            get;
            set;
        }
        
        /// <summary>
        ///使用人次;
        ///
        /// </summary>
        public int Integral {
            get;
            set;
        }
        
        /// <summary>
        ///序列号个数;
        ///
        /// </summary>
        public int Serialcount {
            get;
            set;
        }
        
        /// <summary>
        ///启用序列号;
        ///
        /// </summary>
        public bool IfSerial {
            // This flag is independent of IfUseGoodsNum, which has the same label, so code that
            // reads one flag does not see changes to the other.
            get;
            set;
        }
        
        /// <summary>
        ///备注;
        ///
        /// </summary>
        public string Comment {
            get;
            set;
        }
        
        /// <summary>
        ///基本单位ID;
        ///
        /// </summary>
        public int BaseUnitId {
            get;
            set;
        }
        
        /// <summary>
        ///OldBasUnitId;
        ///
        /// </summary>
        public int OldBasUnitId {
            // It is held beside BaseUnitId as a separate int, and nothing here copies BaseUnitId
            // into it when the base unit changes.
            get;
            set;
        }
        
        /// <summary>
        ///浮动基本单位;
        ///
        /// </summary>
        public int FloatUID {
            get;
            set;
        }
        
        /// <summary>
        ///销售单位;
        ///
        /// </summary>
        public int SaleUnitId {
            get;
            set;
        }
        
        /// <summary>
        ///采购单位;
        ///
        /// </summary>
        public int BuyUnitId {
            get;
            set;
        }
        
        /// <summary>
        ///库存单位;
        ///
        /// </summary>
        public int StockUnitId {
            get;
            set;
        }
        
        /// <summary>
        ///SaleAuxiliaryUnitId;
        ///
        /// </summary>
        public string SaleAuxiliaryUnitId {
            // Unlike the int unit IDs above, this one is a string, so it stays null until a caller
            // sets it.
            get;
            set;
        }
        
        /// <summary>
        ///销项税率;
        ///
        /// </summary>
        public decimal? saletax {
            // saletax and buytax are nullable, so a missing rate (null) stays distinct from a zero
            // rate. Arithmetic on either yields null while it is null.
            get;
            set;
        }
        
        /// <summary>
        ///进项税率;
        ///
        /// </summary>
        public decimal? buytax {
            get;
            set;
        }
        
        /// <summary>
        ///商品排序;
        ///
        /// </summary>
        public int ShowOrder {
            get;
            set;
        }
        
        /// <summary>
        ///商品名称;
        ///
        /// </summary>
        public string Name {
            get;
            set;
        }
        
        /// <summary>
        ///有图片标志;
        ///
        /// </summary>
        public bool WithPic {
            get;
            set;
        }


        /// <summary>
        /// These are barcode groups keyed by string, and the dictionary allows one entry per key.
        /// Each MultCodeEntity value holds a unit ID, its Codes list and a DefaultCode. The
        /// dictionary is null until assigned.
        /// </summary>
        public Dictionary<string, MultCodeEntity> EntryCodes { get; set; }


        /// <summary>
        /// There is one PTypeUnitEntity per unit, each with its own purchase and sale price tiers,
        /// rate type and conversion rate. Nothing here requires exactly one row with IsBaseUnitId
        /// set.
        /// </summary>
        public List<PTypeUnitEntity> Units { get; set; }

        /// <summary>
        ///附加单位;
        ///
        /// </summary>
        public List<PTypeAssistUnitEntity> AssistUnits {
            get;
            set;
        }

        /// <summary>
        ///对应仓库;
        ///
        /// </summary>
        public List<PTypeDefaultStockEntity> Stocks {
            // AssistUnits and Stocks are null until assigned, and each stock row keeps Kid and
            // CargoId nullable beside their name strings.
            get;
            set;
        }

        public CustomValueEntity CustomData {
            get;
            set;
        }


        /// <summary>
        ///删除标志;
        ///
        /// </summary>
        public bool Deleted {
            get;
            set;
        }
        
        /// <summary>
        ///子节点数;
        ///
        /// </summary>
        public int Sonnum {
            // Sonnum is a plain counter set by callers and is not derived from any collection
            // here.
            get;
            set;
        }
        
        /// <summary>
        ///停购标识;
        ///
        /// </summary>
        public bool StopBuy {
            get;
            set;
        }
       
        public int Imgrandom {
            get;
            set;
        }

        public int ImportType {
            get; set;
        }

        public decimal TurnoverDays { get; set; }

        /// <summary>
        /// This is separate from Bid, which also holds a brand ID, and the two are not kept in step
        /// here.
        /// </summary>
        public int BrandID { get; set; }
        
        public bool IsOutBuy { get; set; }
        
        public bool IsSelfMade { get; set; }
        
        public bool IsSubcontract { get; set; }
        
        /// <summary>
        /// The three periods are nullable ints, so null (not set) stays distinct from a period of
        /// 0.
        /// </summary>
        public int? BuyPeriod { get; set; }
        
        public int? ProductionPeriod { get; set; }
        
        public int? SubcontractPeriod { get; set; }
        
        public int WorkBID { get; set; }
        
        /// <summary>
        /// SubcontractTax, FixedCostPrice and SubcontractPrice are nullable, so readers must treat
        /// null as no value rather than as zero.
        /// </summary>
        public decimal? SubcontractTax { get; set; }
        
        public decimal? FixedCostPrice { get; set; }
        
        public decimal? SubcontractPrice { get; set; }
        
        public int WID { get; set; }


        public int Maker { get; set; }

        /// <summary>
        /// Maker and Reviser are int IDs with no default beyond 0, so an unset reviser reads as 0.
        /// </summary>
        public int Reviser { get; set; }


        /// <summary>
        /// 记录在视景中锁定的数据，比如某个数据存在视景中，无法删除
        /// </summary>
        public string BaseGuid
        {
            get; set;
        }

        /// <summary>
        /// 存货科目
        /// </summary>
        public int StockTypeid { get; set; }

        /// <summary>
        /// 报溢科目
        /// </summary>
        public int? GainItemid { get; set; }

        /// <summary>
        /// 报损科目
        /// </summary>
        public int? CostItemid { get; set; }

        /// <summary>
        /// These are rows of HashObject and are null until assigned. The class does not tie these
        /// rows to the Units price tiers.
        /// </summary>
        public List<HashObject> PresetpriceTable { get; set; }





        /// <summary>
        /// 商品质检类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 商品质检比例
        /// </summary>
        public decimal? PQRatio { get; set; }
    }
}
