/*
 * Declares two empty internal classes, an input and an output type, with no members.
 */
using TelriDor.Repository.Entitys;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos
{
    class GenSubcontractPQSendBillInput
    {
    }
    class GenSubcontractPQSendBillOutput
    {
    }
}
