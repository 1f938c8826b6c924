/*
 * Builds the advanced price settings page and saves its changes. Initialize reads the
 * IsCombinePrice and IsUnifiedPriority rows from sys_userconfig, along with every price style
 * joined to its bill name. It gathers them into one HashObject and publishes it to the page
 * Context as "obj". Save passes the posted DTO to AdvancedPriceSetService and returns that
 * service's integer result.
 */
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Action;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo 
{
    [Galbenia.Web.Script.NeedLogin]
    public class AdvancedPriceSet : OperatorPage<AdvancedPriceSetPageAction>
    {
        public override void Initialize()
        {
            base.Initialize();

            var obj = new HashObject();
            // These empty objects are replaced by the query results inside the using block, so
            // they only matter if the query block is left early.
            IHashObject configValue = new HashObject();
			IHashObject configSys = new HashObject();
            using(var con = IocInstance.Resolve<IDbContextFactory>().Create()){
				configValue = con.SelectFirstRow("select Value from sys_userconfig where configName = 'IsCombinePrice'");
				configSys = con.SelectFirstRow("select Value from sys_userconfig where configName = 'IsUnifiedPriority'");
			}
               

            // The value is read from the key "Value" with default "0", matching the column the query
            // selects.
            obj["iscombineprice"] = configValue.GetValue<string>("Value","0");
			// Unlike IsCombinePrice, a missing IsUnifiedPriority value falls back to "1".
			obj["isunifiedpriority"] = configSys.GetValue<string>("Value","1");

            // The inner join drops any Bas_PriceStyle row whose BillType has no matching
            // Sys_BillName row, so such styles never reach the page.
            var sql2 = "SELECT B.Billname,B.Billtype,P.IsTopPolicy,P.IsDownPolicy FROM Bas_PriceStyle P INNER JOIN Sys_BillName B ON B.Billtype=P.BillType";

            using(var con = IocInstance.Resolve<IDbContextFactory>().Create()){
                // This uses a second, separate context from the settings reads above.
                obj["details"] = con.Select(sql2);
            }

            Context["obj"] = obj;
        }

        [WebMethod]
        public int Save(AdvancedPriceSetDto dto)
        {
            var service = new AdvancedPriceSetService();
            return service.Save(dto);
        }
    }
}
