/*
 * Holds the header DTO that LoadBill returns, mapped from AllotBackBillOutputEntity and carrying
 * the list of detail rows. Adds totals, period, red-reversal, sync and write-off fields to
 * AllotBill_IndexBaseModel. ImportType starts at -999 rather than 0, so a freshly created object
 * does not carry the Excel-template marker described on that property.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Models.Bill.AllotModules;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    public class AllotBackBillOutput : AllotBill_IndexBaseModel
    {
        #region 整单

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 实际数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 红冲单号
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 云同步类型
        /// </summary>
        public Int32 ATID { get; set; }
        /// <summary>
        /// 核销标记：0：未核销 1：预核销 2已核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// This is a plain DateTime, so a bill with no write-off date gets DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        public string FullName { get; set; }
        #endregion


        #region 明细


        /// <summary>
        /// LoadBill reads Count on this list and loops over it to add serial, assistant and stock
        /// values to each row.
        /// </summary>
        public List<AllotBackBillDetailOutput> Details { get; set; }

        #endregion

        /// <summary>
        /// 导入类 0 excel模板导入标识
        /// </summary>
        public int ImportType { set; get; } = -999;

    }
}
