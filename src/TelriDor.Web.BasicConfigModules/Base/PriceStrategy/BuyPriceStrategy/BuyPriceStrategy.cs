/*
 * Page for the purchase-side price rules, stored in Bas_PriceRules_Config with UseType 2.
 * Initialize binds the shared provider with use type 2. SavePriceStrategy builds a single SQL
 * batch and runs it in one Execute call, returning that call's result. Unless the first item has
 * IsSys set, the batch first deletes this product tag's non-system rows. It then inserts one row
 * per item, passing PriceType as a parameter.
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


namespace TelriDor.Web.BasicConfigModules.Base.PriceStrategy.BuyPriceStrategy
{
    [Galbenia.Web.Script.NeedLogin]
    public class BuyPriceStrategy : OperatorPage<BuyPriceStrategyPageAction>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["list"] = new SalePriceStrategyDataSourceProvider(2);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public int SavePriceStrategy(List<PriceStrategyDto> datalist)
        {
            var DelSql = string.Empty;
            // Only the first item's IsSys decides whether old rows are deleted. An empty list
            // throws here.
            if (!datalist[0].IsSys)
            {
                // Only non-system rows (IsSys=0) for this product tag and use type 2 are removed.
                DelSql += " delete from Bas_PriceRules_Config where ProductVersion='" + ProductTag.ToString() + "' and UseType=2 and IsSys=0 ";
            }
            var param = new SqlDbParameters();
            var index = 0;
            foreach (var p in datalist)
            {
                // Each insert gets its own parameter name, and IsSys is written as 0 whatever the
                // DTO says. Two items produce @PriceType0 and @PriceType1.
                DelSql += " insert into Bas_PriceRules_Config (ProductVersion,UseType,PriorityOrder,PriceType,IsSys) VALUES('" + ProductTag.ToString() + "',2," + p.PriorityOrder + ",@PriceType" + index + ",0) ";
                // A null PriceType is stored as an empty string.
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
