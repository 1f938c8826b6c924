/*
 * Declares the QC items bill service: IBillBaseAppService plus saving, and one loader keyed by the
 * source bill.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems
{
    public interface ISubcontractQCItemsBillAppService :
        IBillBaseAppService,
        ISaveBillAppProvider<SubcontractQCItemsBill_SaveDto>
    {
        /// <summary>
        /// The source bill number id and bill id are longs while the source bill type is an int;
        /// pid and eid are passed as ints.
        /// </summary>
        SubcontractQCItemsBill_LoadBillDto LoadBill(long fromBillNubmerID, int fromBillType, long fromBillID, long pid,int eid);
    }
}
