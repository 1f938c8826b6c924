/*
 * Checks whether a purchase order can produce a purchase bill. It opens a database context and
 * loads the order header by bill number. It rejects the order when the header is missing, not
 * audited or stopped. It then collects the detail lines that are eligible for buying. On success
 * ResultData carries the IDs of those lines, and on every failure, including exceptions, an error
 * message is returned instead.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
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
        /// 检查是否可以生成采购单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public ResultOutput CheckGenBuyBill(long billnumberID)
        {
            ResultOutput rs = new ResultOutput();
            try
            {
                // The context is disposed when the block exits, including on each early return.
                using (IDbContext context = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    // 检查订单是否可以生成采购单
                    Bill_BuyOrderIndex buyOrderIndexModel = context.Queryable<Bill_BuyOrderIndex>().First(a => a.BillNumberId == billnumberID);
                    // A header whose BillNumberId is zero or less is rejected the same way as a
                    // missing one.
                    if (buyOrderIndexModel == null || buyOrderIndexModel.BillNumberId <= 0)
                    {
                        rs.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotFound);
                        return rs;
                    }

                    // Only IfAudit values 1 and 4 pass, so a value such as 0 or 2 returns the
                    // not-audited error.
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
                        .InnerJoin<TelriDor.Repository.Entitys.Bas.PtypeEntity>((a, b) => a.PID == b.PID)
                        .Where((a, b) => a.BillNumberID == billnumberID && a.PQType != 1 && a.PQType != 2 && !a.IsStop && !b.StopBuy && !b.Deleted && !a.IsDone)
                        .ToList();

                    // A line is eligible only if its PQType is neither 1 nor 2 and it is not
                    // stopped or done. Its product must also be neither stop-buy nor deleted.
                    // Lines whose PID has no matching product row drop out of the inner join.
                    if (orderBill_List.Count() <= 0)
                    {
                        rs.Error(App_Lang.Applocation_Bill_Generate_OrderToBuy_NotNeed);
                        return rs;
                    }
                    // ResultData holds the eligible line IDs, and because the list is already
                    // loaded, enumerating them runs no further query.
                    rs.ResultData = orderBill_List.Select(a => a.ID);
                    return rs;
                }
            }
            catch (Exception ex)
            {
                // When Logger.Error returns a non-empty log ID, that ID is appended to the message
                // so the failure can be matched to its log entry.
                var logId = Logger.Error("单据生成异常", ex);
                rs.Error("采购订单生成送检失败！" + (!string.IsNullOrEmpty(logId) ? "异常ID：" + logId : string.Empty));
                return rs;
            }
        }
    }
}
