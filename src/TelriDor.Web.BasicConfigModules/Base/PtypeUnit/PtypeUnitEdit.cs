/*
 * Drives the product unit edit form, which requires login. Initialize and the GetPTypeUnitEntry
 * web method share the same navigation logic. Both look up the list data source registered under
 * pageid, find the row whose UID matches, and ask PtypeUnitDs for the previous, next, first and
 * last UIDs. Each move that is impossible is marked with "gobtn-disabled". DoSave passes the DTO
 * to PtypeUnitHelper and then clears the whole cache provider.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageReferences;
using System.Data;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageAction;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit
{
    [NeedLogin]
    public class PtypeUnitEdit : OperatorPage<PTypeUnitEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = "";
            // An optype of "a" selects the add limit; any other value is treated as an edit and
            // also sets the title suffix.
            if (pageParams["optype"].ToString() == "a")
            {
                Context["isModify"] = LimitSetting.LIMIT_PTYPE_UNIT_ADD;
            }
            else
            {
                Context["isModify"] = LimitSetting.LIMIT_PTYPE_UNIT_MODIFY;
                Context["title"] = "--" + "修改";
            }
            int preUid = -1;
            int nextUid = -1;
            int firstUid = -1;
            int lastpa = -1;
            // Missing keys fall back to an empty string or 0. Without a pageid the lookup below is
            // skipped, all links stay -1 and every button is disabled.
            string pageid = pageParams.ContainsKey("pageid") ? pageParams["pageid"].ToString() : "";
            string sort = pageParams.ContainsKey("sort") ? pageParams["sort"].ToString() : "";
            string order = pageParams.ContainsKey("order") ? pageParams["order"].ToString() : "";
            int uid = pageParams.ContainsKey("uid") ? Convert.ToInt32(pageParams["uid"]) : 0;
            if (!string.IsNullOrEmpty(pageid))
            {

                PtypeUnitDs ds = GetPagerDataSource(pageid) as PtypeUnitDs;
                // Reads the provider's rows through its default view and copies them into a new
                // table, so Select and IndexOf see the rows in the view's order.
                DataTable redisData = ds.GetQuery(false).DefaultView.ToTable();
                // Matches on UID; if nothing matches, all four links stay -1.
                DataRow[] currRow = redisData.Select("UID='" + uid + "'");
                if (currRow.Length > 0)
                {
                    // The row's position in the copied table, which is the index the PtypeUnitDs
                    // helpers expect.
                    int now = redisData.Rows.IndexOf(currRow[0]);
                    preUid = ds.GetPreID(redisData.Rows, now);
                    nextUid = ds.GetNextID(redisData.Rows, now);
                    firstUid = ds.GetFirstID(redisData.Rows);
                    lastpa = ds.GetLastID(redisData.Rows);
                }

            }

            Context["preuid"] = preUid;
            Context["nextuid"] = nextUid;
            Context["firstuid"] = firstUid;
            Context["lastuid"] = lastpa;
            // A move is enabled only when a target exists and the current uid is not already at
            // that end. For example, uid 7 with first 3 and previous 5 enables both moves, while
            // uid 3 as the first row disables them.
            Context["CanGoPre"] = preUid > 0 && uid != firstUid ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextUid > 0 && uid != lastpa ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstUid > 0 && uid != firstUid ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastpa > 0 && uid != lastpa ? "" : "gobtn-disabled";
        }

        #region 相关操作

        /// <summary>
        /// 保存修改或新增的商品单位
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public string DoSave(PtypeUnitDto dto)
        {
            // The helper returns "1" on success or the exception message on failure. The cache
            // below is cleared in both cases, and the string is returned unchanged.
            string msg = PtypeUnitHelper.DoSave(dto);
            //清空缓存
            Settings.CacheProvider.ClearAll();
            return msg;
        }
        #endregion

        #region 相关获取
        /// <summary>
        /// 获取相关用于表单显示的数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetPTypeUnitEntry(string pageid, int uid, string sort, string order)
        {
            IHashObject entry = new HashObject();

            int preUid = -1;
            int nextUid = -1;
            int firstUid = -1;
            int lastpa = -1;
            // Without a pageid no row is read, so the entry holds only the navigation keys, all -1
            // and all disabled.
            if (!string.IsNullOrEmpty(pageid))
            {

                PtypeUnitDs ds = GetPagerDataSource(pageid) as PtypeUnitDs;
                DataTable redisData = ds.GetQuery(false).DefaultView.ToTable();
                DataRow[] currRow = redisData.Select("UID='" + uid + "'");
                if (currRow.Length > 0)
                {
                    int now = redisData.Rows.IndexOf(currRow[0]);
                    preUid = ds.GetPreID(redisData.Rows, now);
                    nextUid = ds.GetNextID(redisData.Rows, now);
                    firstUid = ds.GetFirstID(redisData.Rows);
                    lastpa = ds.GetLastID(redisData.Rows);
                }
                else
                {
                    // Unlike Initialize, a missing row throws here instead of leaving the links at
                    // -1.
                    throw new Exception("该商品单位不存在或已被删除，请刷新后重新查询！");
                }
                // The row's columns become the entry's keys, and the navigation keys are added
                // after them.
                entry = ConvertIHashObject(currRow[0]);
            }
            entry["preuid"] = preUid;
            entry["nextuid"] = nextUid;
            entry["firstuid"] = firstUid;
            entry["lastuid"] = lastpa;
            entry["CanGoPre"] = preUid > 0 && uid != firstUid ? "" : "gobtn-disabled";
            entry["CanGoNext"] = nextUid > 0 && uid != lastpa ? "" : "gobtn-disabled";
            entry["CanGoFirst"] = firstUid > 0 && uid != firstUid ? "" : "gobtn-disabled";
            entry["CanGoLast"] = lastpa > 0 && uid != lastpa ? "" : "gobtn-disabled";
            return entry;
        }
        /// <summary>
        /// 将查询到的单位数据行转成IHashObject对象
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public IHashObject ConvertIHashObject(DataRow row)
        {
            if (row == null) { return null; }
            HashObject pkunit = new HashObject();
            int index = 0;
            // ItemArray follows column order, so the running index pairs each value with its
            // column name. DataTable column names are unique, so each key is added once.
            foreach (var o in row.ItemArray)
            {
                string name = row.Table.Columns[index].ColumnName;
                pkunit.Add(name, o);
                index++;
            }
            return pkunit;
        }

        #endregion
    }
    /// <summary>
    /// Simple holder for an optype string, the same key Initialize reads from pageParams.
    /// </summary>
    public class enity
    {
        public string optype { get; set; }
    }
}
