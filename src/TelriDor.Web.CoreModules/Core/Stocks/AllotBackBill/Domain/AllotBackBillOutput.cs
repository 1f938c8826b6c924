/*
 * Read models returned by LoadBill. The header class takes the first row of
 * Web_Stat_StockBillIndexDraftQuery, and its Details list takes the rows of
 * Web_Query_AllotBackBillDetail. The detail class matches the input detail row field for field.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.AllotModules;
using TelriDor.Web.Models.Entity.Attributes;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    public class AllotBackBillOutputEntity : AllotBill_IndexBaseModel
    {
        #region 合计
        /// <summary>
        /// Both totals carry the same two-decimal MoneyHelper setting.
        /// </summary>
        [MoneyHelper(DecimalPlaces = 2)]
        public decimal TotalMoney { get; set; }

        [MoneyHelper(DecimalPlaces = 2)]
        public decimal TotalQty { get; set; }
        #endregion
        #region 盘点期间
        public int Period { get; set; }
        #endregion
        #region 红冲原因
        /// <summary>
        ///  红冲原因
        ///  Core模块只添加属性，Web部分属性添加值
        /// </summary>
        /// <value></value>
        public string RedReason { get; set; }

        public int RedWord { get; set; }
        #endregion

        /// <summary>
        /// Starts at -999, the same value BillIndexSave writes, and keeps it unless the query
        /// supplies a value.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public int ATID { get; set; }

        public int WriteOff { get; set; }
        /// <summary>
        /// Not nullable, so it stays at DateTime.MinValue when the query gives no value.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        public string FullName { get; set; }

        /// <summary>
        /// Null on a new instance; LoadBill sets it after reading the header.
        /// </summary>
        public List<AllotBackBillDetailOutputEntity> Details { get; set; }
    }

    public class AllotBackBillDetailOutputEntity : AllotBill_DetailsBaseModel, IBillSerialEntityAgreeOn
    {
        public int GoodsOrder { get; set; }
        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public int SID { get; set; }

        public long MoveBillNumberID { get; set; }

        public int MoveBillID { get; set; }

        public BillType MoveBillType { get; set; }

        #region  单据业务序列化实体

        public string Serial { get; set; }

        #endregion

        #region 备注信息
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        #endregion
    }
}
