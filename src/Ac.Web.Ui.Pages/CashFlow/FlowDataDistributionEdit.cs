/*
 * Backs the page that splits one voucher's amount across cash flow projects. Initialize lists the
 * projects with each one's saved total for the voucher named by the page parameter. SaveFlowData
 * replaces one project's saved total, and DistributionStateProcess checks whether the signed
 * totals match the voucher amount and records the result. Saving does not touch the voucher's
 * distribution state, so that state is recomputed only by DistributionStateProcess.
 */
using Ac.Core;
using Ac.Core.Cache;
using Ac.Model.Asset;
using System;
using Ac.Model.Bill;
using Ac.Model.Enum;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Model.Enum.Report;

namespace Ac.Web.Ui.Pages.CashFlow
{
    public class FlowDataDistributionEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // The left join keeps every project with sid = 2 even when it has no saved split, and
            // ISNULL shows those as 0; voucherId defaults to 0 when the page parameter is absent.
            Context["GridDataSource"] = DbManger.Ado.GetDataTable(@" SELECT pro.Id, pro.UserCode,pro.FullName,pro.Direction,ISNULL(item.Total,0)Total
            FROM Ac_Report_Cash_Project_Index  pro LEFT JOIN Ac_Bill_Voucher_Distribution item ON pro.Id = item.ProjectId AND item.VoucherId = @VoucherId
            WHERE sid = 2 ORDER BY UserCode", new
            {
                voucherId = pageParams.GetValue("voucherId", 0L)
            });
        }
        [WebMethod]
        public ObjResult<bool> SaveFlowData(Ac_Bill_Voucher_Distribution_Dto par)
        {
            if (!UserPermission.Limit_Flow_Data_Distribution_Update)
            {
                return this.NoPermissionResult<bool>();
            }
            string sql = string.Empty;
            // A zero total means the project has no share, so its row is removed rather than
            // stored as 0.
            if (par.Total == default(decimal))
            {
                sql = string.Format(@"DELETE Ac_Bill_Voucher_Distribution  WHERE VoucherId = @VoucherId and ProjectId = @ProjectId ");
            }
            else
            {
                // Deleting before inserting turns the save into a replace, so repeated saves leave
                // at most one row per voucher and project.
                sql = string.Format(@"DELETE Ac_Bill_Voucher_Distribution  WHERE VoucherId = @VoucherId and ProjectId = @ProjectId
                        INSERT INTO Ac_Bill_Voucher_Distribution (Id, EId, CreateDate, VoucherId, ProjectId, Total)
                        VALUES(@Id, @EId,@CreateDate, @VoucherId, @ProjectId, @Total) ");
            }
            var param = new
            {
                id = IdTools.NextId(),
                eid = LoginUserInfo.UserID,
                createDate = DateTime.Now,
                voucherId = par.VoucherId,
                projectId = par.ProjectId,
                total = par.Total
            };
            var val = DbManger.Ado.ExecuteCommand(sql, param);
            // The count covers both statements, so deleting a project that had no row returns
            // false.
            return new ObjResult<bool>(val > 0);
        }

        [WebMethod]
        public ObjResult<decimal> DistributionStateProcess(long voucherId)
        {
            if (!UserPermission.Limit_Flow_Data_Distribution_Update)
            {
                return this.NoPermissionResult<decimal>();
            }
            // Voucher amount is debit minus credit over items whose account type1 lies between 1
            // and 2. Distribution adds Direction 1 totals and subtracts all others. Example:
            // voucher 100, Direction 1 totals 60 and 50, another direction 10, gives 100 - (60 +
            // 50 - 10) = 0, so state becomes 2; with 20 instead of 10 the result is 10 and state
            // is 0.
            string sql = @" DECLARE @VoucherTotal  NUMERIC(28,10),@DistributionTotal  NUMERIC(28,10),@Value NUMERIC(28,10)
                            SELECT @VoucherTotal = SUM(billdetail.borrowtotal - billdetail.loantotal)
                            FROM ac_bill_voucher_index bill
                            INNER JOIN ac_bill_voucher_item billdetail
                            ON bill.id = billdetail.mid
                            INNER JOIN ac_bas_account atype
                            ON billdetail.aid = atype.id  AND atype.type1 >= 1   AND atype.type1 <= 2
                            WHERE bill.Id = @VoucherId

                            SELECT @DistributionTotal = SUM(CASE WHEN pro.Direction = 1 THEN item.Total ELSE - item.Total END)
                            FROM Ac_Report_Cash_Project_Index  pro JOIN Ac_Bill_Voucher_Distribution item ON pro.Id = item.ProjectId AND item.VoucherId = @VoucherId

                            SELECT @Value = ISNULL(@VoucherTotal,0) - ISNULL(@DistributionTotal,0)
                            UPDATE Ac_Bill_Voucher_Index SET DistributionState =CASE WHEN @Value = 0 THEN 2 ELSE 0 END WHERE ID = @VoucherId
                            SELECT @Value ";
            // The caller receives the remaining difference, not the state code, so a balanced
            // voucher returns 0.
            var state = DbManger.Ado.GetDecimal(sql, new { voucherId = voucherId });
            return new ObjResult<decimal>(state);
        }
    }

}
