/*
 * Code-behind for the product list page. Initialize fills the shared Context dictionary with
 * permission flags, configuration switches, price-column masks and price display names. It also
 * adds a paged product data source and, when the tree is enabled, a category tree, all for the
 * page to read while rendering. The WebMethod endpoints each open their own database context. Some
 * run stored procedures and return a DataTable, nothing, or an error string where "" means
 * success; others pass id lists to PtypeAppService. DeleteAll expands each chosen item into leaf
 * typeids and sends them to Delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.Base.Ptype.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using PTypeDomain = TelriDor.Web.BasicConfigModules.Base.Ptype;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{

    [NeedLogin]
    [AuthorityProvider(typeof(PtypeLimitValidator), PtypePagePowerItem.SeePage)]
    public partial class PtypeList : PTypePage<PtypeListPageParams>
    {
        /// <summary>
        /// Runs base.Initialize first, then publishes values into Context. The LimitSetting entries
        /// pass through unchanged as permission flags, while most PermitedTo* entries below are
        /// fixed to true.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            var port = HttpContext.Current.Request.Url.Port;
            // Read once and used twice: as the IsShowTree context value and to decide whether
            // Categories is built.
            bool IsShowTree = BaseUtils.GetTreeIsShow("Bas_PType");
            this.Context["ifUseDoubleUnit"] = Config.UserConfigSetting.DoubleUnit;
            this.Context["isAdd"] = LimitSetting.LIMIT_PTYPE_BASE_ADD;
            this.Context["isModify"] = LimitSetting.LIMIT_PTYPE_BASE_MODIFY;
            this.Context["isClassify"] = LimitSetting.LIMIT_PTYPE_BASE_CLASSIFY;
            this.Context["isStop"] = LimitSetting.LIMIT_PTYPE_BASE_STOP;
            this.Context["isDelete"] = LimitSetting.LIMIT_PTYPE_BASE_DELETE;
            this.Context["isPrint"] = LimitSetting.LIMIT_PTYPE_BASE_PRINT;
            this.Context["isImport"] = LimitSetting.LIMIT_PTYPE_BASE_IMPORT;
            this.Context["isExport"] = LimitSetting.LIMIT_PTYPE_BASE_EXPORT;
            this.Context["isFreeItem"] = LimitSetting.LIMIT_PTYPE_BASE_FREEITEM;
            this.Context["isStopBuy"] = LimitSetting.LIMIT_PTYPE_STOP_BUY;
            this.Context["isPrice"] = LimitSetting.LIMIT_PRICE_MANAGE_INFO_SEARCH;
            this.Context["isUserCodeToEntyCode"] = LimitSetting.LIMIT_BASE_SET_USERCODETOENTRYCODE;
            // Adds the twenty price masks and the configured price names; this step queries
            // Bas_PriceNameSet, so page initialization hits the database here.
            this.InitializePrePriceContext();
            //基础资料首页后续没有功能，放开新增修改等操作
            this.Context["PermitedToAdd"] = true;
            this.Context["PermitedToReplcate"] = true;
            this.Context["PermitedToModify"] = true;
            this.Context["PermitedToCategory"] = true;
            this.Context["PermitedToStop"] = true;
            this.Context["PermitedToDelete"] = true;
            this.Context["PermitedToBatchDelete"] = true;
            this.Context["PermitedToBatchStartGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;//批量启用货号不依赖基础资料的修改权限
            // True only when serial management and the serial number function are both on and, in
            // addition, IniCanModify is "0" or the session EID equals 2. For example, with both
            // switches on, IniCanModify "1" and EID 5, the flag is false.
            this.Context["PermitedToBatchStartSerial"] = UserConfigSetting.mngSerial && UserConfigSetting.SerialNumberFunction && (UserConfigSetting.IniCanModify == "0" || SessionManager.EID == 2);
            this.Context["PermitedToBatchStartEntryCode"] = true;
            // Cargo space is enabled only when mngcargospace is on and VersionInfo.IsS9Version()
            // returns false.
            this.Context["UsedCargo"] = UserConfigSetting.mngcargospace && VersionInfo.IsS9Version() == false;
            // Unlike PermitedToBatchStartGoodsNumber, this flag also requires the product modify
            // permission.
            this.Context["UseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && LimitSetting.LIMIT_PTYPE_BASE_MODIFY;
            this.Context["UseSerial"] = UserConfigSetting.mngSerial && UserConfigSetting.SerialNumberFunction;
            this.Context["UseATypeFrom"] = UserConfigSetting.UseAtypeFrom;
            this.Context["IsCustom"] = UserInfoSetting.IsAdmin;
            this.Context["IsShowTree"] = IsShowTree;
            this.Context["IsT9Version"] = VersionInfo.IsS9Version();

            this.Context["configId"] = 13;
            var path = GetSkinFile("images/workbench/BomAdd.png", this.Session);
            this.Context["path"] = path;
            // Path is written into pageParams before the pager data source is constructed from
            // that same pageParams object.
            this.pageParams.Path = path;
            this.Context["Ptypes"] = new PTypeListPagerDataSource(this.pageParams);
            // Built only when the tree is shown, from GetTreeViewData rooted at "00001" with order
            // 0, using the fullname, typeid and parid columns and the root name "root"; otherwise
            // Categories is null.
            this.Context["Categories"] =
                IsShowTree ?
                new DbTreeDataSource(BaseUtils.GetTreeViewData("00001", "Bas_PType", 0), "fullname", "typeid", "parid", "root") :
                null; //直接在ASPX页面控制
            this.Context["MangerPTypeID"] = this.ReturnUserRange();
            this.Context["isfreeitem"] = Config.UserConfigSetting.IsFreeItem;
            this.Context["user"] = SessionManager.EID;
            // True only when Costing is exactly 4; any other value gives false.
            this.Context["costing"] = Config.UserConfigSetting.Costing == 4 ? true : false;
            this.Context["department"] = Config.LimitSetting.LIMIT_BASE_PTYPE_SORT;
            // Masks follow one pattern: the empty string when the limit flag is true, and "****"
            // when it is false.
            this.Context["recpriceprice"] = Config.LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            this.Context["Import"] = Config.LimitSetting.LIMIT_PTYPE_BASE_IMPORT;
            this.Context["fixedcostprice"] = Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            // Either "1" or "999" enables product classification here.
            this.Context["ProdcutClassify"] = Config.SysDataSetting.ProdcutClassify == "1" || Config.SysDataSetting.ProdcutClassify == "999";
            // True when any one of the three QC switches is on.
            this.Context["AllowQC"] = Config.UserConfigSetting.AllowBuyQC || Config.UserConfigSetting.AllowSelfMadeQC || Config.UserConfigSetting.AllowSubcontractQC;

        }

        /// <summary>
        /// Publishes masks keyed ReportSettings_CostPrice1 to ReportSettings_CostPrice20, then the
        /// price names. The numbers follow the order of these lines, not the limit names: 6 is the
        /// top buy price, 7 the receive-price check, 8 to 17 sale prices 1 to 10, and 18 to 20
        /// retail, top sale and low sale.
        /// </summary>
        protected void InitializePrePriceContext()
        {
            this.Context["ReportSettings_CostPrice1"] = Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE1 ? "" : "****";
            this.Context["ReportSettings_CostPrice2"] = Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE2 ? "" : "****";
            this.Context["ReportSettings_CostPrice3"] = Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE3 ? "" : "****";
            this.Context["ReportSettings_CostPrice4"] = Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE4 ? "" : "****";
            this.Context["ReportSettings_CostPrice5"] = Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE5 ? "" : "****";
            this.Context["ReportSettings_CostPrice6"] = Config.LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE ? "" : "****";
            this.Context["ReportSettings_CostPrice7"] = Config.LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            this.Context["ReportSettings_CostPrice8"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : "****";
            this.Context["ReportSettings_CostPrice9"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : "****";
            this.Context["ReportSettings_CostPrice10"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : "****";
            this.Context["ReportSettings_CostPrice11"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : "****";
            this.Context["ReportSettings_CostPrice12"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE5 ? "" : "****";
            this.Context["ReportSettings_CostPrice13"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE6 ? "" : "****";
            this.Context["ReportSettings_CostPrice14"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE7 ? "" : "****";
            this.Context["ReportSettings_CostPrice15"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE8 ? "" : "****";
            this.Context["ReportSettings_CostPrice16"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE9 ? "" : "****";
            this.Context["ReportSettings_CostPrice17"] = Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE10 ? "" : "****";
            this.Context["ReportSettings_CostPrice18"] = Config.LimitSetting.LIMIT_DEFAULT_RETAILPRICE ? "" : "****";
            this.Context["ReportSettings_CostPrice19"] = Config.LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE ? "" : "****";
            this.Context["ReportSettings_CostPrice20"] = Config.LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE ? "" : "****";
            string sql = "SELECT *FROM Bas_PriceNameSet";
            // All rows are read inside the using block, so the context is disposed only after
            // every name has been stored.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                foreach (var item in dbContext.Select(sql))
                {
                    // The key is the lower-cased filedname plus "name", so a filedname "Abc" gives
                    // "abcname". The value is setname unless setname is null or empty, in which
                    // case defaultname is used. A later row with the same lower-cased filedname
                    // overwrites an earlier one.
                    Context[item.GetValue<string>("filedname").ToLower() + "name"] = string.IsNullOrEmpty(item.GetValue<string>("setname")) ? item.GetValue<string>("defaultname") : item.GetValue<string>("setname");
                }
            }

        }


        /// <summary>
        /// base.InitConfigId still runs, but its result is replaced, so this page's config id is
        /// "PtypeList_0" whatever the entity holds.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configPrefix = base.InitConfigId(entity);

            configPrefix = "PtypeList";

            return $"{configPrefix}_0";

        }

        /// <summary>
        /// Runs Web_Bas_QueryPtype from the fixed parent "00000" with Deleted and IsAll both 1,
        /// scoped by the session EID and account id, and also passes the application root path.
        /// buffered: true reads the full result before the using block disposes the context.
        /// </summary>
        [WebMethod()]
        public DataTable QueryStopInfo()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                //处理SqlParameters参数
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@ParId", "00000");
                sqlParameters.Add("@EID", SessionManager.EID);
                sqlParameters.Add("@Deleted", 1);
                sqlParameters.Add("@IsAll", 1);
                sqlParameters.Add("@rootURL", WebUtils.AppRootPath);
                sqlParameters.Add("@AccountID", SessionManager.AccountId());
                return dbContext.QueryDataTable("Web_Bas_QueryPtype", sqlParameters,
                    commandType: CommandType.StoredProcedure, buffered: true);
            }

        }

        /// <summary>
        /// Returns one BatchHandleOutput per input item, in input order; an empty input gives an
        /// empty list.
        /// </summary>
        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            var result = new List<BatchHandleOutput>();
            foreach (var item in data)
            {
                IHashObject hashObject = new HashObject();

                // Turns the item's typeid (the empty string when absent) into the typeids of the
                // leaf rows GetSubLeafs returns for it in Bas_PType. Total is the count of these
                // leaves, not of input items.
                var ptypeIds = BaseUtils.GetSubLeafs(item.GetValue("typeid",string.Empty), "Bas_PType").Select(i => i.GetValue<string>("typeid")).ToList();
                // Failed, Message and Id are copied from Delete's output; FullName comes from the
                // input item and is "" when missing.
                var deleteOut = Delete(ptypeIds, true);
                result.Add(new BatchHandleOutput
                {
                    Total = ptypeIds.Count,
                    Failed = deleteOut.Failed,
                    Message = deleteOut.Message,
                    Id = deleteOut.Id,
                    FullName = item.GetValue("fullname", "")
                });
            }

            return result;

        }

        [WebMethod]
        public IHashObjectList GetUserParamSettings()
        {
            return null;

        }

        [WebMethod]
        public BatchHandleOutput BatchStartGoodsNumber(List<string> typeIds)
        {
            // Wraps the ids in a BatchHandleInput and returns PtypeAppService's result unchanged;
            // BatchStartForceSerial and BatchStartEntryCode below follow the same pattern with
            // their own service calls.
            var batchResults =PtypeAppService.BatchStartGoodsNumber(new BatchHandleInput {TypeIds = typeIds});
            return batchResults;
        }

        /// <summary>
        /// 批量启用参数
        /// </summary>
        [WebMethod]
        public BatchHandleOutput BatchStartForceSerial(List<string> typeIds)
        {
            var batchResults = PtypeAppService.BatchStartForceSerial(new BatchHandleInput {TypeIds= typeIds});
            return batchResults;
        }

        /// <summary>
        /// 批量启用贴码
        /// </summary>
        [WebMethod]
        public BatchHandleOutput BatchStartEntryCode(List<string> typeIds)
        {
            var batchResults = PtypeAppService.BatchStartEntryCode(new BatchHandleInput {TypeIds = typeIds });
            return batchResults;
        }

        /// <summary>
        /// 重新生成条码
        /// </summary>
        [WebMethod]
        public void GenAllEntryCode()
        {
            // GP_CreateBarcode runs once per root key, and every call shares one database context;
            // the list holds only "00000", so there is a single call.
            List<string> rootKeys = new List<string> { "00000" };
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                foreach (string key in rootKeys)
                {
                    //处理SqlParameters参数
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@OperatorID", SessionManager.EID);
                    sqlParameters.Add("@ParId", key);
                    dbContext.ExecuteNonQueryProcedure("GP_CreateBarcode", sqlParameters);

                }
            }

        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Picks the UserCode of the first row under the given parent when sorted descending by
            // UserCode; the parent id is sent as a parameter.
            string sql = $@"select top 1 UserCode from Bas_PType where ParId=@partypeId order by UserCode desc";
            SqlDbParameters sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@partypeId", partypeId);
            string maxUsercode = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                 // A null scalar, as when the parent has no child rows, becomes "".
                 maxUsercode = dbContext.ExecuteScalar<string>(sql, sqlParameters) ?? "";
            }

            return maxUsercode;

        }

        //校验是否需要影响业务单据的简称。（1、通过父ID查询父节点的类型 2、联系业务单据的通过类型校验简称是否被修改）
        [WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            // Success is reported as "". Any exception thrown while running
            // Gp_BaseInfoCategoryCheck is caught and its message returned, so an error raised by
            // the procedure reaches the caller as text. A missing parid or type is sent as "".
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                try
                {
                    //处理SqlParameters参数
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@parid", obj.GetValue<string>("parid", ""));
                    sqlParameters.Add("@type", obj.GetValue<string>("type", ""));
                    dbContext.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", sqlParameters);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }

        }
        [WebMethod]
        public object TreeView()
        {
            // Builds the same Bas_PType tree as Categories in Initialize (root "00001", order 0)
            // and returns it as script node data, whether or not IsShowTree is on.
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(new DbTreeDataSource(BaseUtils.GetTreeViewData("00001", "Bas_PType", 0), "fullname", "typeid", "parid", "root"));

        }

        /// <summary>
        /// 判断是否有权限复制、移动、添加分类
        /// </summary>
        /// <param name="parid">所选分类ID</param>
        /// <param name="typeName">表名</param>
        /// <param name="type">1复制2移动3添加</param>
        /// <returns></returns>
        [WebMethod]
        public string CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            // Same contract as BaseInfoCategoryCheck: "" when Web_CheckLimitAddCopyCategory
            // completes, otherwise the exception message. The session EID is passed as the
            // operator.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                try
                {
                    //处理SqlParameters参数
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@parid", parid);
                    sqlParameters.Add("@baseType", typeName);
                    sqlParameters.Add("@Type", type);
                    sqlParameters.Add("@OperatorID", SessionManager.EID);
                    dbContext.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", sqlParameters);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }

        }
    }
}
