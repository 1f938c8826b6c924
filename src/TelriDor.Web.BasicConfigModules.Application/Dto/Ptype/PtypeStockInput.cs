/*
 * Input counterpart of ApiPtypeStockOutput with the same properties: a code and a name, an integer
 * type with its name, and gain, cost and account items, each given as an id and a name. UserCode,
 * FullName and PyCode default to empty strings, so they are null only if set to null.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    public class PtypeStockInput : BillEntityDto
    {
        public string UserCode { get; set; }= string.Empty; 
        public string FullName { get; set; } = string.Empty;
        public int type { get; set; }
        public int Id { get; set; }
        public int GainItemId { get; set; }
        public int CostItemId { get; set; }
        public int AccountItemId { get; set; }
        public string Comment { get; set; }
        public string PyCode { get; set; } = string.Empty;
        public string typeName { get; set; }
        public string GainItemName { get; set; }
        public string CostItemName { get; set; }
        public string AccountItemName { get; set; }
    }
}
