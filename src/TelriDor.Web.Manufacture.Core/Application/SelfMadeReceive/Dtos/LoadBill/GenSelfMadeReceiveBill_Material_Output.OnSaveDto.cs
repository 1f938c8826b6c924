/*
 * Row returned by GenSelfMadeReceiveBill_Material, one per material detail line of a matched task
 * bill. It extends the material save row with the task bill ID, quantities, the default
 * out-warehouse, product descriptors, and mapping and BOM lists.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    public class GenSelfMadeReceiveBill_Material_Output : SelfMadeReceiveBill_Material_SaveDto
    {
        /// <summary>
        /// Holds the task bill's ID, not a row ID, so rows from one task bill share it.
        /// </summary>
        public long ID { get; set; }
        public int RelativeRowID { get; set; }
        public int LastRowID { get; set; }


        public decimal Qty { get; set; }  //数量
        public int KOutId { get; set; }  //默认仓库


        public string KOutFullName { get; set; } //默认

        public decimal BaseQty { get; set; }
        public Guid Guid { get; set; }

        public int ProductID { get; set; }
        public string ProductName { get; set; }
        public string ProductFullName { get; set; }
        public string ProductSpec { get; set; }



        public List<SelfMadeTaskBillMapping_LoadBillDto> Mapping { get; set; }

        public List<ChoosePCardBOM_Output> Bom { get; set; }
    }
}
