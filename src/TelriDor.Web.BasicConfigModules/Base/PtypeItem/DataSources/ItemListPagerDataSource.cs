/*
 * Paged data source for the item list of one or more categories. DoQuery runs the
 * Web_GetPtypeItemList procedure with the category id and combined flag. It returns that table
 * unchanged for non-combined lists or an empty category string. For combined lists it builds a new
 * table with three fixed columns plus one column per referenced category, named by that category's
 * FullName. Each item's referenced ids are resolved to names and placed in those columns in order.
 * SetQueryParams clears caches and then overwrites the shared Params object.
 */
using TelriDor.DbConnection;
using TelriDor.Versions;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem.DataSources
{
    [Serializable]
    public class ItemListPageParams : PageBaseParams
    {
        /// <summary>
        /// 物品类别ID
        /// </summary>
        public string ItemTypeID { get; set; }

        /// <summary>
        /// 是否组合
        /// </summary>
        public int IsCombined { get; set; }
    }

    [Serializable]
    public class ItemListPagerDataSource : DbPagerDataSource
    {
        /// <summary>
        /// Params is the same object passed to the constructor, and SetQueryParams changes it in
        /// place.
        /// </summary>
        protected ItemListPageParams Params { get; set; }

        public ItemListPagerDataSource(ItemListPageParams pageParams)
        {
            this.Params = pageParams;
        }

        #region DbPagerDataSource 成员

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns>返回数据</returns>
        protected override DataTable DoQuery()
        {

            using (DbHelper dbHelper = this.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                dbHelper.AddParameter("@itemtypeid", this.Params.ItemTypeID);
                dbHelper.AddParameter("@iscombined", this.Params.IsCombined);
                
                // A combined flag of 0 returns the procedure result as is; any other value takes
                // the pivot path.
                if (this.Params.IsCombined == 0)
                {
                    return dbHelper.ExecuteProcedure("Web_GetPtypeItemList");
                }
                else
                {
                    DataTable dataTable = new DataTable();
                    
                    DataTable dt = dbHelper.ExecuteProcedure("Web_GetPtypeItemList");

                    // ItemTypeID is a string that f_split2 splits on commas, so it can name
                    // several categories.
                    if (this.Params.ItemTypeID.Length > 0)
                    {
                        string strSql = "SELECT 0 AS selected,ReferenceItemTypeID FROM Bas_PType_ItemType where ItemTypeID IN (SELECT value FROM dbo.f_split2(@itemtypeids, ','))";
                        Galbenia.Web.Script.HashObject typePara = new Galbenia.Web.Script.HashObject();
                        typePara.Add("@itemtypeids", this.Params.ItemTypeID);
                        string itemTypeIds = null;
                        // Only the first matching row's ReferenceItemTypeID is used. Its 'я'
                        // separators become commas so f_split2 can split it, for example "3я7"
                        // becomes "3,7".
                        if (dbHelper.ExecuteSQL(strSql, typePara).Rows.Count != 0)
                        {
                            itemTypeIds = dbHelper.ExecuteSQL(strSql, typePara).Rows[0]["referenceitemtypeid"].ToString().Replace('я', ',');
                        }
                        // With no matching row, the id list falls back to "0" so the header query
                        // still gets a value.
                        if (itemTypeIds == null)
                        {
                            itemTypeIds = "0";
                        }
                        strSql = "SELECT 0 AS selected,FullName FROM Bas_PType_ItemType where ItemTypeID IN (SELECT value FROM dbo.f_split2(@refitemtypeids, ','))";
                        Galbenia.Web.Script.HashObject headPara = new Galbenia.Web.Script.HashObject();
                        headPara.Add("@refitemtypeids", itemTypeIds);
                        
                        DataTable dtHead = dbHelper.ExecuteSQL(strSql, headPara);

                        // Columns 0 to 2 are fixed. Each header name is then added as a column, so
                        // two categories with the same FullName would make Columns.Add throw
                        // DuplicateNameException.
                        dataTable.Columns.Add("itemid");
                        dataTable.Columns.Add("itemtypeid");
                        dataTable.Columns.Add("referenceitemid");

                        foreach (DataRow dataRow in dtHead.Rows)
                        {
                            dataTable.Columns.Add(dataRow["fullname"].ToString());
                        }
                        
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            object refrerID = dt.Rows[i]["referenceitemid"];
                            // Names come back ordered by the split result's ID column, and they
                            // are written into the header columns in that order.
                            strSql = "SELECT  0 AS selected, FullName FROM Bas_PType_Item i INNER JOIN(SELECT * FROM dbo.f_split2(@refrerID, ',')) a ON i.itemid = a.value ORDER BY a.ID ";

                            Galbenia.Web.Script.HashObject para = new Galbenia.Web.Script.HashObject();
                            para.Add("@refrerID", refrerID);
                            DataTable dtHeadName = dbHelper.ExecuteSQL(strSql, para);

                            // j starts at 3, just past the fixed columns. For example, with
                            // headers "Color" and "Size" and referenceitemid "11,20", the row is
                            // itemid, itemtypeid, "11,20", then the name of item 11 and the name
                            // of item 20. Getting more names than header columns would index past
                            // the last column and throw.
                            int j = 3;
                            DataRow dr = dataTable.NewRow();
                            dr[0] = dt.Rows[i]["itemid"];
                            dr[1] = dt.Rows[i]["itemtypeid"];
                            dr[2] = refrerID;
                            foreach (DataRow dataRow in dtHeadName.Rows)
                            {
                                dr[j] = dataRow["fullname"];
                                j++;
                            }

                            dataTable.Rows.Add(dr);
                        }

                        return dataTable;
                    }
                    else
                    {
                        return dt;
                    }
                }
                
                
            }
        }

        /// <summary>
        /// Both caches are cleared before the null check, so even an empty call forces a fresh
        /// query. An empty call leaves Params unchanged.
        /// </summary>
        public override void SetQueryParams(IHashObject queryParams)
        {
            this.InvalidateCache();
            Settings.CacheProvider.ClearAll();
            if (queryParams == null || queryParams.Count == 0)
            {
                return;
            }
            this.Params.ItemTypeID = queryParams.GetValue<string>("itemtypeid");
            this.Params.IsCombined = queryParams.GetValue<int>("iscombined");
        }

        #endregion
    }

}
