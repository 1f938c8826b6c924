/*
 * Finds the leaf accounts under fixed account codes for the logged-in Sid. Each method loads, in
 * one SQL query, the row with the code together with every row whose TypeId starts with that row's
 * TypeId, limited by Sid, AcType 1 and a ValidCid condition. From the code's row it then walks
 * down, each time taking the child with the smallest Id, until it reaches a row whose SonNum is 0.
 * GetBtypeAccount does this for five codes and returns a dictionary keyed by code; GetStockAccount
 * does it for one code and returns the row or null.
 */
using Ac.IBusiness.BasicSet.Finance;

using Ac.Model;
using Ac.Model.System.Manage;
using Ac.Model.System.Manage.Finance;
using Models;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;

namespace Ac.Business.Manage.Finance
{
    public class FinanceInitAccountService : IFinanceInitAccountService
    {
        public Dictionary<string, Ac_Bas_Account_Dto> GetBtypeAccount(FinanceTotalParams par)
        {
            // DISTINCT keeps a row once when it lies under more than one code's prefix, which
            // matters because the SingleOrDefault calls below would otherwise see duplicates.
            var sql = @"
                   SELECT distinct a.Id, a.Sid, a.TypeId, a.ParId, a.Leveal , a.SonNum, a.SonCount, a.UserCode, a.FullName 
                    FROM dbo.Ac_Bas_Account a JOIN(
                       SELECT TypeId FROM dbo.Ac_Bas_Account WHERE Sid = @Sid AND AcType =1 
                            AND UserCode IN ('1122','1123','2202','2203','220202')
                       ) b ON a.TypeId LIKE b.TypeId+'%'
                   AND a.Sid = @Sid AND a.AcType = 1 
                   AND (ValidCid = @Cid OR ValidCid = 9999 OR a.SonNum > 0)";
            // A Cid of 1 is sent as 0. Rows with SonNum above 0 pass whatever their ValidCid, so
            // parents stay available for the descent.
            var list = DbManger.Ado.SqlQuery<Ac_Bas_Account_Dto>(sql, new
            { Sid = LoginUserInfo.Sid, Cid = par.Cid == 1 ? 0 : par.Cid });

            string[] acEntities = { "1122", "1123", "2202", "2203", "220202" };
            var dic = new Dictionary<string, Ac_Bas_Account_Dto>();
            int minId = 0;
            // A code is left out when its row is missing, or when the descent stops at a parent
            // because none of its children were returned.
            foreach (var usercode in acEntities)
            {
                // SingleOrDefault throws if two returned rows share this code.
                var node = list.SingleOrDefault(p => p.UserCode == usercode);
                if (node != null)
                {
                    if (node.SonNum > 0)
                    {
                        do
                        {
                            // Children are the rows whose ParId equals the node's TypeId. If their
                            // Ids are 12 and 7, the row with Id 7 is taken and the loop repeats
                            // from it.
                            var temp = list.Where(p => p.ParId == node.TypeId);
                            if (temp.Count() == 0) break;
                            minId = temp.Min(p => p.Id);
                            node = temp.First(p => p.Id == minId);
                        }
                        while (node.SonNum != 0);
                    }
                    if (node.SonNum == 0)
                    {
                        dic.Add(usercode, node);
                    }
                }
            }

            return dic;
        }

        public Ac_Bas_Account_Dto GetStockAccount(FinanceTotalParams par)
        {
            // Unlike GetBtypeAccount, this query has no DISTINCT, and par is not used: Cid is
            // always sent as 0.
            var sql = @"
                   SELECT a.Id, a.Sid, a.TypeId, a.ParId, a.Leveal , a.SonNum, a.SonCount, a.UserCode, a.FullName 
                    FROM dbo.Ac_Bas_Account a JOIN(
                       SELECT TypeId FROM dbo.Ac_Bas_Account WHERE Sid = @Sid AND AcType =1 
                            AND UserCode = '1405'
                       ) b ON a.TypeId LIKE b.TypeId+'%'
                   AND a.Sid = @Sid AND a.AcType = 1 
                   AND (ValidCid = @Cid OR ValidCid = 9999 OR a.SonNum > 0)";
            var list = DbManger.Ado.SqlQuery<Ac_Bas_Account_Dto>(sql, new { Sid = LoginUserInfo.Sid, Cid = 0, });
            int minId = 0;

            var node = list.SingleOrDefault(p => p.UserCode == "1405");

            // Null is returned when no row carries the code.
            if (node == null)
            {
                return node;
            }

            if (node.SonNum > 0)
            {
                do
                {
                    var temp = list.Where(p => p.ParId == node.TypeId);
                    // Breaking here returns a row whose SonNum is still above 0, because the loop
                    // stopped before reaching a leaf.
                    if (temp.Count() == 0) break;
                    minId = temp.Min(p => p.Id);
                    node = temp.First(p => p.Id == minId);
                }
                while (node.SonNum != 0);
            }
            return node;
        }
    }
}
