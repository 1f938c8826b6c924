/*
 * Backs a settings page where each user ticks which account items appear in the boss report, and
 * saves those choices. Initialize reads the saved entries for the session's EID from
 * Sys_BossListConfig and expands them into a plain array of typeids. It then loads four item trees
 * from Ac_Items and runs each row through ConvertHashFromRow, which marks the row selected when it
 * is saved or is a prefix of a saved id. SaveData rewrites the user's rows and sets Flag so the
 * next Initialize can rebuild the same ticks from the stored prefixes.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.ReportModules.Stat
{
    public class BossListConfig : ParamsPagerController<BossListConfigPageParam>
    {

        /// <summary>
        /// 初始化界面参数
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // One list per tree, bound to the page as list, list1, list2 and list3 in the same
            // order.
            IHashObjectList plist1 = new HashObjectList();
            IHashObjectList plist2 = new HashObjectList();
            IHashObjectList plist3 = new HashObjectList();
            IHashObjectList plist4 = new HashObjectList();

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // A Flag 1 row selects every item whose typeid starts with the stored id, and a
                // Flag 0 row selects only the exact id, so the result holds every typeid that
                // should show as ticked.
                var dt = db.QueryDataTable(@"SELECT typeid 
                                                    FROM  (
                                                    SELECT a.typeid FROM dbo.Ac_Items a,Sys_BossListConfig b WHERE a.typeid LIKE b.atypeid+'%' AND b.flag=1  AND b.eid=@EID
                                                    UNION ALL
                                                    SELECT a.typeid FROM dbo.Ac_Items a,Sys_BossListConfig b WHERE a.typeid= b.atypeid AND b.flag=0 AND b.eid=@EID
                                                    )a ORDER BY typeid", new SqlDbParameters { { "@EID", SessionManager.EID } });

                // The array is filled in the order the query sorts, by typeid; it is empty when
                // the user has nothing saved, and then every row comes out unselected.
                var arrValue = new string[dt.Rows.Count];

                int i = 0;

                foreach (DataRow row in dt.Rows)
                {
                    arrValue[i] = row["typeid"].ToString();
                    i++;
                }
                string sql = string.Empty;

                //头 01
                sql = "select 1 as flag,sonnum,aid,typeid,REPLICATE(' ',(Level-2)*5)+fullname as fullname,Level-1 as Level from Ac_Items where typeid LIKE '00003%' and typeid<>'00003' ORDER BY typeid  ";

                foreach (DataRow dr in db.QueryDataTable(sql).Rows)
                {
                    plist1.Add(ConvertHashFromRow(dr, arrValue));
                }
                //明细 0100001
                sql = "select  1 as flag,sonnum,aid,typeid,REPLICATE(' ',(Level-2)*5)+fullname as fullname,Level-1 as Level from Ac_Items where typeid LIKE '00004%'  and typeid<>'00004'  ORDER BY typeid  ";

                foreach (DataRow dr in db.QueryDataTable(sql).Rows)
                {
                    plist2.Add(ConvertHashFromRow(dr, arrValue));
                }
                //01头 010001
                sql = "select  1 as flag,sonnum,aid,typeid,REPLICATE(' ',(Level-2)*5)+fullname as fullname,Level-1 as Level from Ac_Items where typeid LIKE '0000100003%'  and typeid<>'0000100003'  ORDER BY typeid  ";

                foreach (DataRow dr in db.QueryDataTable(sql).Rows)
                {
                    plist3.Add(ConvertHashFromRow(dr, arrValue));
                }
                //01明细 01000001
                sql = "select  1 as flag,sonnum,aid,typeid,REPLICATE(' ',(Level-2)*5)+fullname as fullname,Level-1 as Level from Ac_Items where typeid LIKE '0000100004%'  and typeid<>'0000100004'  ORDER BY typeid  ";

                foreach (DataRow dr in db.QueryDataTable(sql).Rows)
                {
                    plist4.Add(ConvertHashFromRow(dr, arrValue));
                }

                this.Context["list"] = plist1;
                this.Context["list1"] = plist2;
                this.Context["list2"] = plist3;
                this.Context["list3"] = plist4;
            }
        }

        /// <summary>
        /// Builds the bound row with typeid, fullname and a selected flag. The row is selected when
        /// its typeid is in arrValue, or when any entry in arrValue starts with it, so a parent
        /// shows as ticked when one of its descendants is saved. For example, with "0000300102"
        /// saved, the row "00003001" is selected because IndexOf returns 0.
        /// </summary>
        public IHashObject ConvertHashFromRow(DataRow dr, string[] arrValue)
        {

            var hash = new HashObject();

            var typeid = dr["typeid"].ToString();
            hash.Add("typeid", typeid);
            hash.Add("fullname", dr["fullname"]);
            bool visible = false;
            if (arrValue.Contains(typeid))
            {
                visible = true;
            }
            else
            {
                foreach (string s in arrValue)
                {
                    if (s.IndexOf(typeid) == 0)
                    {
                        visible = true;
                    }
                }
            }
            hash.Add("selected", visible);

            return hash;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public int SaveData(System.Collections.Generic.List<string> items)
        {
            try
            {
                // The same parameter set carries @EID for the delete, the inserts and the update,
                // plus one @ItemN per item.
                var paramSet = new SqlDbParameters { { "@EID", SessionManager.EID } };
                var sql = "delete from sys_BossListConfig where eid=@EID ";
                // With no items only the delete and the flag update run, which clears the user's
                // selection.
                if (items.Count > 0)
                {
                    sql += "INSERT INTO sys_BossListConfig(ATypeId,eid,Flag) Values ";
                }
                for (int i = 0; i < items.Count; i++)
                {
                    // Every item is first inserted with Flag 1, which means the item and all its
                    // descendants.
                    var v = "(@Item{0},@EID,{1}),";
                    sql += string.Format(v, i, 1);
                    paramSet.Add("@Item" + i, items[i]);
                }
                // This removes the trailing comma after the last VALUES tuple. When items is
                // empty, there is no comma and the delete statement is left as it is.
                sql = sql.TrimEnd(',');
                // Sets Flag to 0 on any saved id that is a prefix of another saved id for the same
                // eid. For example, saving "00003001" and "0000300102" leaves the first at Flag 0,
                // so it matches exactly, and the second at 1, so its subtree expands. Without
                // this, the parent would pull in all its children when the page is read back.
                sql += @"UPDATE sys_BossListConfig SET Flag=0 WHERE eid=@EID AND ATypeID IN (
                        SELECT DISTINCT a.ATypeID from sys_BossListConfig a
                        inner JOIN sys_BossListConfig b on b.ATypeID like  a.ATypeID + '%'  AND b.ATypeID<> a.ATypeID AND b.eid=a.eid
                        WHERE a.eid=@EID)";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    // Returns what Execute reports for the batch. Any exception is swallowed and
                    // turned into -1 below.
                    return db.Execute(sql, paramSet);
                }
            }
            catch
            {
                return -1;
            }
        }
    }
}
