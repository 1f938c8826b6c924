using System.Net;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// The results the receive bill's submit-audit returns: an error, by the failing status or
    /// for a bill, and the saved bill with its audit message.
    /// </summary>
    internal static class BillOutput
    {
        public static BillResultOutput Error(HttpStatusCode status, string format, params object[] args)
        {
            return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, State = BillHandleState.Error, Message = string.Format(format, args), MetaData = (int)status });
        }

        public static BillResultOutput Error(long billNumberID, string format, params object[] args)
        {
            return new BillResultOutput(new BillHandleResult { BillNumberid = billNumberID, Type = MsgType.WithError, State = BillHandleState.Error, Message = string.Format(format, args) });
        }

        public static BillResultOutput Success(long billNumberID, object metaData, string format, params object[] args)
        {
            return new BillResultOutput(new BillHandleResult { BillNumberid = billNumberID, Type = MsgType.WithOk, State = BillHandleState.Success, MetaData = metaData, Message = string.Format(format, args) });
        }
    }
}
