/*
 * Builds a cash-flow distribution detail report with one raw SQL query, which links each voucher
 * line in the date range to its account and, through the cash-flow project tables, to the
 * distributed totals and the flow direction. Filters are appended to the WHERE clause step by step
 * and bound as named parameters, except the creator list, which is written into the text. Users
 * who lack permission to see others' vouchers are limited to their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness.Report.CashFlow;
using Ac.Model.CashFlow.Report;
using Ac.Model.QueryParams.CashFlow;
using System.Text;

namespace Ac.Business.TypeS.Report.CashFlow
{
    /// <summary>
    /// 现金流量数据分配明细
    /// </summary>
    public class FlowDataDistributionDetailService : IFlowDataDistributionDetailService
    {

        public List<FlowDataDistributionDetailReportDto> GetList(FlowDataDistributionDetailQueryParams par)
        {
            // This replaces any creator filter the caller supplied.
            if (!UserPermission.Limit_Voucher_LookOther)
            {
                par.CreateIds = new int[] { LoginUserInfo.UserID };
            }
            StringBuilder cond = new StringBuilder(4048);
            cond.Append(
                " a.Sid = @Sid AND a.BillDate >= @DateStart AND a.BillDate <= @DateEnd");

            //科目 
            if (!par.ATypeId.IsNullOrWhiteSpace())
            {
                // Keeps whole vouchers that have any leaf line (SonNum = 0) whose account typeid
                // matches @Typeid through LIKE, so the other lines of a matched voucher appear as
                // well; ATypeId is bound unchanged.
                cond.Append(
                    @" AND a.id in (
                                SELECT DISTINCT a1.id FROM Ac_Bill_Voucher_Index A1
                                INNER JOIN Ac_Bill_Voucher_Item B1 ON A1.Id=B1.Mid  
                                WHERE A1.Sid = @Sid AND A1.BillDate >= @DateStart AND A1.BillDate <= @DateEnd AND 
                                B1.Aid IN (SELECT id FROM Ac_Bas_Account WHERE sid = @Sid AND typeid LIKE @Typeid AND SonNum = 0)
                                ) ");
            }

            // Only vouchers with at least one distribution row are kept; a ProjectId above 0
            // narrows this to that project.
            cond.Append($" AND a.Id IN(SELECT DISTINCT VoucherId FROM Ac_Bill_Voucher_Distribution {(par.ProjectId > 0 ? " WHERE ProjectId = @ProjectId" : string.Empty)} ) ");

            // A Type of -1 means no type filter, and voucher-number bounds of 0 or less are
            // ignored.
            cond.AppendIf(par.Type != -1, " AND a.Type = @Type ");
            cond.AppendIf(par.VoucherNoStart > 0, " AND a.VoucherNo >= @VoucherNoStart ");
            cond.AppendIf(par.VoucherNoEnd > 0, " AND a.VoucherNo <= @VoucherNoEnd ");
            
            //制单人
            if (par.CreateIds != null && par.CreateIds.Length != 0)
            {
                // One creator uses =, several use IN with the ids joined as text; for example {3,
                // 7} gives IN (3, 7).
                cond.Append(string.Format(@" AND a.CreateId {0} ",
                    par.CreateIds.Length == 1 ? $" = {par.CreateIds[0]}" : " IN (" + string.Join(", ", par.CreateIds) + ")"));
            }

            //摘要
            cond.AppendIf(!par.Comment.IsNullOrWhiteSpace(), " AND a.Comment Like @Comment");
            // b is the voucher line, so this matches line comments, while the Comment filter
            // matches the voucher header.
            cond.AppendIf(!par.DetailComment.IsNullOrWhiteSpace(), " AND b.Comment Like @DetailComment");

            // IsShowAllVoucherLine turns the three project joins into LEFT joins, which keeps
            // lines with no project, giving them Direction '' and a total of 0. Otherwise the
            // blank placeholder produces plain JOINs that drop those lines. Direction 0 sends
            // Total to OutTotal and 1 sends it to InTotal.
            string sql = string.Format(@"SELECT a.Id as VoucherId, b.Aid, A.BillDate,A.TypeNo,AC.UserCode as AUserCode,AC.FullName AS AFullName,  a.Comment, B.Comment as DetailsComment,B.BorrowTotal,B.LoanTotal,E.UserCode as LUserCode,E.FullName as LFullName,
                case when E.Direction=0 then '流出' when  E.Direction=1 then '流入' else '' end as Direction,
                case when E.Direction IS null then 0 else  C.Total end as total,
                case when E.Direction=0 then C.Total else 0  end as OutTotal,
                case when E.Direction=1 then C.Total else 0 end as InTotal
                FROM Ac_Bill_Voucher_Index A
                INNER JOIN Ac_Bill_Voucher_Item B ON A.Id=B.Mid  
                INNER JOIN Ac_Bas_Account AC ON AC.Id=B.Aid AND AC.Sid=A.Sid
                {0} JOIN Ac_Report_Cash_Project_Item D ON D.Aid=B.Aid and d.Sid=a.Sid 
                {0} JOIN Ac_Bill_Voucher_Distribution C ON C.VoucherId=A.Id AND C.ProjectId=D.MId
                {0} JOIN Ac_Report_Cash_Project_Index E ON E.Id=D.Mid AND E.Sid=A.Sid and e.Id=c.ProjectId 
                WHERE {1}
                ORDER BY a.BillDate,a.VoucherNo,a.TypeNo,b.Id",
                par.IsShowAllVoucherLine?"LEFT":string.Empty, cond);

          // A Sid of 0 is sent as 2. Dates are sent as yyyy-MM-dd strings, and comments are
          // wrapped in % for substring matching; they are bound even when their clause is absent.
          return DbManger.Ado.SqlQuery<FlowDataDistributionDetailReportDto>(sql, new
            {
                Sid = par.Sid == 0 ? 2 : par.Sid,
                DateStart = par.BillDateStart.Format("yyyy-MM-dd"),
                DateEnd = par.BillDateEnd.Format("yyyy-MM-dd"),
                Typeid = par.ATypeId,
                ProjectId = par.ProjectId,
                Type = par.Type,
                VoucherNoStart = par.VoucherNoStart,
                VoucherNoEnd = par.VoucherNoEnd,
                Comment = "%" + par.Comment + "%",
                DetailComment = "%" + par.DetailComment + "%"
            });

        }


    }

}
