/*
 * Writes price-track option values to Bas_PriceTrackConfig in one transaction. Each dictionary key
 * is an option Name, and its value, converted to Int32, replaces that row's Value.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service
{
    public class PriceTackOptionsService : IPriceTackOptionsService
    {
        public bool SavePriceTackOptions(Dictionary<string, object> dic)
        {
            using (var cl = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                Dictionary<string, object>.KeyCollection.Enumerator enumerator = dic.Keys.GetEnumerator();
                IDbTransaction tran = cl.BeginTransaction();
                try
                {
                    // The method rolls back and returns false if any key updates no row, or if a
                    // conversion or execute throws. It commits and returns true only when every
                    // key matched a row, and an empty dictionary commits with nothing updated.
                    while (enumerator.MoveNext())
                    {
                        string str = "UPDATE Bas_PriceTrackConfig SET Value = @Value WHERE Name = @Name";
                        parameters.Add("@Name", enumerator.Current);
                        // Convert.ToInt32 accepts numbers and numeric strings, so "1" gives 1; a
                        // non-numeric value throws and is handled in the catch.
                        parameters.Add("@Value", Convert.ToInt32(dic[enumerator.Current]));
                        if (cl.Execute(str, parameters, tran) <= 0)
                        {
                            cl.Rollback();
                            return false;
                        }
                    }
                }
                catch
                {
                    cl.Rollback();
                    return false;
                }
                cl.Commit();
                return true;
            }
        }

    }
}
