/*
 * Generates bills in one batch from a list of input DTOs on a caller-supplied context.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Billings.GenBill
{
    public interface IGenBillAppProvider<TDto>: IBillProvider where TDto :BillInputDto
    {
        BillBatchHandleResult GenBill(IDbContext db,IList<TDto> obj);
    }
}
