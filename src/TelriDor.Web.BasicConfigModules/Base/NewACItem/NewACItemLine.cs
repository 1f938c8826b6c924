/*
 * Controller for the flat account item line view. Initialize fills Context for the template with
 * the row provider, the stopped-rows toggle caption, the masking text, a caption chosen by
 * Itemtype, and one set of permission flags for that Itemtype. The web methods then serve the
 * page: batch start or stop and multi-delete pass straight to IAc_ItemsAppService, while the
 * next-code lookup and the stopped-item query run SQL directly on Ac_Items. Each SQL method opens
 * and disposes its own database context.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items;
using TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.NewACItem {
	public class NewACItemLine : ParamsPagerController<NewACItemDataParam> {
		protected IAc_ItemsAppService Ac_ItemsAppService { get; private set; }

		/// <summary>
		/// The service is resolved once per controller instance, and every service-backed web
		/// method below uses it.
		/// </summary>
		public NewACItemLine() {
			Ac_ItemsAppService = Resolve<IAc_ItemsAppService>();
		}

		public override void Initialize() {
			base.Initialize();
			Context[NewACItemDataParam.EnumField.finance.ToString()] = UserConfigSetting.Finance;
			// The grid's row source is built from the same pageParams that drive the rest of this
			// method.
			Context["list"] = new NewACItemDataProvider(pageParams, false);
			// When Deleted is 0, the toggle caption offers to show stopped items. Any other value
			// offers to hide them.
			Context[NewACItemDataParam.EnumField.ShowStopTitle.ToString()] =
				pageParams.Deleted == 0 ? "显示停用资料" : "不显示停用资料";
			Context[NewACItemDataParam.EnumField.showpath.ToString()] = pageParams.ShowPath;
			// The replacement text is an empty string for users holding LIMIT_ALLOWACCOUNT_VIEW
			// and "****" for everyone else.
			Context[NewACItemDataParam.EnumField.replacetext.ToString()] = LimitSetting.LIMIT_ALLOWACCOUNT_VIEW ? "" : "****";
			Context[NewACItemDataParam.EnumField.itemtype.ToString()] = pageParams.Itemtype;
			string caption = "";
			// Itemtype 1, 2 and 3 each get their own caption. Every other value, including 0,
			// falls to the default caption, which matches the final else of the permission chain
			// below.
			switch ((int)pageParams.Itemtype) {
				case 1:
					caption = "费用";
					break;
				case 2:
					caption = "收入";
					break;
				case 3:
					caption = "账户";
					break;
				default:
					caption = "生产类型";
					break;
			}
			// feerate starts as false, and only the Itemtype 3 branch turns it on.
			Context[NewACItemDataParam.EnumField.feerate.ToString()] = false;
			Context[NewACItemDataParam.EnumField.caption.ToString()] = caption;
			// Each branch writes the same seven permission keys from its own LimitSetting group,
			// so the template always finds isAdd through isExport. Unlike NewACItemList, no
			// isClassify key is set here.
			if ((int)pageParams.Itemtype == 1) {
				Context[NewACItemDataParam.EnumField.isAdd.ToString()] = LimitSetting.LIMIT_FEEACITEM_ADD;
				Context[NewACItemDataParam.EnumField.isModify.ToString()] = LimitSetting.LIMIT_FEEACITEM_MODIFY;
				Context[NewACItemDataParam.EnumField.isStop.ToString()] = LimitSetting.LIMIT_FEEACITEM_STOP;
				Context[NewACItemDataParam.EnumField.isDelete.ToString()] = LimitSetting.LIMIT_FEEACITEM_DELETE;
				Context[NewACItemDataParam.EnumField.isPrint.ToString()] = LimitSetting.LIMIT_FEEACITEM_PRINT;
				Context[NewACItemDataParam.EnumField.isImport.ToString()] = LimitSetting.LIMIT_FEEACITEM_IMPORT;
				Context[NewACItemDataParam.EnumField.isExport.ToString()] = LimitSetting.LIMIT_FEEACITEM_EXPROT;
			}
			else if ((int)pageParams.Itemtype == 2) {
				Context[NewACItemDataParam.EnumField.isAdd.ToString()] = LimitSetting.LIMIT_GAINACITEM_ADD;
				Context[NewACItemDataParam.EnumField.isModify.ToString()] = LimitSetting.LIMIT_GAINACITEM_MODIFY;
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
				Context[NewACItemDataParam.EnumField.isStop.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_STOP;
				Context[NewACItemDataParam.EnumField.isDelete.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_DELETE;
				Context[NewACItemDataParam.EnumField.isPrint.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_PRINT;
				Context[NewACItemDataParam.EnumField.isImport.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_IMPORT;
				Context[NewACItemDataParam.EnumField.isExport.ToString()] = LimitSetting.LIMIT_ACCOUNTACITEM_EXPROT;
			}
			else {
				Context[NewACItemDataParam.EnumField.isAdd.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_ADD;
				Context[NewACItemDataParam.EnumField.isModify.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_MODIFY;
				Context[NewACItemDataParam.EnumField.isStop.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_STOP;
				Context[NewACItemDataParam.EnumField.isDelete.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_DELETE;
				Context[NewACItemDataParam.EnumField.isPrint.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_PRINT;
				Context[NewACItemDataParam.EnumField.isImport.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_IMPORT;
				Context[NewACItemDataParam.EnumField.isExport.ToString()] = LimitSetting.LIMIT_PRODUCTACITEM_EXPROT;
			}
		}

		#region 界面html调用的方法

		[WebMethod]
		public List<HashObject> BatchStopOrStart(List<HashObject> datalist, int status) {
			// The status value and the list are forwarded unchanged, and the service's returned
			// list goes straight back to the caller.
			return Ac_ItemsAppService.BatchStopOrStart(datalist, status);
		}

		#endregion
		#region 新增数据时自动获取编号
		[WebMethod]
		public string GetMaxUsercode(string partypeId) {
			// This takes the single highest UserCode, in descending order, among rows sharing the
			// given ParId. The client builds the next code from it.
			string sql = "select top 1 UserCode from Ac_Items where ParId=@partypeId order by UserCode desc";
			SqlDbParameters sp = new SqlDbParameters();
			sp.Add("@partypeId", partypeId);
			string result = "";
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
				result = dbContext.ExecuteScalar<string>(sql, sp);
			}
			// A null scalar becomes an empty string, so the caller always receives a string.
			if (result != null) {
				return result;
			}
			return "";
		}
        #endregion
        #region 删除多个科目
        [WebMethod]
		public List<HashObject> DeleteAll(HashObjectList list) {
			// The deletion is done entirely by the service, and its result list is returned as is.
			return Ac_ItemsAppService.DeleteAll(list);
		}
        #endregion


        #region 获得停用数据
        [WebMethod]
		public IHashObjectList QueryStopInfo(int itemtype) {
			var sp = new SqlDbParameters();
			sp.Add("@itemtype",itemtype);
			// Rows with deleted=1 are the stopped items. The only other filter is itemtype, and
			// all columns are returned.
			var sql = "select * from ac_items where itemtype=@itemtype and deleted=1 ";
			using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create()) {
				// Returning inside using disposes the context only after Select has produced its
				// result.
				return dbContext.Select(sql, sp);
			}
		}
		#endregion
	}
}
