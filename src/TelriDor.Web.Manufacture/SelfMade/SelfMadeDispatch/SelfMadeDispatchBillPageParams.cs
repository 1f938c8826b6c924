/*
 * Page parameters for the dispatch bill page, which add task-related ids and a flag. Ini and
 * BillNumberId, which the validator reads, are inherited from BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch
{
    public class SelfMadeDispatchBillPageParams : BillPageBaseParams
    {
        public bool IsTaskGenBill
        {
            get;
            set;
        }


        /// <summary>
        /// 采购生产任务单billnumberid
        /// </summary>
        public string TaskBillnumberId
        {
            get;
            set;
        }


        public string TaskProductDetailId
        {
            get;
            set;
        }


        public string TaskRelativeProductRowIds
        {
            get;
            set;
        }




    }



}
