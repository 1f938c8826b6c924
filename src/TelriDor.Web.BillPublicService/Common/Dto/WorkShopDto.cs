/*
 * Data holder pairing WID with Wfullname, carrying no logic of its own.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class WorkShopDto
    {
        public int WID { get; set; }

        public string Wfullname { get; set; }
    }
}
