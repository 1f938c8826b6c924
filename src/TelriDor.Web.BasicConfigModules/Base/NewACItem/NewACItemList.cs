/*
 * Controller behind the account item page that shows a category tree beside a list. Initialize
 * maps Itemtype to a caption, a tree root, a top category id and a one-letter code. It puts these
 * into Context together with the row provider, the category tree from GetTree, and the permission
 * flags for that type. The web methods then serve the page: the category path and tree come from
 * direct SQL on Ac_Items, category checks run stored procedures and return an exception message on
 * failure, and start, stop and delete expand the selection through BaseUtils.GetSubLeafs before
 * handing it to IAc_ItemsAppService.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items;
using TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.NewACItem {
	public class NewACItemList : ParamsPagerController<NewACItemDataParam> {
		protected IAc_ItemsAppService Ac_ItemsAppService { get; private set; }

		public NewACItemList() {
			Ac_ItemsAppService = Resolve<IAc_ItemsAppService>();
		}

		public override void Initialize() {
			base.Initialize();
			//组装参数
			string caption = "";
			string typeid = "";
			string parid = "";
			string issoncheck = "";
			Context[NewACItemDataParam.EnumField.replacetext.ToString()] = LimitSetting.LIMIT_ALLOWACCOUNT_VIEW ? "" : "****";
			// Itemtype 1 has its top category "0000400003" under root "00004". Types 2 and 3 and
			// the default use root "00000" with a five-character top id. Any Itemtype outside 1 to
			// 3 takes the default values.
			switch ((int)pageParams.Itemtype) {
				case 1:
					caption = "费用";
					parid = "00004";
					typeid="0000400003";
					issoncheck = "E";
					break;
				case 2:
					caption = "收入";
					parid = "00000";
					typeid = "00003";
					issoncheck = "G";
					break;
				case 3:
					caption = "账户";
					parid = "00000";
					typeid = "00001";
					issoncheck = "B";
					break;
				default:
					caption = "生产类型";
					parid = "00000";
					typeid = "00006";
					issoncheck = "H";
					break;
			}
			// The one-letter code is stored under the typename key.
			Context[NewACItemDataParam.EnumField.typename.ToString()] = issoncheck;
			Context[NewACItemDataParam.EnumField.finance.ToString()] = UserConfigSetting.Finance;
			Context[NewACItemDataParam.EnumField.title.ToString()] = caption;
			Context["list"] = new NewACItemDataProvider( pageParams, false );
			// The Context key parid receives the top category typeid. The local parid is used only
			// as the tree root in the next line.
			Context[NewACItemDataParam.EnumField.parid.ToString()] = typeid;
			// The column names "fullname", "typeid" and "parid" must match the columns returned by
			// GetTree. The last argument is the root chosen in the switch.
			Context[NewACItemDataParam.EnumField.tre1.ToString()] = new DbTreeDataSource(GetTree(pageParams.Itemtype), "fullname", "typeid", "parid", parid);
			Context[NewACItemDataParam.EnumField.itemtype.ToString()]= pageParams.Itemtype;
			// feerate stays false unless the Itemtype 3 branch sets it to true.
			Context[NewACItemDataParam.EnumField.feerate.ToString()] = false;
			// This is the same per-type permission mapping as NewACItemLine, plus isClassify. The
			// final else covers every Itemtype outside 1 to 3, matching the switch default.
			if ((int)pageParams.Itemtype == 1) {
				Context[NewACItemDataParam.EnumField.isAdd.ToString()] = LimitSetting.LIMIT_FEEACITEM_ADD;
				Context[NewACItemDataParam.EnumField.isModify.ToString()] = LimitSetting.LIMIT_FEEACITEM_MODIFY;
				Context[NewACItemDataParam.EnumField.isClassify.ToString()] = LimitSetting.LIMIT_FEEACITEM_CLASSIFY;
				Context[NewACItemDataParam.EnumField.isStop.ToString()] = LimitSetting.LIMIT_FEEACITEM_STOP;
				Context[NewACItemDataParam.EnumField.isDelete.ToString()] = LimitSetting.LIMIT_FEEACITEM_DELETE;
				Context[NewACItemDataParam.EnumField.isPrint.ToString()] = LimitSetting.LIMIT_FEEACITEM_PRINT;
				Context[NewACItemDataParam.EnumField.isImport.ToString()] = LimitSetting.LIMIT_FEEACITEM_IMPORT;
				Context[NewACItemDataParam.EnumField.isExport.ToString()] = LimitSetting.LIMIT_FEEACITEM_EXPROT;
			}
			else if ((int)pageParams.Itemtype == 2) {
				Context[NewACItemDataParam.EnumField.isAdd.ToString()] = LimitSetting.LIMIT_GAINACITEM_ADD;
				Context[NewACItemDataParam.EnumField.isModify.ToString()] = LimitSetting.LIMIT_GAINACITEM_MODIFY;
				Context[NewACItemDataParam.EnumField.isClassify.ToString()] = LimitSetting.LIMIT_GAINACITEM_CLASSIFY;
				Context[NewACItemDataParam.EnumField.isStop.ToString()] = LimitSetting.LIMIT_GAINACITEM_STOP;
				Context[NewACItemDataParam.EnumField.isDelete.ToString()] = LimitSetting.LIMIT_GAINACITEM_DELETE;
				Context[NewACItemDataParam.EnumField.isPrint.ToString()] = LimitSetting.LIMIT_GAINACITEM_PRINT;
				Context[NewACItemDataParam.EnumField.isImport.ToString()] = LimitSetting.LIMIT_GAINACITEM_IMPORT;
				Context[NewACItemDataParam.EnumField.isExport.ToString()] = LimitSetting.LIMIT_GAINACITEM_EXPROT;
			}
			else if ((int)pageParams.Itemtype == 3) {
				Context[NewACItemDataParam.EnumField.feerate.ToString()] = true;
				Context[NewACItemDataParam.EnumField.isAdd.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_ADD;
				Context[NewACItemDataParam.EnumField.isModify.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_MODIFY;
				Context[NewACItemDataParam.EnumField.isClassify.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_CLASSIFY;
				Context[NewACItemDataParam.EnumField.isStop.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_STOP;
				Context[NewACItemDataParam.EnumField.isDelete.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_DELETE;
				Context[NewACItemDataParam.EnumField.isPrint.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_PRINT;
				Context[NewACItemDataParam.EnumField.isImport.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_IMPORT;
				Context[NewACItemDataParam.EnumField.isExport.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_EXPROT;
			}
			else {
				Context[NewACItemDataParam.EnumField.isAdd.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_ADD;
				Context[NewACItemDataParam.EnumField.isModify.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_MODIFY;
				Context[NewACItemDataParam.EnumField.isClassify.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_CLASSIFY;
				Context[NewACItemDataParam.EnumField.isStop.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_STOP;
				Context[NewACItemDataParam.EnumField.isDelete.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_DELETE;
				Context[NewACItemDataParam.EnumField.isPrint.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_PRINT;
				Context[NewACItemDataParam.EnumField.isImport.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_IMPORT;
				Context[NewACItemDataParam.EnumField.isExport.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_EXPROT;
			}
		}

		#region 界面html调用的方法

		[WebMethod]
		public string setCategoryPath(string typeid,int itemtype) {
			var sp = new SqlDbParameters();
			sp.Add("@itemtype", itemtype);
			sp.Add("@typeid", typeid);
			// The SQL builds a backslash path. It starts with the type's root label and then
			// appends the FullName of each prefix of typeid, one per five characters. The start
			// level skips the fixed top segments: 3 for itemtype 1 and 2 for the others. For
			// example, itemtype 2 with a 20-character typeid gives len/5 = 4, so prefixes of 10,
			// 15 and 20 characters are looked up, giving \root\A\B\C.
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				// A prefix with no matching Ac_Items row leaves the path unchanged, because the
				// assignment SELECT finds no row. Integer division drops any trailing partial
				// segment of typeid.
				return dbContext.QueryFirstOrDefault<string>(@"declare @itemfullname nvarchar(max);
declare @index int=0,@subtypeid nvarchar(200);
if @itemtype=1
begin
	set @index=3;
	set @itemfullname='\所有费用'
end
else if @itemtype=2
begin
	set @index=2
	set @itemfullname='\所有收入'
end
else if @itemtype=3
begin
	set @index=2;
	set @itemfullname='\所有账户'
end
else 
begin
	set @index=2
	set @itemfullname='\所有生产类型'
end
while (@index<=len(@typeid)/5)
begin
	set @subtypeid=LEFT(@typeid,@index*5)
	select @itemfullname+='\'+FullName from Ac_Items where TypeID=@subtypeid
	set @index+=1;
end
select @itemfullname", sp);
            }
		}

		/// <summary>
		/// 获得具有下级的科目树
		/// </summary>
		public DataTable GetTree(int itemtype) {
			SqlDbParameters sp = new SqlDbParameters();
			sp.Add("@itemtype", itemtype);
			// The query keeps only categories of the given itemtype that have children (SonNum !=
			// 0), and relabels each type's top category with its root caption. AND binds tighter
			// than OR, so for itemtype 3 the account top '00001' is included even when it has no
			// children.
			var sql = "select case  when typeid='0000400003' then '所有费用' when typeid='00003' then '所有收入' when typeid='00001'  then '所有账户' when typeid='00006'  then '所有生产类型' else FullName end as fullname,TypeID,ParId,AId " +
" from Ac_Items where itemtype=@itemtype and SonNum!=0  or @itemtype=3 and typeid='00001'";
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
				DataTable dt = dbContext.QueryDataTable(sql, sp);
				return dt;
			}
		}

		/// <summary>
		/// Runs the Web_QueryItem_CategoryCondition procedure for the given AId. An empty string
		/// means the call completed, and any exception comes back as its message text.
		/// </summary>
		[WebMethod]
		public string DoAllowCategory(int Aid) {
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
				try {
					SqlDbParameters sp = new SqlDbParameters();
					sp.Add("@AId", Aid);
					dbContext.ExecuteReturnValueProcedure("Web_QueryItem_CategoryCondition", sp);
					return "";
				}
				catch (Exception ex) {
					return ex.Message;
				}
			}
		}
        #region 检查新增下级是否有权限
        /// <summary>
        /// Hands the check to the Web_CheckLimitAddCopyCategory procedure, passing the current
        /// operator's SessionManager.EID. An error raised during the call is returned as its
        /// message, and an empty string means the procedure completed.
        /// </summary>
        [WebMethod]
        public string CheckLimitAddCopyCategory(string parid,string typeName, int type)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters sp = new SqlDbParameters();
                    sp.Add("@parid", parid);
                    // typeName is passed to the procedure as @baseType.
                    sp.Add("@baseType", typeName);
                    sp.Add("@Type", type);
					sp.Add("@OperatorID", SessionManager.EID);
					dbContext.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", sp);
                    return "";
                }
                catch (Exception ex)
                {
					return ex.Message;
                }
            }
        }
        #endregion
        #region 新增数据时自动获取编号
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // This is the same lookup as NewACItemLine.GetMaxUsercode: the highest UserCode under
            // ParId, with a null result turned into an empty string.
            string sql = "select top 1 UserCode from Ac_Items where ParId=@partypeId order by UserCode desc";
            SqlDbParameters sp = new SqlDbParameters();
            sp.Add("@partypeId", partypeId);
            string result = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                result= dbContext.ExecuteScalar<string>(sql, sp);
            }
            if (result != null)
            {
                return result;
            }
            return "";
        }
        #endregion
        #region 启用科目
        [WebMethod]
		public int Start(string startedorstopedTypeIds) {
			// The id string goes to BaseUtils.GetSubLeafs with the Ac_Items table, and only the
			// typeid of each returned row is passed on.
			var startedorstopedTypeIdslist = BaseUtils.GetSubLeafs(startedorstopedTypeIds, "Ac_Items").Select(item => item.GetValue<string>("typeid")).ToList();
			// IsStart 1 means start. Stop and Delete below make the same call with 2 and 3, so the
			// three methods differ only in that number.
			return Ac_ItemsAppService.StopOrStartOrDelete(new StartOrStopOrDeleteInput() {StartedOrStopedTypeIds = startedorstopedTypeIdslist , IsStart = 1 });
		}
		#endregion
		#region 停用科目
		[WebMethod]
		public int Stop(string startedorstopedTypeIds) {
			var startedorstopedTypeIdslist = BaseUtils.GetSubLeafs(startedorstopedTypeIds, "Ac_Items").Select(item => item.GetValue<string>("typeid")).ToList();
			return Ac_ItemsAppService.StopOrStartOrDelete(new StartOrStopOrDeleteInput() { StartedOrStopedTypeIds = startedorstopedTypeIdslist, IsStart = 2 });
		}
		#endregion
		#region 删除科目
		[WebMethod]
		public int Delete(string startedorstopedTypeIds) {
			var startedorstopedTypeIdslist = BaseUtils.GetSubLeafs(startedorstopedTypeIds, "Ac_Items").Select(item => item.GetValue<string>("typeid")).ToList();
			return Ac_ItemsAppService.StopOrStartOrDelete(new StartOrStopOrDeleteInput() { StartedOrStopedTypeIds = startedorstopedTypeIdslist, IsStart = 3 });
		}
        #endregion
        #region 删除多个科目
        [WebMethod]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // This mirrors the NewACItemLine endpoint, and the service does all the work.
            return Ac_ItemsAppService.DeleteAll(list);
        }
        #endregion
        #region 批量停用/启用
        [WebMethod]
        public List<HashObject> BatchStopOrStart(List<HashObject> datalist,int status)
        {
            // status is forwarded unchanged, as on the line page.
            return Ac_ItemsAppService.BatchStopOrStart(datalist, status);
        }
        #endregion
		#region 获得停用数据
		[WebMethod]
		public IHashObjectList QueryStopInfo(int itemtype) {
			var sp = new SqlDbParameters();
			sp.Add("@itemtype",itemtype);
			// This is the same stopped-item query as NewACItemLine: deleted=1 rows of one
			// itemtype, with all columns.
			var sql = "select * from ac_items where itemtype=@itemtype and deleted=1 ";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
				return dbContext.Select(sql, sp);
			}
		}
		#endregion
		#endregion
	}
}
