/*
 * Carries a whole initial stock bill: header fields for one product and stock pair (PID, KID,
 * quantities, cost) plus three lists of detail rows. Save reads its inherited IsValid and, when it
 * is false, returns AsResult() without mapping. The two Validator attributes name the detail and
 * header validators for this type. Save maps it to IniStockEntity after registering maps for this
 * type and for each detail row type.
 */
using System.Collections.Generic;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos.Validation;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.DbConnection;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    [CreateMapTo(typeof(IniStockEntity))]
    [Validator(typeof(IniStockDetailValidator))]
    [Validator(typeof(IniStockHeaderValidator))]
    public class IniStockInput : BillEntityDto
    {
        /// <summary>
        /// Save also sends PID and KID to the Web_CheckInfo procedure before the bill is saved.
        /// </summary>
        public int? PID { get; set; }
        public int? KID { get; set; }
        public decimal? Qty { get; set; }
        public decimal? FloatQty { get; set; }
        public decimal? CostPrice { get; set; }
        public decimal? CostTotal { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string ProducingArea { get; set; }
        public string PtypeUnits { get; set; }
        public int Costing { get; set; }
        public decimal SumQty { get; set; }
        public int FIFOStyle { get; set; }

        public List<IniStockFIFO_1DetailInput> FIFO_1_Detail { get; set; }

        public List<IniStockFIFO_Up_DetailInput> FIFO_Up_Detail { get; set; }

        public List<IniStockDetailInput> PublicEntity { get; set; }
    }
}
