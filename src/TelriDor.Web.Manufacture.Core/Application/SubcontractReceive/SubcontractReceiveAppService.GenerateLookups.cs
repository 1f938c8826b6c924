/*
 * Supplies two helpers for generating subcontract receive bills. One loads material rows for the
 * source bills referenced by product rows and groups them by source bill ID. The other turns a
 * comma-separated scope code list into grouping key names.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using System;
using System.Data;
using System.Linq;
using static TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill.GenSubcontractReceiveBill_Product_Output;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    public partial class SubcontractReceiveAppService : BillBaseAppProvider, ISubcontractReceiveAppService
    {
        private ILookup<long, GenSubcontractReceiveBill_Material_Output> GetGenSubcontractReceiveBillMaterialIookup(ILookup<string, GenSubcontractReceiveBill_Product_Output> product)
        {
            using (var db = dbFactory.Create())
            {
                // Only nonzero FromBillID values from every product group are kept, deduplicated
                // and comma-joined, so each source bill is requested once.
                string idStr = string.Join(",", product.SelectMany(a => a.Where(b => b.FromBillID != 0).Select(b => b.FromBillID)).Distinct());
                // The procedure gets the ID list with type 1, and its rows are grouped by
                // FromBillID so callers can fetch materials per source bill.
                return db.Query<GenSubcontractReceiveBill_Material_Output>("Gp_LoadUp_Material_SubcontractTaskBillDetail", new { idStr, type = 1 }, commandType: CommandType.StoredProcedure).ToList().ToLookup(a => a.FromBillID);
            }
        }
        /// <summary>
        /// Maps each scope code to a key name at the same position, e.g. "0,1,5" gives dealbid,
        /// eid, did.
        /// </summary>
        private string[] GetGroupKey(string genScope)
        {
            var group = genScope.Split(',');
            var ret = new string[group.Length];
            foreach (var g in group)
            {
                string s = string.Empty;
                switch (g)
                {
                    case "0":
                        s = "dealbid";
                        break;
                    case "1":
                        s = "eid";
                        break;
                    // Any code other than "0" or "1" falls back to "did".
                    default:
                        s = "did";
                        break;
                }
                ret[Array.IndexOf(group, g)] = s;
            }
            return ret;
        }
    }
}
