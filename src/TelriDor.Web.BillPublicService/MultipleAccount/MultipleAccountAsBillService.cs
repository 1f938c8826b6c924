/*
 * Reads a bill's per-account settlement rows, falling back to one row for a single account when
 * the bill has none. The query-params overload is the entry point. It first calls the bill-number
 * overload, which reads Bill_MulAccount rows LEFT JOINed to Ac_Items and Bas_VipCard. Only if that
 * yields nothing does it call the private Ac_Items lookup.
 */
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System.Text;
using System.Linq;
using System;

namespace TelriDor.Web.BillPublicService.MultipleAccount
{
    /// <summary>
    /// 多账户业务类
    /// </summary>
    public class MultipleAccountAsBillService : ITransientDependency
    {
        /// <summary>
        /// 查询单据多账户数据（如果为空返回单账户数据）
        /// </summary>
        /// <param name="db"></param>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public List<ATypeDetailEntity> GetAtypeDetails(IDbContext db, MultipleAccountQueryParams queryParams)
        {
            // A null query result is treated as an empty list, so the count check below cannot
            // fail.
            List<ATypeDetailEntity> result = this.GetAtypeDetails(db, queryParams.BillType, queryParams.BillnumberId) ?? new List<ATypeDetailEntity>();
            // The fallback needs both an empty result and a positive AId. For example, a new bill
            // with BillnumberId 0 and AId 5 gets one row for account 5. With AId 0 it gets an
            // empty list.
            if (result.Count <= 0 && queryParams.AId > 0)
            {
               return GetACItemsDetails(db, queryParams);
            }
            return result;
        }

        /// <summary>
        /// 查询多账户数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public List<ATypeDetailEntity> GetAtypeDetails(IDbContext db, int billtype, long billnumberid)
        {
            StringBuilder appendSQL = new StringBuilder();
            // totalinmoney is selected twice so that both TotalInMoney and Total hold the same
            // stored amount. The LEFT JOINs keep a row even when its account or card record is
            // missing; the joined columns are then null.
            appendSQL.AppendLine(@"
                                    SELECT b.Id,b.billnumberid,b.billtype
                                                        ,b.totalinmoney
                                                        ,b.totalinmoney as total
                                                        ,b.ntotalinmoney
                                                        ,b.comment
                                                        ,b.tradeno
                                                        ,b.paytype
                                                        ,b.vipid
                                                        ,bvc.totalmoney as viptotal
                                                        ,bvc.vipcardcode
                                                        ,b.AID
		                                                ,ai.ParID
                                                        ,ai.UserCode
                                                        ,ai.FullName AS afullname ");
            appendSQL.AppendLine(" FROM Bill_MulAccount b LEFT JOIN dbo.Ac_Items ai ON b.AID = ai.AId\r\n                                                    LEFT JOIN dbo.Bas_VipCard bvc ON b.VipID = bvc.ID");
            // The parameter is spelled @bilnumberid here and must match the name added below.
            appendSQL.AppendLine("WHERE b.BillNumberId =@bilnumberid  and b.billtype =@billtype ");
            var param = new SqlDbParameters();
            param.Add("@bilnumberid", billnumberid);
            param.Add("@billtype", billtype);
            return db.Query<ATypeDetailEntity>(appendSQL.ToString(), param).ToList();
        }

        private List<ATypeDetailEntity> GetACItemsDetails(IDbContext db, MultipleAccountQueryParams queryParams) {
            // top 1 returns at most one row. billtype is echoed from the parameter and atypeid
            // comes from typeid. Amount fields stay at their defaults, and an unknown AId gives an
            // empty list.
            string sql = @" SELECT  top 1   ai.aid, @billtype  as billtype , ai.parid ,ai.typeid as atypeid  ,ai.fullname as afullname  FROM dbo.Ac_Items ai  WHERE AId = @aid";
            var param = new SqlDbParameters();
            param.Add("@billtype", queryParams.BillType);
            param.Add("@aid", queryParams.AId);
            return db.Query<ATypeDetailEntity>(sql, param).ToList();
        }


    }
}
