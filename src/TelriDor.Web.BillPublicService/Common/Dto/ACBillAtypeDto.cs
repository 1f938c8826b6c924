/*
 * Carries an integer ID and a full-name string as one plain data object.
 */
using System.Web;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class ACBillAtypeDto
    {
        public int Afid { get; set; }

        public string AFullname { get; set; }
    }
}
