/*
 * Product row returned by GenSelfMadeReceiveBill_Product. It extends the product save row with the
 * task bill ID, quantities merged per product, the default in-warehouse, product descriptors and a
 * mapping list.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    public class GenSelfMadeReceiveBill_Product_Output : SelfMadeReceiveBill_Product_SaveDto
    {
        /// <summary>
        /// Holds the task bill's ID; the trailing blank row uses 0.
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// Set to the task bill's product row count.
        /// </summary>
        public int LastRowID { get; set; }
        public Guid Guid { get; set; }
        public int ProductID { get; set; }
        public string ProductName { get; set; }
        public string ProductFullName { get; set; }
        public string ProductSpec { get; set; }

        public decimal Qty { get; set; }  //数量

        public int KInId { get; set; }  //默认仓库


        public string KInFullName { get; set; } //默认

        public decimal BaseQty { get; set; }


        public int TaskCreateQty { get; set; }
        public List<SelfMadeTaskBillMapping_LoadBillDto> Mapping { get; set; }
    }
}
