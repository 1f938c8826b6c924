/*
 * Supplies the product stock type list from memory for paged pages and finds neighbouring record
 * ids in it. Query loads every row of bas_ptypestocktype with three account names and a type
 * label, ordered by user code. SetQueryParams clears the cache before copying the filters, so the
 * next read queries again. The four id helpers walk a row collection, skip rows whose id is empty
 * and return -1 when no id is found; PtypeStockEdit uses them to enable its previous, next, first
 * and last buttons.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeStock
{
    [Serializable]
    public class PtypeStockDataProvider : MemoryDataProviderBase<PtypeStockParam>
    {

        public PtypeStockDataProvider(PtypeStockParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }


        protected override System.Data.DataTable Query()
        {

            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                // Left joins keep stock types whose account ids match no account, with null names;
                // the case maps type 0 and 1 to two fixed labels and any other value to a third.
                var sql = @"select pst.*,ac1.FullName as gainitemname,ac2.FullName as costitemname,ac3.FullName as accountitemname,case  pst.type when  0 then '商品(产成品)' when 1 then '原材料(半成品)' else '服务(劳务)' end as typename from bas_ptypestocktype pst 
left join Ac_Bas_Account ac1 on pst.gainitemid=ac1.id left join Ac_Bas_Account ac2 on pst.costitemid=ac2.Id left join Ac_Bas_Account ac3 on pst.accountitemid=ac3.Id order by usercode";
                // The statement takes no parameters.
                return context.QueryDataTable(sql, null);
            }


        }

        public override void SetQueryParams(PtypeStockParam argument)
        {
            // The cache is cleared first, so a list read after this call runs Query again.
            this.InvalidateCache();
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.FullName = argument.FullName;
        }

        /// <summary>
        /// Scans forward from the row after now. With ids [5, "", 9] and now 0, row 1 is skipped as
        /// empty and 9 is returned; when now is the last index the loop never runs and -1 comes
        /// back. A non-numeric id makes int.Parse throw.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["id"].ToString()))
                {
                    return int.Parse(rows[now + 1]["id"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// Mirror of GetNextID going backwards: with ids [5, "", 9] and now 2 it returns 5, and
        /// with now 0 it returns -1.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["id"].ToString()))
                {
                    return int.Parse(rows[now - 1]["id"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first non-empty id from the top, or -1 for an empty collection.
        /// </summary>
        public int GetFirstID(DataRowCollection rows) {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["id"].ToString()))
                {
                    return int.Parse(rows[i]["id"].ToString());
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first non-empty id from the bottom, or -1 when every id is empty.
        /// </summary>
        public int GetLastID(DataRowCollection rows) {
            for (int i = rows.Count-1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["id"].ToString()))
                {
                    return int.Parse(rows[i]["id"].ToString());
                }
            }

            return -1;
        }
    }
}
