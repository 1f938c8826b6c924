/*
 * List page for stock types. Initialize publishes permission flags, the finance setting and a data
 * provider built from the page parameters as the list source. GetMaxUsercode returns the top
 * UserCode, or an empty string when the table has no rows. BatchDelete deletes the requested ids
 * that no product references and returns the ones that remain, each with an error text.
 */
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using JalviTec.ORM;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.BasicConfigModules.Base.PtypeStock
{
    /// <summary>
    /// List page for stock types; adding needs both the add right and the right to view accounts.
    /// </summary>
    [NeedLogin]
    public class PtypeStockLine : ParamsPagerController<PtypeStockParam>
    {
        public override void Initialize()
        {
            Context["isUseAdd"] = LimitSetting.LIMIT_PTYPESTOCKTYPE_ADD && LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;
            Context["isUseEdit"] = LimitSetting.LIMIT_PTYPESTOCKTYPE_MODIFY;
            Context["isUseDelete"] = LimitSetting.LIMIT_PTYPESTOCKTYPE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPESTOCKTYPE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PTYPESTOCKTYPE_EXPORT;


            // The data provider built here is the pager source that the edit page later finds by
            // its page id.
            Context["CurrencyList"] = new PtypeStockDataProvider(pageParams);
            Context["finance"] =TelriDor.Web.Config.UserConfigSetting.Finance;
        }

        [WebMethod]
        public string GetMaxUsercode()
        {
            // The row chosen is the highest UserCode by the column's sort order.
            var sql = "select top 1 UserCode from Bas_ptypestocktype  order by UserCode desc";
            string usercode = "";
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                usercode = context.ExecuteScalar<string>(sql, null);
            }
            // An empty table yields null here, which becomes an empty string for the caller.
            if (usercode != null)
            {
                return usercode;
            }
            return "";
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [WebMethod]
        public Galbenia.Web.Script.IHashObjectList BatchDelete(string ids)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                //删除时 判断是否有相关单据使用 有使用的先不删除 提示！
                var sql = @"delete pst from Bas_ptypestocktype pst inner join f_split(@ids,',')f on pst.id=f.a left join Bas_PType p on f.a=p.stocktypeid where ISNULL(p.PID,0)=0;
                    select pst.FullName,'该商品存货类型已经在商品中使用过，不能删除' as error from Bas_ptypestocktype pst inner join f_split(@ids,',')f on pst.id=f.a ";
                var p = new SqlDbParameters();
                // The ids arrive as one comma-separated string and are split inside SQL by
                // f_split, so no list is built in C#.
                p.Add("@ids", ids);

                // The rows come from the second statement, which runs after the delete. They are
                // the requested ids still present, meaning those a product uses, each carrying the
                // error text. An empty result means every existing id was deleted. Ids that never
                // existed produce no row.
                return context.Select(sql, p, fieldNameToLower: true);

            }
        }
    }
}
