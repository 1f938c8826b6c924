/*
 * Serves the page for picking production task bills and its app listing call, with each bill type
 * showing different columns and status filters. InitializeContext adds the shared settings and the
 * date range. Initialize reads those dates back and builds three list data sources that share
 * their filters. Only one of the three sources queries, chosen by bill type, and the other two
 * stay empty. SelectSelfMadeTaskBills runs the same stored procedure on its own for callers that
 * send filters as JSON. It then adds an image URL to each row and, for the Trus bill type, the
 * row's procedure flow.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UIServices;
using System;
using System.Data;
using Newtonsoft.Json;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeTask
{
    /// <summary>
    /// Every branch below reads pageParams.BillType, so one controller serves the Issue,
    /// IssueMaterial, ReachIn, Rework, Trus and NoProcedureTrus variants.
    /// </summary>
    public class SelectSelfMadeTaskBill : SelectBillBaseController<SelectSelfMadeTaskBillPageParams>
    {
        #region 
        /// <summary>
        /// Default values come first and each bill-type block overwrites only the keys it changes.
        /// A type with no block of its own, such as Issue, keeps the defaults. Moving a block above
        /// the defaults would let the defaults overwrite it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            base.Context["statelabel"] = "领料状态";
            base.Context["taskstateText"] = "所有领料状态";
            base.Context["isShowMaterial"] = true;
            base.Context["isShowMaterialBack"] = false;
            base.Context["isShowReach"] = false;
            base.Context["isShowMaterialRemark"] = true;
            base.Context["isShowLoadProductMaterial"] = false;
            base.Context["isShowLoadIsMain"] = true;
            base.Context["isShowLoadProcedure"] = false;
            base.Context["isShowLoadTicket"] = false;
            base.Context["isDefaultShowLoad"] = true;
            base.Context["donestate"] = 2;
            base.Context["reworkstate"] = 0;
            base.Context["isreworkstate"] = false;
            base.Context["Title"] = "生产任务列表";
            base.Context["reachqtylabel"] = "完工入库数量";
            // IssueMaterial shows the material-back column in place of the material column; every
            // other key keeps its default.
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_IssueMaterial)
            {
                base.Context["isShowMaterial"] = false;
                base.Context["isShowMaterialBack"] = true;
                base.Context["isShowReach"] = false;
                base.Context["isShowLoadIsMain"] = true;
            }
            // ReachIn changes the status label, filter text and quantity label, and shows the
            // reach columns in place of the material ones.
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_ReachIn)
            {
                base.Context["statelabel"] = "验收状态";
                base.Context["taskstateText"] = "所有验收状态";
                base.Context["isShowMaterial"] = false;
                base.Context["isShowMaterialBack"] = false;
                base.Context["isShowReach"] = true;
                base.Context["isShowMaterialRemark"] = false;
                base.Context["isShowLoadIsMain"] = true;
                base.Context["reachqtylabel"] = "完工验收数量";
            }
            // Rework is the only type that sets isreworkstate and the product-material load
            // option, and it hides the main-unit load option.
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_Rework)
            {
                base.Context["statelabel"] = "完工类型";
                base.Context["taskstateText"] = "所有完工类型";
                base.Context["isShowMaterial"] = false;
                base.Context["isShowMaterialBack"] = false;
                base.Context["isShowReach"] = false;
                base.Context["isShowMaterialRemark"] = false;
                base.Context["isShowLoadProductMaterial"] = true;
                base.Context["isDefaultShowLoad"] = false;
                base.Context["isShowLoadIsMain"] = false;
                base.Context["Title"] = "生产任务（返工）列表";
                base.Context["isreworkstate"] = true;
            }
            // Trus is the only type that shows procedure loading. Like NoProcedureTrus it also
            // shows ticket loading and turns off isDefaultShowLoad.
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_Trus)
            {
                base.Context["statelabel"] = "派工状态";
                base.Context["taskstateText"] = "所有派工状态";
                base.Context["isShowMaterial"] = false;
                base.Context["isShowMaterialBack"] = false;
                base.Context["isShowReach"] = false;
                base.Context["isShowMaterialRemark"] = false;
                base.Context["isShowLoadProductMaterial"] = false;
                base.Context["isDefaultShowLoad"] = false;
                base.Context["isShowLoadIsMain"] = true;
                base.Context["isShowLoadProcedure"] = true;
                base.Context["isShowLoadTicket"] = true;
            }
            // NoProcedureTrus shows ticket loading but not procedure loading, and its own title
            // replaces the default one.
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_NoProcedureTrus)
            {
                base.Context["Title"] = "生产任务单（无工序）";
                base.Context["statelabel"] = "报工状态";
                base.Context["taskstateText"] = "全部";
                base.Context["isShowMaterial"] = false;
                base.Context["isShowMaterialBack"] = false;
                base.Context["isShowReach"] = false;
                base.Context["isShowMaterialRemark"] = false;
                base.Context["isShowLoadProductMaterial"] = false;
                base.Context["isDefaultShowLoad"] = false;
                base.Context["isShowLoadIsMain"] = true;
                base.Context["isShowLoadProcedure"] = false;
                base.Context["isShowLoadTicket"] = true;
            }

            // The detail source starts with an empty BillNumberID and only the bill type, so it is
            // not bound to any bill when the page opens.
            base.Context["DetailDataSource"] = new SelectSelfMadeTaskBillDetailDataProvider(new SelectSelfMadeTaskBillDetailPageParams() { BillNumberID = String.Empty, BillType = pageParams.BillType });
            // TaskStateListItems is virtual, so a derived page can change both the status options
            // and the default value sent to the page.
            DropDownItemsModel items = TaskStateListItems();
            base.Context["TaskState"] = items.Items;
            base.Context["TaskStateValue"] = items.DefaultValue;
            base.Context["selfmadetype"] = SelfMadeType().Items;
            // The three sources get the same filters and differ only in TaskStatus and IsQuery.
            // The IsQuery conditions never overlap, so exactly one source runs the query; the
            // provider returns an empty table for the others. For example, Rework gives DataSource
            // false, DataSource1 true and DataSource2 false. Issue gives true, false, false.
            base.Context["DataSource"] = new SelectSelfMadeTaskBillDataProvider(new SelectSelfMadeTaskBillPageParams()
            {
                StartDate = base.Context["StartDate"].ToString(),
                EndDate = base.Context["EndDate"].ToString(),
                BillType = base.pageParams.BillType,
                SID = base.pageParams.SID,
                IsMain = base.pageParams.IsMain,
                WIDs = base.pageParams.WIDs,
                DoneState = "2",
                TaskStatus = "1",
                IsQuery = pageParams.BillType != BillType.GP_SelfMadeTaskBill_Rework && pageParams.BillType != BillType.GP_SelfMadeTaskBill_NoProcedureTrus && pageParams.BillType != BillType.GP_SelfMadeTaskBill_Trus
            });
            base.Context["DataSource1"] = new SelectSelfMadeTaskBillDataProvider(new SelectSelfMadeTaskBillPageParams()
            {
                StartDate = base.Context["StartDate"].ToString(),
                EndDate = base.Context["EndDate"].ToString(),
                BillType = base.pageParams.BillType,
                SID = base.pageParams.SID,
                IsMain = base.pageParams.IsMain,
                WIDs = base.pageParams.WIDs,
                DoneState = "2",
                TaskStatus = "1",
                IsQuery = pageParams.BillType == BillType.GP_SelfMadeTaskBill_Rework
            });
            // This TaskStatus matches the default item in TaskStateListItems: 2 for
            // NoProcedureTrus and 5 for Trus. The first grid therefore loads with the same status
            // the drop-down shows.
            base.Context["DataSource2"] = new SelectSelfMadeTaskBillDataProvider(new SelectSelfMadeTaskBillPageParams()
            {
                StartDate = base.Context["StartDate"].ToString(),
                EndDate = base.Context["EndDate"].ToString(),
                BillType = base.pageParams.BillType,
                SID = base.pageParams.SID,
                IsMain = base.pageParams.IsMain,
                WIDs = base.pageParams.WIDs,
                DoneState = "2",
                TaskStatus = pageParams.BillType == BillType.GP_SelfMadeTaskBill_NoProcedureTrus ? "2" : "5",
                IsQuery = pageParams.BillType == BillType.GP_SelfMadeTaskBill_NoProcedureTrus || pageParams.BillType == BillType.GP_SelfMadeTaskBill_Trus
            });
            // The key gets the bill type's enum name added, so each variant of the page has its
            // own distinct value.
            base.Context["SelectSelfMadeTaskBill"] = "SelectSelfMadeTaskBill" + base.pageParams.BillType;
        }

        /// <summary>
        /// True for Costing 0, 2, 3 or 4. For any other value, such as 1, the goods-number,
        /// produce-date and valid-date flags in InitializeContext are false even when their own
        /// setting is on.
        /// </summary>
        public bool AllowDateGoodsnumberCosting()
        {
            return UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4;
        }
        /// <summary>
        /// StartDate starts at the month-processing date and EndDate at today. Initialize reads
        /// both keys back with ToString when it builds the data sources.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("EndDate", System.DateTime.Now.FormatCN());
            item.AddContext("StypeVisible", UserConfigSetting.IfSType); //销售类型标识
            // The bill type is stored as its int value. The context key in Initialize uses the
            // enum name instead.
            item.AddContext("BillType", (int)pageParams.BillType);
            item.AddContext("IsFreeItem", UserConfigSetting.IsFreeItem);
            item.AddContext("IfUseGoodsNumber", UserConfigSetting.IfUseGoodsNumber && AllowDateGoodsnumberCosting());
            item.AddContext("IfUseProduceDate", UserConfigSetting.IfUseProduceDate && AllowDateGoodsnumberCosting());
            item.AddContext("IfUseValidDate", UserConfigSetting.IfUseValidDate && AllowDateGoodsnumberCosting());

        }

        /// <summary>
        /// The third AddItem argument marks the default item: 1 for Issue, IssueMaterial, ReachIn
        /// and Rework, 5 for Trus and 2 for NoProcedureTrus. Each block is a separate if on a
        /// single BillType, so at most one block adds items. Any other bill type gets an empty
        /// list.
        /// </summary>
        protected virtual DropDownItemsModel TaskStateListItems()
        {
            DropDownItemsModel items = new DropDownItemsModel();
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_Issue)
            {
                items.AddItem(1, "未完成领料", true);
                items.AddItem(2, "未领料");
                items.AddItem(3, "已领料未完成");
                items.AddItem(4, "已完成领料");
            }
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_IssueMaterial)
            {
                items.AddItem(1, "已领料", true);
                items.AddItem(2, "已领料未完成");
                items.AddItem(3, "已完成领料");
                items.AddItem(4, "未领料");

            }
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_ReachIn)
            {
                items.AddItem(1, "未完成验收", true);
                items.AddItem(2, "未验收");
                items.AddItem(3, "已验收未完成");
                items.AddItem(4, "已完成验收");
            }
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_Rework)
            {
                items.AddItem(1, "全部", true);
                items.AddItem(2, "次品");
                items.AddItem(3, "废品");
            }
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_Trus)
            {
                items.AddItem(1, "全部");
                items.AddItem(2, "未派工");
                items.AddItem(3, "已完成派工");
                items.AddItem(4, "已派工未完成");
                items.AddItem(5, "未完成派工", true);
            }
            if (pageParams.BillType == BillType.GP_SelfMadeTaskBill_NoProcedureTrus)
            {
                items.AddItem(1, "全部");
                items.AddItem(2, "未报工完成", true);
                items.AddItem(3, "未报工");
                items.AddItem(4, "已报工未完成");
                items.AddItem(5, "已报工完成");
            }
            return items;
        }

        /// <summary>
        /// Items are added in the order 1, 3, 2, so the order on screen does not follow the numeric
        /// values.
        /// </summary>
        private DropDownItemsModel SelfMadeType()
        {
            DropDownItemsModel items = new DropDownItemsModel();
            items.AddItem(1, "正常");
            items.AddItem(3, "工序加工");
            items.AddItem(2, "返工");
            return items;
        }

        /// <summary>
        /// Passes the bill type to SelectorUtilsService and returns its result unchanged.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }



        /// <summary>
        /// 选取单据
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [WebMethod]
        public object SelectSelfMadeTaskBills(int EID, int pageNo, int pageSize, string pageParams)
        {
            // The filters arrive as a JSON string of the page-params type and become the
            // stored-procedure parameters. Unlike the data provider, the operator always comes
            // from the session rather than from the filters.
            var param = JsonConvert.DeserializeObject<SelectSelfMadeTaskBillPageParams>(pageParams);
            using (var fac = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbPara = new SqlDbParameters();
                dbPara.Add("@OperatorId", SessionManager.EID);
                dbPara.Add("@BillType", param.BillType);
                dbPara.Add("@StartDate", param.StartDate);
                dbPara.Add("@EndDate", param.EndDate);
                dbPara.Add("@SelfModeType", param.SelfModeType);
                // Some values here are fixed whatever the request carries: @SID is 2, @IsMain is
                // "99" and @IsApp is true.
                dbPara.Add("@SID", 2);
                dbPara.Add("@EIDs", param.EIDs.AsEmptyIfNull());
                dbPara.Add("@DIDs", param.DIDs.AsEmptyIfNull());
                dbPara.Add("@Makers", param.Makers.AsEmptyIfNull());
                // Only BillCode and Filter are trimmed; the other text filters are only turned
                // from null into empty.
                dbPara.Add("@BillCode", param.BillCode.AsEmptyIfNull().Trim());
                dbPara.Add("@Comment", param.Comment.AsEmptyIfNull());
                dbPara.Add("@Explain", param.Explain.AsEmptyIfNull());
                // An empty TaskStatus falls back to the same default as DataSource2: "2" for
                // NoProcedureTrus and "5" for every other type.
                dbPara.Add("@TaskStatus", string.IsNullOrEmpty(param.TaskStatus) ? (param.BillType == BillType.GP_SelfMadeTaskBill_NoProcedureTrus ? "2" : "5") : param.TaskStatus);
                dbPara.Add("@WIDs", param.WIDs);
                dbPara.Add("@IsMain", "99");
                dbPara.Add("@ProductPIDs", param.ProductPIDs.AsEmptyIfNull());
                dbPara.Add("@MaterialPIDs", param.MaterialPIDs.AsEmptyIfNull());
                dbPara.Add("@ProductRemarks", param.ProductRemarks.AsEmptyIfNull());
                dbPara.Add("@MaterialRemarks", param.MaterialRemarks.AsEmptyIfNull());
                dbPara.Add("@DoneState", param.DoneState.AsEmptyIfNull());
                dbPara.Add("@ReworkState", param.ReworkState.AsEmptyIfNull());
                dbPara.Add("@ProcedureTypes", param.ProcedureTypes.AsEmptyIfNull());
                dbPara.Add("@ProcedureIds", param.ProcedureIds.AsEmptyIfNull());
                dbPara.Add("@ProcedureRemarks", param.ProcedureRemarks.AsEmptyIfNull());
                dbPara.Add("@Filter", param.Filter.AsEmptyIfNull().Trim());
                dbPara.Add("@IsApp", true);
                DataTable re = fac.QueryDataTable("Web_LoadSelfMadeTaskBillIndex", dbPara, commandType: CommandType.StoredProcedure);
                //增加一列 图片地址
                re.Columns.Add(new DataColumn() { ColumnName = "imageurl" });
                re.Columns.Add(new DataColumn() { ColumnName = "procedureflows" });
                foreach (DataRow dr in re.Rows)
                {
                    string withpic = dr["withpic"].ToString();
                    // The ids are parsed from text, so a null or non-numeric pid,
                    // relativeproductrowid or billnumberid in any row makes int.Parse or
                    // long.Parse throw and fails the whole call.
                    int pid = int.Parse(dr["pid"].ToString());
                    int relativeproductrowid = int.Parse(dr["relativeproductrowid"].ToString());
                    long billnumberid = long.Parse(dr["billnumberid"].ToString());
                    // withpic is compared as text with "True", which is how a boolean value
                    // prints. Only rows that pass this test get an image URL.
                    if (withpic == "True")
                    {
                        BillUISearchUtil util = new BillUISearchUtil();
                        dr["imageurl"] = util.GetImageUrl(pid);
                    }
                    dbPara = new SqlDbParameters();
                    dbPara.Add("@BillNumberID", billnumberid);
                    dbPara.Add("@RelativeProductRowID", relativeproductrowid);
                    // Only for Trus, one extra query per row loads that row's procedure flow in
                    // ShowOrder order and stores it as a JSON string. The inner join on
                    // Bas_Procedure leaves out flow rows whose procedure is missing.
                    if (param.BillType == BillType.GP_SelfMadeTaskBill_Trus)
                    {
                        dbPara = new SqlDbParameters();
                        dbPara.Add("@BillNumberID", billnumberid);
                        dbPara.Add("@RelativeProductRowID", relativeproductrowid);
                        dr["procedureflows"] = JsonConvert.SerializeObject(fac.QueryDataTable(
                            @"SELECT A.ID,A.BillType,A.BillNumberID,B.FullName As WorkGroupName,C.FullName As ProcedureName,A.WorkGroupID,A.ProcedureID,A.NextProcedureID,A.WID,
                                                                        A.ProcedureSource,A.EID,E.FullName as EFullName
                                                                        From Bill_SelfMadeTaskBill_ProcedureFlow A 
                                                                        Left Join Bas_WorkGroup B ON A.WorkGroupID = B.WorkGroupID
                                                                        INNER JOIN Bas_Procedure C ON A.ProcedureID = C.ProcedureID
                                                                        LEFT JOIN Bas_Employee E ON A.EID = E.EID
                                                                        where A.BillNumberID=@BillNumberID AND A.RelativeProductRowID = @RelativeProductRowID
                                                                        Order By A.ShowOrder "
                            , dbPara, commandType: CommandType.Text));
                    }
                }
                // The whole table, with the added columns, is the result of the web method.
                return re;
            }
        }
        #endregion
    }
}
