/*
 * Request for one change applied across many records. The target ids arrive together in the single
 * string Pids. The field to change is described by FieldIndex, FieldName and the
 * FieldText/FieldValue pairs, and the other properties carry further optional values. CreateMapTo
 * names BatchModifyEntity as the mapping target, and the class implements IDto rather than
 * deriving from BillEntityDto.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [CreateMapTo(typeof(BatchModifyEntity))]
    public class BatchModifyDto : IDto
    {
        /// <summary>
        /// Pids holds all target ids in one string, unlike the lists in BatchHandleInput.
        /// </summary>
        public string Pids { get; set; }
        public int mode { get; set; }
        public string startdate { get; set; }
        public string enddate { get; set; }
        public int FieldIndex { get; set; }
        public string FieldName { get; set; }
        public string FieldText { get; set; }
        public string FieldValue { get; set; }
        public string FieldText1 { get; set; }
        public string FieldValue1 { get; set; }
        public string FieldText2 { get; set; }
        public string FieldValue2 { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public bool IsPrefix { get; set; }
        /// <summary>
        /// Sid and the nullable ints that follow, including each Is...Set flag, stay null when a
        /// request omits them, which keeps "not sent" apart from 0.
        /// </summary>
        public int? Sid { get; set; }
        /// <summary>
        /// ParId defaults to "00000" and Typeid to an empty string, so neither is null unless it is
        /// set to null.
        /// </summary>
        public string ParId { get; set; } = "00000";
        public string Typeid { get; set; } = "";
        public string ParentName { get; set; }
        public string Tel1 { get; set; }
        public string Tel2 { get; set; }
        public string Tel3 { get; set; }
        public string EntryCode { get; set; }
        public string Standard { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public int? IsOutBuy { get; set; }
        public int? IsOutBuySet { get; set; }
        public int? IsSelfMade { get; set; }
        public int? IsSelfMadeSet { get; set; }
        public int? IsSubcontract { get; set; }
        public int? IsSubcontractSet { get; set; }
        public int? BuyPeriod { get; set; }
        public int? ProductionPeriod { get; set; }
        public int? SubcontractPeriod { get; set; }
        public int? WorkBID { get; set; }
        public int? WID { get; set; }
        public string Area { get; set; }
        public bool ShowPath{ get; set; }
        /// <summary>
        /// StopBuy, StopUse, IsEncode, IsCategory and IsBrand default to -1 rather than 0, so an
        /// omitted value stays distinct from an explicit 0.
        /// </summary>
        public int StopBuy { get; set; } = -1;
        public int StopUse { get; set; } = -1;
        public string PyCode { get; set; }
        /// <summary>
        /// strModi starts as an empty string rather than null.
        /// </summary>
        public string strModi { get; set; } = "";
        public string BrandTypeid { get; set; }
        public string Btypeid { get; set; }
        public string PcTypeid { get; set; }
        public int? Stocktypeid { get; set; }
        public int? Gainitemid { get; set; }
        public int? Costitemid { get; set; }
        public string CustomCondition { get; set; }
        public int IsEncode { get; set; } = -1;
        public int IsCategory { get; set; } = -1;
        public int IsBrand { get; set; } = -1;
        public string CompanyIds { get; set; }
        public string Addr { get; set; }
        public string LinkName { get; set; }
        public string LinkCall { get; set; }
        public string LinkMobil { get; set; }
        public string LinkTel { get; set; }
        public string LinkAddr { get; set; }
        public string Etypeids { get; set; }
        public string Arids { get; set; }
        public string PQTypes { get; set; }
        public int PQType { get; set; }
        public decimal? PQRatio { get; set; }

        /// <summary>
        /// Units reuses the domain PTypeUnitEntity type directly and is null unless supplied.
        /// </summary>
        public List<PTypeUnitEntity> Units { get; set; }
    }
}
