/*
 * Serves the price-rule priority page and saves a reordered rule list. Initialize puts the set
 * permission, the version flag and a data source for the default type into the page context. Save
 * turns the submitted order into a two-column table and passes it, with the type id, to the
 * Gp_SavePriceRulePriority stored procedure.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using TelriDor.DbConnection;

using TelriDor.Web.BasicConfigModules.Base.PriceInfo.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;


namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    //后台控制器
    [NeedLogin]
    public class PriceRulePrioritySet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["canset"] = LimitSetting.LIMIT_PRICE_RULEPRIORITY_SET;
            Context["IsT9Version"] = VersionInfo.IsS9Version();

            /*查询参数*/

            IHashObject bo = new Galbenia.Web.Script.HashObject();
            // The data source always starts on type 00000, but Save accepts whatever stypeid the
            // client sends.
            bo["Stypeid"] = "00000"; //优先级排序hashobject

            Context["PriceRulePrioritySetDataSource"] = new PriceRulePrioritySetDataSource(bo, ConnectionUtils.GetSessionConnectionString);
        }

        /// <summary>
        /// 保存优先级顺序
        /// </summary>
        /// <param name="data"></param>
        /// <param name="stypeid"></param>
        /// <returns></returns>
        [WebMethod]
        public int Save(List<PriceRulePriorityDto> data, string stypeid)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("PriceRuleID", typeof(int));
            dt.Columns.Add("SortID", typeof(int));
            for (int i = 0; i < data.Count; i++)
            {
                System.Data.DataRow dr = dt.NewRow();
                dr["PriceRuleID"] = data[i].priceruleid;
                // Sort numbers follow list position starting at 1. For example, rules [7, 3] store
                // rule 7 with SortID 1 and rule 3 with SortID 2. An empty list sends an empty
                // table.
                dr["SortID"] = i + 1;
                dt.Rows.Add(dr);
            }
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@Stypeid", stypeid);
                para.Add("@newtable", dt);
                // The procedure's return value goes back to the client unchanged as the save
                // result.
                int ret = dbContext.ExecuteReturnValueProcedure("Gp_SavePriceRulePriority", para);
                if (ret > 0)
                {
                    stypeid = (stypeid == "00000") ? "-99999" : stypeid;
                }
                return ret;
            }
        }
    }

}
