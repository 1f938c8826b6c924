/*
 * Checks whether a purchase order can produce an inspection-send bill. The header checks match the
 * purchase-bill check: the order must exist, have IfAudit 1 or 4, and not be stopped. It then
 * keeps only detail lines with PQType 1 or 2, the values the purchase-bill check excludes, whose
 * inspection is not recorded as done in the write-back table. On success ResultData carries those
 * line IDs, and every failure returns an error message instead.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.Languages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JalviTec.ORM;
using System.Transactions;
using Galbenia;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    public partial class BuyOrderBillAppService
    {
        /// <summary>
        /// 检查是否可以生成送检单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public ResultOutput CheckGenPQSendBill(long billnumberID)
        {
            ResultOutput rs = new ResultOutput();
            try
            {
                // The context is disposed on every exit from the block, including the early
                // returns.
                using (IDbContext context = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    // 检查订单是否可以生成送检单
                    Bill_BuyOrderIndex buyOrderIndexModel = context.Queryable<Bill_BuyOrderIndex>().First(a => a.BillNumberId == billnumberID);
                    // A header whose BillNumberId is zero or less counts as not found.
                    if (buyOrderIndexModel == null || buyOrderIndexModel.BillNumberId <= 0)
                    {
                        rs.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotFound);
                        return rs;
                    }

                    // Only IfAudit values 1 and 4 let the check continue.
                    if (buyOrderIndexModel.IfAudit != 1 && buyOrderIndexModel.IfAudit != 4)
                    {
                        rs.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotAudit);
                        return rs;
                    }
                    if (buyOrderIndexModel.IsStop)
                    {
                        rs.Error(App_Lang.Applocation_Bill_Generate_SourceData_Stop);
                        return rs;
                    }

                    // 检查订单明细
                    List<Bill_OrderBill> orderBill_List = context.Queryable<Bill_OrderBill>()
                        .InnerJoin<PtypeEntity>((a, b) => a.PID == b.PID)
                        .LeftJoin<Bill_OrderWriteBack>((a, b, c) => a.BillNumberID == c.Billnumberid && a.BillType == c.Billtype && a.ID == c.BillID)
                        .Where((a, b, c) => a.BillNumberID == billnumberID && (a.PQType == 1 || a.PQType == 2) && !a.IsStop && !b.StopBuy && !b.Deleted)
                        .Where(" ((c.billid is not null and c.IsPQDone=0) or c.billid is null) ", null)
                        .ToList();

                    // The raw SQL filter keeps a line when the left join found no write-back row
                    // (c.billid is null) or when its row has IsPQDone = 0. A line whose row has
                    // IsPQDone = 1 is dropped. Write-back rows match on bill number, bill type and
                    // line ID together. Unlike the purchase-bill check, the line's own IsDone flag
                    // is not tested here.
                    if (orderBill_List.Count() <= 0)
                    {
                        rs.Error(App_Lang.Applocation_Bill_Generate_OrderToBuyPQ_NotNeed);
                        return rs;
                    }
                    // The eligible line IDs are returned from the already materialized list.
                    rs.ResultData = orderBill_List.Select(a => a.ID);
                    return rs;
                }
            }
            catch (Exception ex)
            {
                // A non-empty log ID returned by Logger.Error is added to the message so the
                // exception can be found in the log.
                var logId = Logger.Error("单据生成异常", ex);
                rs.Error("采购订单生成送检失败！" + (!string.IsNullOrEmpty(logId) ? "异常ID：" + logId : string.Empty));
                return rs;
            }
        }
    }
}
