/*
 * Serves the basic free-item list page. Initialization loads the non-combined item types as a flat
 * tree and builds a pager data source over the items, starting on the first type found. The page's
 * web methods refresh that tree, check whether an item type or items are still referenced, and
 * delete types or items through the item service. Usage checks either sum counts from items,
 * products and combined-type reference lists, or call a stored procedure per item id. When the
 * all-channel setting is on, deletions also send a goodssku push message.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Services;
using TelriDor.Web.Core.Pages;
using ITreeNode = Galbenia.Web.Script.ITreeNode;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.PushMessageSDK;
namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem.BasicItem
{
	[NeedLogin]
	public class BasicItemList : ParamsPagerController<Base.PtypeItem.DataSources.ItemListPageParams>
	{
		public override void Initialize()
		{
			base.Initialize();
            // Set to 0 before the tree is loaded, so only basic types are queried and the data
            // source built below sees the same value.
            base.pageParams.IsCombined = 0;//显示基本项设置
            // Stays "0" when no types exist. Otherwise GetTypeTreeData replaces it with the first
            // type id, and that id is stored in pageParams.ItemTypeID before the data source is
            // created.
            String itemtypeid = "0";
            this.Context["Types"] = GetTypeTreeData(base.pageParams.IsCombined,ref itemtypeid);
            this.pageParams.ItemTypeID = itemtypeid;
            this.Context["BasicItems"] = new ItemListPagerDataSource(base.pageParams);

        }
        /// <param name="iscombined">是否是组合项</param>
        private DbTreeDataSource GetTypeTreeData(int iscombined,ref String itemtypeid)
        {
            // The tree is flat: every row gets parid 0, so all types appear as siblings under the
            // root value 0 passed to DbTreeDataSource.
            var data = new DataTable();
            DataColumn column = new DataColumn();
            column.ColumnName = "parid";
            column.DataType = typeof(Int32);
            data.Columns.Add(column);

            column = new DataColumn();
            column.ColumnName = "itemtypeid";
            column.DataType = typeof(Int32);
            data.Columns.Add(column);

            column = new DataColumn();
            column.ColumnName = "fullname";
            column.DataType = typeof(String);
            data.Columns.Add(column);

            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string sql = @"SELECT ItemTypeID,FullName FROM Bas_PType_ItemType WHERE IsCombined=@iscombined order by ItemTypeID";
                //商品类型 
                var param = new SqlDbParameters();
                param.Add("@iscombined",iscombined);//是否是组合项（是否在显示基本项中的组合项显示）
                var types = ctx.QueryDataTable(sql,param);
                // Rows are ordered by ItemTypeID, so the smallest id is reported back through the
                // ref argument. With no rows, the caller's value is left unchanged.
                if (types.Rows.Count>0)
                {
                    itemtypeid = types.Rows[0]["itemtypeid"].ToString();
                }
                foreach (DataRow dr in types.Rows)
                {
                    data.Rows.Add(0, Convert.ToInt32(dr["itemtypeid"]), dr["fullname"].ToString());
                }
                return new DbTreeDataSource(data, "fullname", "itemtypeid", "parid",0);
            }
        }

        [WebMethod]
        public object RefreshTypeTreeData(int iscombined)
        {
            // The selected-type id filled in here is discarded; only the node script data is
            // returned.
            String id = "0";
            return TreeView.GetNodeScriptData(GetTypeTreeData(iscombined,ref id));
        }
        
        /// <summary>
        /// 判断基本自由项类型是否已经被使用
        /// </summary>
        /// <param name="itemtypeid">The itemtypeid.</param>
        [WebMethod]
        public bool PtypeItemTypeIsUse(string itemtypeid)
        {
            // Sums three reference counts, so any single reference makes the method return true.
            var NUMBER = 0;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param = new SqlDbParameters();
                string sql = @"SELECT count(*) FROM Bas_PType_Item WHERE ItemTypeID=@itemtypeid";
                param.Add("@itemtypeid", itemtypeid);
                NUMBER += Convert.ToInt32(ctx.ExecuteFirstRowSQL(sql, param)[0]);
                sql = @"SELECT count(*) FROM Bas_PType WHERE ItemTypeID=@itemtypeid";
                param.Add("@itemtypeid", itemtypeid);
                NUMBER += Convert.ToInt32(ctx.ExecuteFirstRowSQL(sql, param)[0]);

                //如果是基本自由项，则查看基本自由项是否已经被组合自由项使用
                string referencesql = @"declare @types nvarchar(max)
select @types=STUFF(( SELECT  'я' +ReferenceItemTypeID from Bas_PType_ItemType WHERE IsCombined = 1 FOR XML PATH('')), 1, 1, '')
select count(*) from f_split(@types,'я') where a=@itemtypeid";
                param.Add("@itemtypeid", itemtypeid);
                // The third count comes from the combined types' reference lists. FOR XML PATH
                // joins them with 'я', STUFF removes the leading separator, and the result is
                // split by f_split and matched against the given id.
                NUMBER += Convert.ToInt32(ctx.ExecuteFirstRowSQL(referencesql, param)[0]);
                return NUMBER > 0 ? true : false;
            }
        }

        /// <summary>
        /// Both delete methods resolve IPtypeItemService from this provider and dispose the
        /// returned wrapper through using.
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

        /// <summary>
        /// 删除基本自由项类型
        /// </summary>
        [WebMethod]
        public bool DeletePtypeItemType(int itemtypeid)
        {
            using (var ptypeItemService = Dependecies.GetService<IPtypeItemService>())
            {
                bool deleteSucced = false;
                deleteSucced = ptypeItemService.Object.DeletePtypeItemType(itemtypeid);
                // The push message is sent only after the service reports a successful delete.
                if (UserConfigSetting.isallchannel && deleteSucced)
                {
                    SendPostMessage sendPost = new SendPostMessage();
                    sendPost.QQDSendMessage(0, "goodssku", "");
                }
                return deleteSucced;
            }
        }

        [WebMethod]
        public string PtypeItemIsUse(string itemid)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Concatenates every combined item's reference ids into one 'я'-separated string,
                // using the same STUFF and FOR XML PATH pattern as the type check.
                string REFERENCE = @"SELECT STUFF((SELECT 'я' + ReferenceItemID FROM Bas_PType_Item WHERE IsCombined=1 ORDER BY ItemID FOR xml path('')),1,1,'') AS ReferenceItemID";
                string result = "";
                //判断基本自由项是否已经被组合自由项使用
                SqlDbParameters param = new SqlDbParameters();
                // Ids may be separated by 'я' or ','. For example, "3я5,7" becomes [3,5,7]. An
                // empty segment, such as one left by a trailing separator, makes int.Parse throw.
                int[] temp = Array.ConvertAll<string, int>((itemid.Replace("я", ",")).Split(','), new Converter<string, int>(int.Parse));
                 // Counts ids that appear in any combined item's reference list; the given ids are
                 // split on both 'я' and ','.
                 var test = ctx.ExecuteFirstRowSQL(REFERENCE)[0].ToString().Split('я').ToList().Where(t => itemid.ToString().Split('я', ',').Contains(t)).ToList().Count;
                // Any overlap with a combined item's references returns the combined-use message,
                // and the stored procedure is never called.
                if (test != 0)
                {
                    result = "基本自由项已经被组合项使用";
                }
                else
                {
                    //判断基本自由项是否已被使用
                    string ifUsedString = "";
                    // Gp_IsUsedItem is run once per id, and its output flag and name are read
                    // back. Each used item's name is appended with a trailing '、'.
                    for (int i = 0; i < temp.Length; i++)
                    {
                        string itemFullName = "";
                        param.Add("@intItemId", temp[i]);
                        param.Add("@intIfUsed", 0, DbType.Int32, ParameterDirection.Output);//是否使用
                        param.Add("@itemFullName", string.Empty, DbType.String, ParameterDirection.Output);
                        ctx.Execute("Gp_IsUsedItem", param, null, null, CommandType.StoredProcedure);
                        var isUsed = param.Get<int>("@intIfUsed");
                        itemFullName = param.Get<string>("@itemFullName");
                        if (isUsed == 1)
                        {
                            ifUsedString = ifUsedString + itemFullName + "、";
                        }
                        // Reassigned on every pass, so after the loop it holds the names of all
                        // used items found, or stays empty when none are used.
                        result = ifUsedString;
                    }
                }

                // An empty result means no use was found and is mapped to the literal "SUCESS",
                // returned exactly as spelled.
                if (result == "")
                {
                    result = "SUCESS";
                }
                return result;
            }
        }
        
        /// <summary>
        /// 删除基本自由项
        /// </summary>
        [WebMethod]
        public int DeletePtypeItem(string itemid)
        {
            using (var ptypeItemService = Dependecies.GetService<IPtypeItemService>())
            {
                // Unlike type deletion, the message is sent before the delete runs and regardless
                // of its outcome.
                if(UserConfigSetting.isallchannel)
                {
                    SendPostMessage sendPost = new SendPostMessage();
                    sendPost.QQDSendMessage(0, "goodssku", "");
                }
                // The service's integer result is returned unchanged to the page.
                return ptypeItemService.Object.DeletePtypeItem(itemid);
            }
        }
	}
}
