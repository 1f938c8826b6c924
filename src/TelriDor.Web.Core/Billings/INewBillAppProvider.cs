/*
 * Creates a new bill from a load request. The result must be a class that exposes the bill code,
 * date, grid type, enum bill type, number id and EID/DID/SID id-and-name pairs.
 */
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Billings
{
    public interface INewBillAppProvider<TResult, TRequest> 
        : IBillProvider
        where TResult :class, INewBillResponse
        where TRequest : ILoadBillDto
    {
        TResult NewBill(TRequest obj);
    }
    public interface INewBillResponse : IDto, IModel
    {
        string BillCode { get; set; }

        string BillDate { get; set; }

        int GridType { get; set; }


        /// <summary>
        /// This is the BillType enum, while ILoadBillDto.BillType is an int.
        /// </summary>
        BillType BillType { get; set; }
        long BillNumberID { get; set; }


        int EID { get; set; }
        string EFullName { get; set; }


        int DID { get; set; }
        string DFullName { get; set; }

        int SID { get; set; }
        string SFullName { get; set; }
    }
}
