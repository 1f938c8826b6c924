/*
 * Carries one bill type entry: its int Billtype code, name, module and module name, sort position,
 * and the names of its index and detail tables.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BillTypeDto
    {
        public int Billtype { get; set; }
        public string BillName { get; set; }
        public string BillModule { get; set; }
        public string BillModuleName { get; set; }
        public int SortId { get; set; }
        public string IndexTable { get; set; }
        public string DetailTable { get; set; }
    }
}
