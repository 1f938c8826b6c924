/*
 * Converts per-account amounts into the settlement currency and saves a bill's account rows.
 * ConvertAtype calls Currency once for each row and once for the grand total. Each Currency call
 * opens its own database context to read the currency's basis type. SaveMultAtype filters the rows
 * into a DataTable and passes it to the Gp_InsertMultAtype stored procedure on the entity's own
 * context and transaction. Any failure there is logged and rethrown as BillHandleResultException.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using System.Data;
using System.Collections.Generic;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.BillPublicService.MultipleAccount
{
    /// <summary>
    /// 多账户业务处理类
    /// </summary>
    public class MultipleAccountManager : IMultipleAccountManager
    {
        private ILogger logger;

        public MultipleAccountManager(ILogger log)
        {
            this.logger = log;
        }

        /// <summary>
        /// 转换多账户列表结算金额
        /// </summary>
        /// <param name="atypeInfo">账户和金额信息</param>
        /// <param name="cid">结算币种id</param>
        /// <param name="rate">结算币种汇率</param>
        /// <param name="totalInMoney">总结算金额</param>
        /// <returns></returns>
        public List<ATypeDetailEntity> ConvertAtype(List<ATypeDetailEntity> atypeInfo, int cid, decimal rate, ref decimal totalInMoney)
        {
            // A null list is returned as is, and totalInMoney is left unchanged.
            if (atypeInfo == null) { return atypeInfo; }
            decimal total = 0m;
            decimal oldTotal = 0m;
            int n = 0;
            foreach (ATypeDetailEntity item in atypeInfo)
            {
                // The "0" argument makes Currency compare the basis type against "0" instead of
                // "1".
                item.Total = Currency(cid, item.NTotalInMoney, Convert.ToDecimal(rate), "0");
                total += item.NTotalInMoney;
                // oldTotal adds up the converted totals of every row except the last.
                if (n < atypeInfo.Count - 1)
                {
                    oldTotal += item.Total;
                }
                n++;
            }
            // The grand total is converted from the summed source amounts, not summed from the
            // converted rows. The last row takes the remainder, so the row totals always add up
            // exactly to totalInMoney. For example, rows converted to 10.00 and 20.00 with a grand
            // total of 30.01 leave the last row at 30.01 − 10.00 = 20.01. An empty list skips this
            // step but still sets totalInMoney.
            totalInMoney = Currency(cid, total, Convert.ToDecimal(rate), "0");
            if(atypeInfo.Count>0)atypeInfo[atypeInfo.Count - 1].Total = totalInMoney - oldTotal;
            return atypeInfo;
        }

        /// <summary>
        /// 币种金额转换
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="money"></param>
        /// <param name="rate"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public decimal Currency(int cid, decimal money, decimal rate, params string[] type)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                decimal total;
                total = 0m;
                // A cid of 0 means no conversion: the amount is returned after ToTotal only.
                if (cid != 0)
                {
                    string str = "1";
                    // Passing any type argument switches the expected basis type from "1" to "0".
                    // When the stored basistype equals it, the amount is multiplied by the rate;
                    // otherwise it is divided. For example, with type "0", basistype 0 and rate
                    // 6.5, the value 100 becomes 650; with basistype 1 it becomes 100 / 6.5.
                    if (type.Length > 0) str = "0";
                    if (db.QueryFirstOrDefault("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid }).basistype.ToString() == str)
                    {
                        total = money * rate;
                    }
                    else
                    {
                        total = money / rate;
                    }
                }
                else
                {
                    total = money;
                }
                // Every path passes the result through ToTotal before returning it.
                return total.ToTotal();
            }
        }

        /// <summary>
        /// 保存多账户
        /// </summary>
        /// <param name="entity"></param>
        public void SaveMultAtype(MultipleAccountEntity entity)
        {
            var atypeInfo = entity.atypeInfo;
            var billNumberID = entity.BillNumberID;
            var billType = entity.BillType;
            DataTable dt = new DataTable();
            // Columns are added without a type, so each cell holds the assigned value in an
            // untyped column.
            string[] arr = { "AID", "Comment", "TotalInMoney", "vipid", "NTotalInMoney", "tradeno", "paytype" };
            foreach (var item in arr)
            {
                dt.Columns.Add(item);
            }
            atypeInfo?.ForEach(detail =>
            {
                // Only rows with a nonzero NTotalInMoney, a nonzero AID and PayType 0 are saved.
                // Rows with any payment type set are skipped.
                if (detail.NTotalInMoney != decimal.Zero && detail.AID != default(int) && detail.PayType == default(int))
                {
                    DataRow dr = dt.NewRow();
                    dr["AID"] = detail.AID;
                    dr["Comment"] = detail.Comment;
                    // The TotalInMoney column takes the converted Total, not the TotalInMoney
                    // field.
                    dr["TotalInMoney"] = detail.Total;
                    dr["vipid"] = detail.VipId;
                    dr["NTotalInMoney"] = detail.NTotalInMoney;
                    // A null trade number is stored as an empty string.
                    dr["tradeno"] = detail.TradeNo ?? "";
                    dr["paytype"] = detail.PayType;
                    dt.Rows.Add(dr);
                }
            });
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@BillNumberID",billNumberID);
                parameters.Add("@billtype", billType);
                parameters.Add("@Details", dt);
                // The procedure is called even when no row passed the filter. It runs on the
                // entity's context and current transaction.
                entity.dbContext.Execute("Gp_InsertMultAtype", parameters, entity.dbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // The original exception goes only to the log; callers see a fixed message.
                throw new BillHandleResultException("多账户保存失败，请确认后重试！");
            }
        }
    }

}
