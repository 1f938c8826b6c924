/*
 * Combination product request made of a header and detail lines. The header is validated by
 * CombinationProductHeaderValidator and CombinationProductDetailValidator and mapped onto
 * CombinationProductInputEntity. Each detail line is mapped onto
 * CombinationProductInputDetailEntity.
 */
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.Services.Combination.Dtos.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Combination;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Combination
{
    [CreateMapTo(typeof(CombinationProductInputEntity))]
    [Validator(typeof(CombinationProductHeaderValidator))]
    [Validator(typeof(CombinationProductDetailValidator))]
    public class CombinationProductInput : BillEntityDto
    {
        public int CombinModelID { get; set; }
        /// <summary>
        /// Nullable, unlike the int ids around it.
        /// </summary>
        public int? CombinPID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string Comment { get; set; }
        public decimal Price { get; set; }
        public int Deleted { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// Detail lines also carry their own CombinModelID, and nothing in these classes keeps it
        /// equal to the header's.
        /// </summary>
        public List<CombinationProductInputDetail> Details { get; set; }
    }
    [CreateMapTo(typeof(CombinationProductInputDetailEntity))]
    public class CombinationProductInputDetail
    {
        public int ID { get; set; }
        public int CombinModelID { get; set; }
        public int PID { get; set; }
        public int UID { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Carried as sent; nothing here derives Total from Qty and Price.
        /// </summary>
        public decimal Total { get; set; }
        public string Remark { get; set; }
        public int ItemID { get; set; }
    }
}
