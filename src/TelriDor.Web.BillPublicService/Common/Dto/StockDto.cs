/*
 * Data holder pairing Kid with Kfullname, carrying no logic of its own.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class StockDto
    {
        public int Kid { get; set; }

        public string Kfullname { get; set; }
    }
}
