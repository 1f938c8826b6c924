/*
 * Extends the bill load result with one boolean, IsModifyTrashinStock, and re-declares both class
 * attributes.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    [System.Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeReceiveBillIndex_AllModifyLoadBillDto : SelfMadeReceiveBillIndex_LoadBillDto
    {
        public bool IsModifyTrashinStock { get; set; }
    }
}
