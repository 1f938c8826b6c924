/*
 * Page for the sale-side price rules, stored in Bas_PriceRules_Config with UseType 1. Initialize
 * binds the shared provider with use type 1. SavePriceStrategy joins an optional delete and one
 * parameterized insert per item into one batch and runs it with a single Execute call. If the
 * first item's IsSys is false, the product tag's non-system rows are cleared before the inserts.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PriceStrategy.DataSources;

using TelriDor.Web.BasicConfigModules.Base.PriceStrategy.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PriceStrategy.PageAction;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using static TelriDor.Web.Core.VersionInfo;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;


namespace TelriDor.Web.BasicConfigModules.Base.PriceStrategy.SalePriceStrategy
{
    [Galbenia.Web.Script.NeedLogin]
    public class SalePriceStrategy : OperatorPage<BuyPriceStrategyPageAction>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["list"] = new SalePriceStrategyDataSourceProvider(1);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public int SavePriceStrategy(List<PriceStrategyDto> datalist)
        {
            var DelSql = string.Empty;
            // The first item alone controls the delete. An empty list throws before any SQL runs.
            if (!datalist[0].IsSys)
            {
                // Only non-system rows (IsSys=0) for this product tag and use type 1 are removed.
                DelSql += " delete from Bas_PriceRules_Config where ProductVersion='" + ProductTag.ToString() + "' and UseType=1 and IsSys=0 ";
            }
            var param = new SqlDbParameters();
            var index = 0;
            foreach (var p in datalist)
            {
                // PriorityOrder is concatenated into the SQL, while PriceType goes through a
                // numbered parameter. Every inserted row gets IsSys 0.
                DelSql += " insert into Bas_PriceRules_Config (ProductVersion,UseType,PriorityOrder,PriceType,IsSys) VALUES('" + ProductTag.ToString() + "',1," + p.PriorityOrder + ",@PriceType" + index + ",0) ";
                // A null PriceType is written as an empty string.
                param.Add("@PriceType" + index, p.PriceType ?? string.Empty);
                index++;
            }
            using (var con = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return con.Execute(DelSql, param);
            }
        }
    }
}
