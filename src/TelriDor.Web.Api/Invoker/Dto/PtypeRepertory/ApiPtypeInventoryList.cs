/*
 * Holds the request and result shapes for the paged stock lookup. ApiPtypeInventoryList carries
 * the paging values and the code pairs to search. ApiPtypeInventoryInput's four strings become the
 * four DataTable columns. ApiPtypeInventoryOutPut receives the rows returned by
 * Web_ApiPtypeInventoryBatch.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Api.Invoker.Dto.PtypeRepertory
{
    /// <summary>
    /// 商品编码库存表
    /// </summary>
    public class ApiPtypeInventoryList
    {
        /// <summary>
        /// Page number and size default to 0 when absent and reach the procedure unchanged.
        /// </summary>
        public int intPageNo { get; set; }

        public int intPageSize { get; set; }

        /// <summary>
        /// Starting with an empty list means a body that omits this property still gives the loop a
        /// list to iterate.
        /// </summary>
        public List<ApiPtypeInventoryInput> ApiPtypeInventoryInputList { get; set; } = new List<ApiPtypeInventoryInput>();

    }
    public class ApiPtypeInventoryInput {
        public string PUserCode { get; set; }

        public string PFullName { get; set; }

        public string KUserCode { get; set; }

        public string KFullName { get; set; }


    }

    /// <summary>
    /// 商品编码库存表
    /// </summary>
    public class ApiPtypeInventoryOutPut
    {
        public int PID { get; set; }

        public string PUserCode { get; set; }

        public string PFullName { get; set; }

        public int KID { get; set; }

        public string KUserCode { get; set; }

        public string KFullName { get; set; }

        public int CargoID { get; set; }

        public string CargoCode { get; set; }

        public string CargoName { get; set; }

        public int ItemID { get; set; }

        public string ItemCode { get; set; }

        public string ItemName { get; set; }

        public string GoodsNumber { get; set; }

        /// <summary>
        /// ProduceDate and ValidDate are strings, so any date format from the query is passed
        /// through as text.
        /// </summary>
        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal Qty { get; set; }

        public decimal FloatQty { get; set; }

        public decimal CostPrice { get; set; }
    }
}
