/*
 * Pager data source for card types. DoQuery runs the Web_nVipCardSet stored procedure with no
 * parameters and passes the table to GetResultDataTable, which adds three display columns built
 * from code columns. SetQueryParams ignores its argument and only drops the cached result, so the
 * next request queries again.
 */
using System;
using System.Data;
using System.IO;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.UI.VipCardTypeSet.DataSources
{
    [Serializable]
    public class VipCardTypeSetPagerDataSource : DbPagerDataSource
    {
        public VipCardTypeSetPagerDataSource()
        {

        }
        protected override DataTable DoQuery()
        {
            using (var cnn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dt = cnn.
                    QueryDataTable("Web_nVipCardSet", null, null, null, CommandType.StoredProcedure);
                return GetResultDataTable(dt);
            }
            
        }
        public override void SetQueryParams(IHashObject queryParams)
        {
            InvalidateCache();
        }


        public DataTable GetResultDataTable(DataTable dt)
        {
            // Columns.Add throws if a column of that name already exists, so a table can go
            // through this method only once.
            dt.Columns.Add("yh", typeof(string));
            dt.Columns.Add("jf", typeof(string));
            dt.Columns.Add("vd", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                // Convert.ToInt32 throws on DBNull; a code outside 0 to 10 matches no case and
                // leaves yh as DBNull.
                switch (Convert.ToInt32(dr["discounttype"]))
                {
                    case 0:
                        dr["yh"] = "无优惠";
                        break;
                    case 1:
                        dr["yh"] = "预设折扣1";
                        break;
                    case 2:
                        dr["yh"] = "预设折扣2";
                        break;
                    case 3:
                        dr["yh"] = "预设折扣3";
                        break;
                    case 4:
                        dr["yh"] = "预设折扣4";
                        break;
                    case 5:
                        dr["yh"] = "会员价1";
                        break;
                    case 6:
                        dr["yh"] = "会员价2";
                        break;
                    case 7:
                        dr["yh"] = "会员价3";
                        break;
                    case 8:
                        dr["yh"] = "会员价4";
                        break;
                    case 9:
                        dr["yh"] = "会员价5";
                        break;
                    case 10:
                        dr["yh"] = "按卡类型";
                        break;
                }
                // Only 0 (no points) and 1 (earns points) get a label; any other value leaves jf
                // empty.
                switch (Convert.ToInt32(dr["ifPoint"]))
                {
                    case 0:
                        dr["jf"] = "不积分";
                        break;
                    case 1:
                        dr["jf"] = "参与积分";
                        break;
                }
                // Appends a unit to the stored length: 0 is years, 1 months and 2 days. For
                // example, ValidDate 6 with ValidType 1 gives "6月"; any other type leaves vd
                // empty.
                switch (Convert.ToInt32(dr["ValidType"]))
                {
                    case 0:
                        dr["vd"] = dr["ValidDate"] + "年";
                        break;
                    case 1:
                        dr["vd"] = dr["ValidDate"] + "月";
                        break;
                    case 2:
                        dr["vd"] = dr["ValidDate"] + "天";
                        break;
                }
            }
            return dt;
        }


    }
}
