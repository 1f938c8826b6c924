/*
 * Validation checks run before a price bill is saved, and each one throws an Exception to block
 * the save, otherwise returning nothing. Every query uses the caller's IDbContext and its current
 * Transaction, so the checks see rows written earlier in the same save. The checks cover duplicate
 * bill codes in a chosen price table, detail products against valid products, and the bill's
 * currency.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PriceInfo
{
    internal class PricePublicRepository
    {
        /// <summary>
        /// 价格单查单号是否重复2015-06-12
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="priceSystemTableName"></param>
        public static void CheckAdvancedPriceBillCode(IDbContext dbContext, long billnumberid, string billcode, string priceSystemTableName)
        {
            string sql = string.Empty;

            // The code column is UserCode for every table except PromoRule, which keeps its code
            // in BillCode; the table name is formatted straight into the SQL.
            string strBillCodeFiledName = "UserCode";
            if (priceSystemTableName == "PromoRule")
            {
                strBillCodeFiledName = "BillCode";
            }

            // A non-positive ID means a new bill, so any row with the code counts as a duplicate;
            // for an existing bill, ID<>@billnumberid skips its own row, so re-saving bill 7 with
            // an unchanged code passes.
            if (billnumberid <= 0)
            {
                sql = string.Format(" SELECT 1 FROM {0} WHERE {1}=@billcode", priceSystemTableName, strBillCodeFiledName);
            }
            else
            {
                sql = string.Format(" SELECT 1 FROM {0} WHERE {1}=@billcode AND ID<>@billnumberid ", priceSystemTableName, strBillCodeFiledName);
            }

            var result = dbContext.Query(sql, new { billcode, billnumberid }, dbContext.Transaction).ToList<object>();
            if (result.Count() > 0)
            {
                throw new Exception(string.Format("系统数据库中已经存在与 [ {0} ] 相同编号的单据，不允许保存！", billcode));
            }
        }
        /// <summary>
        /// 检查价格单商品是否引用了库存商品表中的ID
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="details"></param>
        public static void CheckDetailsPTypeByPriceBaseData(IDbContext dbContext, List<PriceDetailEntity> details, string priceSystemTableName)
        {
            // Only products with SonNum = 0 and Deleted = 0, excluding TypeID '00000', count as
            // valid.
            var allPType = dbContext.Query<int>("SELECT PID FROM dbo.Bas_PType WHERE SonNum = 0 AND Deleted = 0 AND TypeID <> '00000'", null, dbContext.Transaction).AsList();
            Dictionary<int, int> dic = new Dictionary<int, int>();


            foreach (var item in allPType)
            {
                dic.Add(item, item);
            }

            // The first detail whose PID is not in the dictionary throws, which stops the loop.
            details.ForEach((detail) =>
            {
                //判断商品ID是否在字典中
                //不存在则抛出异常
                if (!dic.ContainsKey(detail.PID))
                {
                    // __rowIndex is zero-based, so index 0 is reported as row 1.
                    throw new Exception(string.Format("单据{3}第 [{0}] 行，[{1}]{2}不是一个有效的库存商品，请确认后重试！", detail.__rowIndex + 1, detail.usercode, detail.fullname, priceSystemTableName));
                }
            });
        }

        public static void CheckCurrencyIsExist(IDbContext dbContext, int cid)
        {
            // A currency ID of 0 skips the check entirely.
            if (cid == 0)
            {
                return;
            }

            var curr = dbContext.Query("SELECT TOP 1 1 FROM Ac_Currency WHERE CId=@cid", new { cid }, dbContext.Transaction).FirstOrDefault();

            if (curr == null)
            {
                throw new Exception("该价格表选择的币种不存在！！\r\r请确认后重试！");
            }
        }


    }
}
