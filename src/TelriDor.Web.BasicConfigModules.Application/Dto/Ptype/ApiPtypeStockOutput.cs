/*
 * Output record pairing a code, a name and an integer type and its name with three linked items,
 * each given as an id and a name (gain, cost, account). Its properties match PtypeStockInput one
 * for one. UserCode, FullName and PyCode start as empty strings rather than null.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [EntityClass(LowerCaseKey = true)]
    public class ApiPtypeStockOutput : BillEntityDto
    {
        public string UserCode { get; set; } = string.Empty;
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
