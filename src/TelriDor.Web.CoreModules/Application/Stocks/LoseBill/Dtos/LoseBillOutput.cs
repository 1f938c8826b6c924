/*
 * Returns a saved loss bill to the caller. It is mapped from LoseBillOutputEntity, builds on the
 * shared stock-bill base model, and uses lower-case keys. It carries header status and totals,
 * display names for the warehouse, maker and auditor, the multi-account split, and detail rows as
 * LoseBillDetailOutput. It also holds the custom header and detail entities.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos
{
    [CreateMapFrom(typeof(LoseBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class LoseBillOutput : StocksModules_IndexBaseModel
    {
        /// <summary>
        /// The ids, totals and status fields here are non-nullable, so they cannot hold null as
        /// their LoseBillInput counterparts can.
        /// </summary>
        public int KOutID { get; set; }
        public int Poster { get; set; }
        
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TotalQty { get; set; }
        public int Period { get; set; }
        /// <summary>
        /// 文件附件
        /// </summary>
        public int WithFile { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public int OtherInOutType { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 出库仓库
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// Uses the same ATypeDetailEntity type as the input's MultAType.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 单据导入类型 ：-999 普通导入  201 零售单导入 202 调拨单导入 
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// Rows use LoseBillDetailOutput. The custom-definition members below use entity types, not
        /// the input's DTO types.
        /// </summary>
        public List<LoseBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 自定义单据表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义单据表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
