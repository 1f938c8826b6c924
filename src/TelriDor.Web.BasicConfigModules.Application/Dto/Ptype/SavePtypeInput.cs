/*
 * Save request for one Ptype record, covering plain fields and also the unit, assist-unit, stock,
 * custom-value and price-table collections. CreateMapTo names TB_Bas_Ptype as the mapping target,
 * and Validator names PtypeValidator. Several pairs carry a current value and a prior value side
 * by side (IsService with IsServiceOld, BaseUnitId with OldBasUnitId, StockTypeid with
 * oldStockType), so both values arrive in the same request.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [CreateMapTo(typeof(TB_Bas_Ptype))]
    [Validator(typeof(PtypeValidator))]
    public class SavePtypeInput : BillEntityDto
    {
        public int Id { get; set; }
        public string ParId { get; set; }
        public string TypeId { get; set; }
        public int Bid { get; set; }
        public string PyCode { get; set; }
        
        /// <summary>
        /// Under DataAnnotations validation, Required fails on null, empty and whitespace-only
        /// strings and reports the ErrorMessage text; the same rule applies to FullName below.
        /// </summary>
        [Required(ErrorMessage = "商品编号不能为空！")]
        public string UserCode { get; set; }
        [Required(ErrorMessage = "单据名称不能为空！")]
        public string FullName { get; set; }
        public string EntryCode { get; set; }
        public int PCID { get; set; }
        public int ITID { get; set; }
        public int ItemTypeId { get; set; }
        public string Standard { get; set; }
        public string Type { get; set; }
        public string ProducingArea { get; set; }
        public decimal Weight { get; set; }
        public decimal Volume { get; set; }
        /// <summary>
        /// IfUseEntryCode, IfUseGoodsNum, IsService and WithPic are bool here but strings in
        /// ApiPtypeModel.
        /// </summary>
        public bool IfUseEntryCode { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public bool IsService { get; set; }
        /// <summary>
        /// IsServiceOld is an int while IsService is a bool, so comparing the two needs a
        /// conversion.
        /// </summary>
        public int IsServiceOld { get; set; }
        public bool IsCombinationProduct { get; set; }
        public bool IsScaleweight { get; set; }
        public int ScaleWeightType { get; set; }
        public int CostingMethod { get; set; }
        public int Validdays { get; set; }
        public int Usefullifeday { get; set; }
        public int Integral { get; set; }
        public int Serialcount { get; set; }
        public bool IfSerial { get; set; }
        public string Comment { get; set; }
        public int BaseUnitId { get; set; }
        public int OldBasUnitId { get; set; }
        public int FloatUID { get; set; }
        public int SaleUnitId { get; set; }
        public int BuyUnitId { get; set; }
        public int StockUnitId { get; set; }
        public string SaleAuxiliaryUnitId { get; set; }
        /// <summary>
        /// Nullable tax rates: null means no rate was sent, which is distinct from 0.
        /// </summary>
        public decimal? SaleTax { get; set; }
        public decimal? BuyTax { get; set; }
        public int ShowOrder { get; set; }
        public string Name { get; set; }
        public bool WithPic { get; set; }

        /// <summary>
        /// EntryCodes maps a string key to a MultCodeDto and is null unless the request supplies
        /// it.
        /// </summary>
        public Dictionary<string, MultCodeDto> EntryCodes { get; set; }
        /// <summary>
        /// Units, AssistUnits and Stocks use domain entity types directly as list elements, not
        /// separate DTOs.
        /// </summary>
        public List<PTypeUnitEntity> Units { get; set; }

        public List<PTypeAssistUnitEntity> AssistUnits { get; set; }

        public List<PTypeDefaultStockEntity> Stocks { get; set; }

        public CustomValueDto CustomData { get; set; }

        public int Imgrandom { get; set; }
        public int mType { get; set; }
        public int ImportType { get; set; }

        public decimal TurnoverDays { get; set; }
        public int BrandID { get; set; }
        public bool IsOutBuy { get; set; }
        public bool IsSelfMade { get; set; }
        public bool IsSubcontract { get; set; }
        /// <summary>
        /// The three period values are int? here but decimal in ApiPtypeModel, so an absent period
        /// arrives as null.
        /// </summary>
        public int? BuyPeriod { get; set; }
        public int? ProductionPeriod { get; set; }
        public int? SubcontractPeriod { get; set; }
        public int WorkBID { get; set; }
        public decimal? SubcontractTax { get; set; }
        public decimal? FixedCostPrice { get; set; }
        public decimal? SubcontractPrice { get; set; }
        public int WID { get; set; }
    

        public string BaseGuid { get; set; }
        public int StockTypeid { get; set; }
        public int oldStockType { get; set; }
        /// <summary>
        /// GainItemid and CostItemid are nullable, so an absent item stays null rather than 0.
        /// </summary>
        public int? GainItemid { get; set; }
        public int? CostItemid { get; set; }
        public int PQType { get; set; }
        public decimal? PQRatio { get; set; }

        /// <summary>
        /// Each price-table row is typed as HashObject from Galbenia.Web.Script rather than as a
        /// dedicated class.
        /// </summary>
        public List<HashObject> PresetpriceTable { get; set; }

       
        public int intPageNo { get; set; }

        public int intPageSize { get; set; }

        /// <summary>
        /// DataVersion is a long, the same type as ApiPtypeModel.DataVersion.
        /// </summary>
        public long DataVersion { get; set; }
    }
}
