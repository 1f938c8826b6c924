/*
 * Serves the combined-item page. Initialize builds a tree of types with IsCombined set and picks
 * the first type. It then hands the same pageParams object to ItemListPagerDataSource, so the item
 * list opens on that type. GetTypeTreeData is shared by Initialize and the RefreshTypeTreeData web
 * method. It reads the types and, for each one, turns its 'я' separated reference ids into a 'я'
 * joined list of type names. PtypeItemTypeIsUse counts references straight from the database,
 * while both delete web methods go through an IPtypeItemService taken from Dependecies and
 * disposed after each call.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Versions;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using Galbenia.Dependency;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Services;
using TelriDor.Web.Config;
using TelriDor.PushMessageSDK;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem.CombinedItem
{
    /// <summary>
    /// Manages combined item types and their items; IsCombined is always forced to 1 here.
    /// </summary>
    [NeedLogin]
    public class CombinedItemList : ParamsPagerController<ItemListPageParams>
    {
        /// <summary>
        /// Source of the IPtypeItemService used by both delete web methods. It starts as the
        /// module's default provider and, being protected and not readonly, can be reassigned.
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize, so this page always lists combined types whatever
            // IsCombined held before.
            base.pageParams.IsCombined = 1;

            // Stays "0" when there are no combined types; otherwise it becomes the first type's
            // id, so the list opens on that type.
            string itemtypeid = "0";

            // The call fills itemtypeid through ref, which is why it must run before ItemTypeID is
            // assigned below.
            Context["Types"] = this.GetTypeTreeData(base.pageParams.IsCombined, ref itemtypeid);
            
            // ItemListPagerDataSource keeps this params object and reads ItemTypeID only when it
            // queries. With no combined types, the list is therefore asked for type "0".
            base.pageParams.ItemTypeID = itemtypeid;
            Context["BasicItems"] = new ItemListPagerDataSource(this.pageParams);
        }
        /// <summary>
        /// Builds a flat tree: every type sits at the root (parid 0), and cols holds the referenced
        /// type names joined by 'я'.
        /// </summary>
        private DbTreeDataSource GetTypeTreeData(int iscombined, ref string itemtypeid)
        {
            using (IDbContext dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Builds the table the tree reads: parid and itemtypeid are int columns, and the
                // other three are strings.
                DataTable dataTable = new DataTable();
                DataColumn dataCol = new DataColumn();
                dataCol.ColumnName = "parid";
                dataCol.DataType = typeof(int);
                dataTable.Columns.Add(dataCol);
                dataCol = new DataColumn();
                dataCol.ColumnName = "itemtypeid";
                dataCol.DataType = typeof(int);
                dataTable.Columns.Add(dataCol);
                dataCol = new DataColumn();
                dataCol.ColumnName = "fullname";
                dataCol.DataType = typeof(string);
                dataTable.Columns.Add(dataCol);

                dataCol = new DataColumn();
                dataCol.ColumnName = "referenceitemtypeid";
                dataCol.DataType = typeof(string);
                dataTable.Columns.Add(dataCol);
                dataCol = new DataColumn();
                dataCol.ColumnName = "cols";
                dataCol.DataType = typeof(string);
                dataTable.Columns.Add(dataCol);
                
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@iscombined",iscombined);

                // Ordered by ItemTypeID, so the first row, which sets itemtypeid, is the type with
                // the smallest id.
                string strSql = string.Format("SELECT ItemTypeID,FullName,ReferenceItemTypeID FROM Bas_PType_ItemType WHERE IsCombined=@iscombined order by ItemTypeID", iscombined);
                DataTable typeTable = dbContext.QueryDataTable(strSql, sqlParameters);
                // With no rows, itemtypeid keeps the caller's value, which is "0" from both
                // callers.
                if (typeTable.Rows.Count > 0)
                {
                    itemtypeid = typeTable.Rows[0]["itemtypeid"].ToString();
                }
                foreach (DataRow dr in typeTable.Rows)
                {
                    // The order of the names comes from the query, not from the order of the
                    // reference ids.
                    strSql = "SELECT FullName FROM Bas_PType_ItemType where ItemTypeID IN (SELECT value FROM dbo.f_split2(@referenceitemtypeids, ','))";
                    var colsParameters = new SqlDbParameters();
                    // Stored reference ids are separated by 'я', but f_split2 is given a comma
                    // list, so "3я5" is sent as "3,5".
                    colsParameters.Add("@referenceitemtypeids", dr["referenceitemtypeid"].ToString().Replace('я', ','));

                    DataTable cols = dbContext.QueryDataTable(strSql, colsParameters);
                    var colsValue = "";
                    foreach (DataRow col in cols.Rows)
                    {
                        // Each name is added with a leading 'я', and the first one is trimmed
                        // after the loop. Names A then B give "яA", then "яAяB", then "AяB". A
                        // type whose references match nothing gets an empty cols.
                        colsValue = colsValue+"я"+ col["fullname"].ToString();
                    }
                    colsValue = colsValue.TrimStart('я');
                    // Values must follow the column order parid, itemtypeid, fullname,
                    // referenceitemtypeid, cols.
                    dataTable.Rows.Add(0, Convert.ToInt32(dr["itemtypeid"]), dr["fullname"].ToString(), dr["referenceitemtypeid"], colsValue);
                }
                return new DbTreeDataSource(dataTable, "fullname", "itemtypeid", "parid", 0);
            }
        }

        [WebMethod]
        public object RefreshTypeTreeData(int iscombined)
        {
            string itemtypeid = "0";
            // Unlike Initialize, this takes iscombined from the client, so it can also rebuild a
            // tree of plain types. The first-type id it finds is thrown away and only the node
            // data is returned.
            return TreeView.GetNodeScriptData(GetTypeTreeData(iscombined, ref itemtypeid));
        }

        /// <summary>
        /// 类别是否被使用
        /// </summary>
        /// <param name="itemtypeid">物品类别ID</param>
        [WebMethod]
        public bool PtypeItemTypeIsUse(int itemtypeid)
        {
            using (IDbContext dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int result = 0;
                // One parameter set serves both count queries, since both filter on the same
                // @itemtypeid.
                SqlDbParameters sqlDbParameters = new SqlDbParameters();

                sqlDbParameters.Add("@itemtypeid", itemtypeid);

                string strSql = string.Format("SELECT count(*) FROM Bas_PType_Item WHERE ItemTypeID=@itemtypeid");

                // ExecuteFirstRowSQL gives the first row, whose column 0 holds the count.
                result = result + Convert.ToInt32(
                        dbContext.ExecuteFirstRowSQL(
                        strSql, sqlDbParameters)[0]);



                strSql = string.Format("SELECT count(*) FROM Bas_PType WHERE ItemTypeID=@itemtypeid");

                result = result + Convert.ToInt32(
                        dbContext.ExecuteFirstRowSQL(
                        strSql, sqlDbParameters)[0]);

                // A type is in use when any item or any Bas_PType row refers to it.
                return result > 0 ? true : false;
            }
        }

        /// <summary>
        /// 删除物品类型
        /// </summary>
        /// <param name="itemtypeid">物品类型ID</param>
        [WebMethod]
        public bool DeletePtypeItemType(int itemtypeid)
        {
            // Does not call PtypeItemTypeIsUse first. The service runs the delete and returns
            // false only when it throws, and true even when no row matched.
            using (IDisposableDependencyObjectWrapper<IPtypeItemService> childservice = Dependecies.GetService<IPtypeItemService>())
            {
                return childservice.Object.DeletePtypeItemType(itemtypeid);
            }
        }

        /// <summary>
        /// 删除物品
        /// </summary>
        /// <param name="itemid">物品ID</param>
        [WebMethod]
        public int DeletePtypeItem(string itemid)
        {
            using (IDisposableDependencyObjectWrapper<IPtypeItemService> childservice = Dependecies.GetService<IPtypeItemService>())
            {
                // The notice is sent before the delete and whatever its outcome.
                if (UserConfigSetting.isallchannel)
                {
                    new SendPostMessage().QQDSendMessage(0, "goodssku", UserConfigSetting.infosend, 0, 0, 0);
                }
                // Returns the service's number unchanged; PtypeItemService.DeletePtypeItem derives
                // it from the id count and the return value of GP_DelItemIds.
                return childservice.Object.DeletePtypeItem(itemid);
            }
        }
    }
}
