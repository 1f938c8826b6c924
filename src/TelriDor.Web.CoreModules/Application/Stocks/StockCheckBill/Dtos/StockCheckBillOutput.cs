/*
 * Holds the header of a loaded stock check bill, mapped from StockCheckBillOutputEntity, together
 * with its detail rows. The user-defined interfaces it implements let LoadBill bind user-defined
 * header values onto it after mapping.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Serial;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos
{
    [CreateMapFrom(typeof(StockCheckBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class StockCheckBillOutput : BillBase_IndexModel, IBillUserDefineIndexAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IAgreeOn, IModel, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
        public bool Draft { get; set; }

        public DateTime CheckTime { get; set; }

        public int IfAudit { get; set; }

        /// <summary>
        /// KID and EID are passed on as KId and EId when LoadBill queries the user-defined header
        /// data.
        /// </summary>
        public int KID { get; set; }
        public int SID { get; set; }

        public int EID { get; set; }

        public bool IfRepair { get; set; }
        public bool IfPass { get; set; }
        public bool IfSerialCheck { get; set; }
        public bool IfCargo { get; set; }

        public DateTime StockQtyEndDate { get; set; }
        public string EFullName { get; set; }

        public string KFullName { get; set; }


        /// <summary>
        /// After mapping, LoadBill sets serial columns and user-defined values on each of these
        /// rows.
        /// </summary>
        public List<StockCheckBillDetailOutput> Details { get; set; }
    }
}
