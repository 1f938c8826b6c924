/*
 * Stops a bill from posting when its product lines were pulled from source bills that are missing,
 * unaudited or stopped. The method runs every query in the caller's transaction, reads the bill's
 * product rows whose source type is 707, then checks each row's source header and source detail
 * line in the tables mapped from SELFMADE_DISPATCHBILL_VCHTYPE. It returns true and sets msg at
 * the first row that fails, so true means posting must stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Returns false and leaves msg unchanged when no rows match or every source line passes.
        /// </summary>
        private bool CheckSelfMadeDispatchIsStop(IDbContext dbContext, long billID, BillType billtype, string billcode, ref string msg)
        {
            var query = dbContext.Query("select * from Bill_SelfMadeReceiveBill_Product where billnumberid=@billnumberid and billtype=@billtype and frombilltype=707", new { billnumberid = billID, billtype = billtype }, ((IORMContext)dbContext).Transaction);
            if (query.Any())
            {
                // 业务调拨单 需要判断 下游库存调拨单是否中止
                var indexTable = BillTypeOfTable.GetIndexTable(BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                var detailTable = BillTypeOfTable.GetDetailTable(BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                var billname = BillTypeOfTable.GetBillName(BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                var sql = "";
                foreach (var temp in query)
                {
                    // The table name is built from the mapped name, while the keys go in as
                    // parameters; requiring IfAudit=1 makes an unaudited source header fail the
                    // same way as a missing one.
                    sql = "SELECT * FROM dbo." + indexTable + " WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND IfAudit=1";
                    var hobj = dbContext.SelectFirstRow(sql, new
                    {
                        BillNumberId = temp.FromBillNumberID,
                        BillType = temp.FromBillType
                    }, ((IORMContext)dbContext).Transaction);
                    if (hobj == null)
                    {
                        msg = string.Format("单据编号【{0}】的单据中调用的单据不存在或不是审核状态，禁止过账！", billcode);
                        return true;
                    }
                    // Matches the exact source line through FromBillID, not just any line of the
                    // source bill.
                    sql = "SELECT * FROM dbo." + detailTable + " WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                    hobj = dbContext.SelectFirstRow(sql, new
                    {
                        BillNumberId = temp.FromBillNumberID,
                        BillType = temp.FromBillType,
                        ID = temp.FromBillID
                    }, ((IORMContext)dbContext).Transaction);
                    if (hobj == null)
                    {
                        msg = string.Format("单据编号【{0}】的单据中调用的单据不存在，禁止过账！", billcode);
                        return true;
                    }
                    // Only an isstop value of 1 blocks posting; any other number lets the loop go
                    // on to the next row.
                    if (Convert.ToInt64(((IDictionary<string, object>)hobj)["isstop"]) == 1)
                    {
                        msg = string.Format("单据编号【{0}】的单据中调用的单据明细已中止，禁止过账！", billcode);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
