/*
 * Serves a bill picker for self-made dispatch bills, which runs in ticket, hand-over or receive
 * mode depending on the bill type in the page parameters. Initialize turns that bill type into
 * mode flags for the client and attaches two in-memory report sources: one lists dispatch bills
 * over a date range, the other lists procedure-flow rows. The web methods run the same two stored
 * procedures directly from JSON-encoded parameters and add derived columns: an image URL per bill
 * and each work group's employee list. Verify checks the chosen bill IDs and returns one message
 * line per bill that blocks completion acceptance.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeDispatch
{
    /// <summary>
    /// Page controller whose pageParams carry the bill type and filters that drive both the mode
    /// flags and the bill data source.
    /// </summary>
    public class SelectSelfMadeDispatchBill : SelectBillBaseController<SelectSelfMadeDispatchBillPageParams>
    {
        public override void Initialize()
        {
            // The base runs first, so any same-named Context key it sets is overwritten by the
            // defaults and mode overrides below.
            base.Initialize();
            // Defaults describe the receive-style case: no mode flag set, grid hidden,
            // multi-select on, initial hand-over type 2 and read-only; each branch below changes
            // only the keys its mode needs.
            Context["IsHandOver"] = false;
            Context["IsTicket"] = false;
            Context["IsRecevice"] = false;
            Context["Grid1Visblie"] = false;
            Context["IsMult"] = true;
            Context["IniHandOverType"] = 2;
            Context["jgname"] = "";
            Context["IsReadOnly"] = true;
            // Ticket mode shows the second grid, marks the page as ticket, sets the step label and
            // makes it editable, while keeping multi-select on.
            if (pageParams.BillType == (int)BillType.SELFMADE_TICKET_VCHTYPE)
            {
                Context["Grid1Visblie"] = true;
                Context["IsTicket"] = true;
                Context["jgname"] = "下一道";
                Context["IsReadOnly"] = false;

            }
            else if (pageParams.BillType == (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE)
            {
                // Hand-over mode shows the second grid but allows only a single selection and
                // stays read-only.
                Context["Grid1Visblie"] = true;
                Context["IsHandOver"] = true;
                Context["IsMult"] = false;
                // The initial hand-over type comes from the page parameters, replacing the default
                // of 2.
                Context["IniHandOverType"] = pageParams.HandOverType;
                Context["jgname"] = "下一道";
            }
            else
            {
                // Any bill type other than ticket or hand-over falls into receive mode, which is
                // editable and keeps the second grid hidden.
                Context["IsRecevice"] = true;
                Context["IsReadOnly"] = false;
            }
            // The date range runs from the month-processing date up to today.
            var begindate = StypeMonthProcSetting.MonthProcDate;
            // These dates are written into pageParams before the bill provider is built from it,
            // so that provider's first query uses this range.
            pageParams.StartDate = begindate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            // DataSource feeds the bill list; DataSource1 feeds procedure-flow rows filtered only
            // by hand-over type and bill type.
            Context["DataSource"] = new SelectSelfMadeDispatchBillDataProvider(this.pageParams);
            //创建数据源
            Context["DataSource1"] = new SelectSelfMadeDispatchBillProcedureFlowDataProvider(new SelectSelfMadeDispatchBillProcedureFlowPageParams
            {
                HandOverType = pageParams.HandOverType,
                BillType = pageParams.BillType,
            });
            // The key is suffixed with the bill type, so bill type 5 gives
            // "SelectSelfMadeDispatchBill5" and each mode gets a distinct value.
            Context["SelectSelfMadeDispatchBill"] = "SelectSelfMadeDispatchBill" + pageParams.BillType;

        }

        /// <summary>
        /// Pushes the initial date range, bill type and user-configuration switches to the client
        /// context.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {

            // These dates match the range Initialize writes into pageParams, so the client filters
            // start out aligned with the first query.
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            //自制入库单--模式
            item.AddContext("BillType", this.pageParams.BillType, false);
            item.AddContext("IsFreeItem", UserConfigSetting.IsFreeItem, false);
            item.AddContext("IfUseGoodsNumber", UserConfigSetting.IfUseGoodsNumber, false);
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);
        }
        #region WebMethod
        /// <summary>
        /// 获取单据的 装入信息
        /// </summary>
        /// <param name="billtype"></param>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the shared selector service, which maps the bill type to its load
            // information.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        /// <summary>
        /// Returns an empty string when every chosen bill may be accepted; otherwise it returns one
        /// line per blocking bill, each ending in CRLF.
        /// </summary>
        [WebMethod]
        public string Verify(IList<VerifyDto> dto)
        {
            string billids = "";
            string ErrorMsg = "";
            // Builds a comma-joined ID list; for IDs 3 and 7 the loop gives "3,7," and Trim(',')
            // below turns it into "3,7".
            foreach (var item in dto)//循环check的id集合
            {
                billids = billids + item.ID.ToString() + ",";
            }
            // A bill is reported only when its hand-over quantity is 0, its ProcedureType is 2 and
            // its scrap quantity minus its received trash quantity is zero.
            var verifySql = @"DECLARE  @alloprocesscompletecheck INT
            --SELECT @alloprocesscompletecheck = Value FROM Sys_Userconfig WHERE ConfigName = 'alloprocesscompletecheck'
            SELECT IND.BillCode,P.FullName FROM Bill_SelfMadeDispatchBill BILL LEFT JOIN Bill_SelfMadeDispatchIndex IND ON BILL.BillNumberId = IND.BillNumberId 
            LEFT JOIN Bas_PType P ON BILL.PID = P.PID where BILL.ID in (" + billids.Trim(',') + @") and BILL.HandOverQty = 0 and ProcedureType = 2 AND (BILL.SumScrapQty - BILL.ReceiveTrashQty) =0";
            
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlparam = new SqlDbParameters();
                // The query text already holds the ID list, so the parameter collection passed
                // here stays empty.
                var list = db.Select(verifySql, sqlparam, null, null, CommandType.Text, true);
                // Each returned row becomes one message naming its bill code and finished-product
                // name, with an empty string in place of a missing column.
                foreach (HashObject item in list)
                {
                    ErrorMsg += string.Format("派工单【{0}】产成品【{1}】存在未交接加工工序，不允许完工验收，请确认后重试！", item.GetValue<string>("billcode", ""), item.GetValue<string>("fullname", ""));
                    ErrorMsg += "\r\n";
                }
                return ErrorMsg;
            }

        }
        /// <summary>
        /// Takes JSON-encoded procedure-flow parameters and returns the flow rows, each with its
        /// work group's employees attached.
        /// </summary>
        [WebMethod]
        public object GetSelfMadeDispatchProcedureFlows(string pageParams)
        {
            // The client sends the parameters as one JSON string, which is deserialized into the
            // same params type the procedure-flow provider uses.
            var selectbillpageparams = JsonConvert.DeserializeObject<SelectSelfMadeDispatchBillProcedureFlowPageParams>(pageParams);

            //拼装参数
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@BillType", selectbillpageparams.BillType);
            parameters.Add("@HandOverType", selectbillpageparams.HandOverType);
            parameters.Add("@ProcedureId", selectbillpageparams.ProcedureId);
            parameters.Add("@SourceBillType", selectbillpageparams.SourceBillType);
            parameters.Add("@ReportState", selectbillpageparams.ReportState);
            parameters.Add("@BillnumberIds", selectbillpageparams.BillnumberIds);
            parameters.Add("@RowIds", selectbillpageparams.RowIds);
            DataTable dt = new DataTable();
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Same stored procedure as the provider's Query, but without the @remarks
                // parameter that Query adds.
                dt = db.QueryDataTable("Web_LoadSelfMadeDispatchBillProcedureFlowIndex", parameters, null, null, CommandType.StoredProcedure, true);
                // Extra text column that receives, per row, a JSON array of the employees in that
                // row's work group.
                dt.Columns.Add(new DataColumn() { ColumnName = "workgroupetypes" });
                foreach (DataRow dr in dt.Rows)
                {
                    parameters = new SqlDbParameters();
                    // int.Parse throws if workgroupid is DBNull or not numeric, so every returned
                    // row needs a numeric work group.
                    int workgroupid = int.Parse(dr["workgroupid"].ToString());
                    //拼装参数
                    parameters.Add("@workgroupid", workgroupid);
                    // Runs one query per row on the same open context, so a result of N flow rows
                    // costs N extra round trips.
                    dr["workgroupetypes"] = JsonConvert.SerializeObject(db.QueryDataTable("SELECT A.EID,A.FullName,B.WorkGroupID From Bas_Employee A INNER JOIN Bas_WorkGroup_Employee B ON A.EID = B.EID Where B.WorkGroupID = @workgroupid ", parameters, null, null, CommandType.Text, true));
                }
            }
            // Returns the DataTable with the added column filled in.
            return dt;

        }
        #endregion

        /// <summary>
        /// Takes JSON-encoded bill filters and returns one page of bills, each with an image URL
        /// where the bill has a picture.
        /// </summary>
        [WebMethod]
        public object SelectSelfMadeDispatchBills(int EID, int pageNo, int pageSize, string pageParams)
        {
            // The operator id sent to the procedure is taken from the session, not from the method
            // arguments.
            var selectbillpageparams = JsonConvert.DeserializeObject<SelectSelfMadeDispatchBillPageParams>(pageParams);

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@BillType", selectbillpageparams.BillType);
                parameters.Add("@StartDate", selectbillpageparams.StartDate);
                parameters.Add("@EndDate", selectbillpageparams.EndDate);
                parameters.Add("@HandOverStatus", selectbillpageparams.HandOverStatus);
                parameters.Add("@HandOverType", selectbillpageparams.HandOverType);
                parameters.Add("@DoneStatus", selectbillpageparams.DoneStatus);
                parameters.Add("@EIDs", selectbillpageparams.EIDs.AsEmptyIfNull());
                parameters.Add("@BillCode", selectbillpageparams.BillCode.AsEmptyIfNull());
                parameters.Add("@Comment", selectbillpageparams.Comment.AsEmptyIfNull());
                parameters.Add("@Explain", selectbillpageparams.Explain.AsEmptyIfNull());
                parameters.Add("@BillCode", selectbillpageparams.BillCode.AsEmptyIfNull());
                parameters.Add("@WIDs", selectbillpageparams.WIDs);
                parameters.Add("@Explain", selectbillpageparams.Explain);
                parameters.Add("@Comment", selectbillpageparams.Comment.AsEmptyIfNull());
                parameters.Add("@ProcedureType", selectbillpageparams.ProcedureType);
                parameters.Add("@Pids", selectbillpageparams.Pids);
                parameters.Add("@ProcedureId", selectbillpageparams.ProcedureId);
                parameters.Add("@reportstate", selectbillpageparams.ReportState);
                parameters.Add("@Filter", selectbillpageparams.Filter);
                // @IsApp is always true on this path; the provider's Query never sends it.
                parameters.Add("@IsApp", true);
                DataTable data = new DataTable();
                data = db.QueryDataTable("Web_LoadSelfMadeDispatchBillIndex", parameters, null, null, CommandType.StoredProcedure, true);
                // Added column, filled only for rows whose picture flag is set; the other rows
                // keep DBNull.
                data.Columns.Add(new DataColumn() { ColumnName = "imageurl" });
                foreach (DataRow dr in data.Rows)
                {
                    var result = dr["withpic"].ToString();
                    var pid = int.Parse(dr["pid"].ToString());
                    var relativeproductrowid = int.Parse(dr["relativeproductrowid"].ToString());
                    var billnumberid = int.Parse(dr["billnumberid"].ToString());
                    // A boolean DataRow value turns into the string "True" or "False", so this
                    // compares against the text form.
                    if (result == "True")
                    {
                        var util = new BillUISearchUtil();
                        // The image URL is looked up by product id.
                        dr["imageurl"] = util.GetImageUrl(pid);
                    }

                }
                return data;
            }
        }
    }
    /// <summary>
    /// Carries one bill ID from the client; Verify reads only this field.
    /// </summary>
    public class VerifyDto
    {
        public int ID;
    }

    /// <summary>
    /// In-memory report source for the procedure-flow grid, which the page exposes as DataSource1.
    /// </summary>
    [Serializable]
    public class SelectSelfMadeDispatchBillProcedureFlowDataProvider : ReportMemoryDataSource<SelectSelfMadeDispatchBillProcedureFlowPageParams>
    {
        /// <summary>
        /// Uses the session connection string; the boolean passed to the base differs from the bill
        /// provider's.
        /// </summary>
        public SelectSelfMadeDispatchBillProcedureFlowDataProvider(SelectSelfMadeDispatchBillProcedureFlowPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }

        public override void SetQueryParams(SelectSelfMadeDispatchBillProcedureFlowPageParams argument)
        {
            base.queryParams = argument;
        }

        /// <summary>
        /// Builds stored-procedure parameters from queryParams and the session operator, then loads
        /// the full result into a DataTable.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@BillType", base.queryParams.BillType);
            parameters.Add("@HandOverType", base.queryParams.HandOverType);
            parameters.Add("@ProcedureId", base.queryParams.ProcedureId);
            parameters.Add("@SourceBillType", base.queryParams.SourceBillType);
            parameters.Add("@ReportState", base.queryParams.ReportState);
            parameters.Add("@BillnumberIds", base.queryParams.BillnumberIds);
            parameters.Add("@RowIds", base.queryParams.RowIds);
            // Remarks is passed as-is, so a null value reaches the procedure unchanged here.
            parameters.Add("@remarks", base.queryParams.Remarks);
            DataTable table = new DataTable();
            using (IDbContext context = base.DbContextFactory.Create())
            {
                table = context.QueryDataTable("Web_LoadSelfMadeDispatchBillProcedureFlowIndex", parameters, null, null, CommandType.StoredProcedure, true);
            }
            return table;
        }

        /// <summary>
        /// Both providers in this file return the same report name.
        /// </summary>
        public override string reportName()
        {
            return "707";

        }

        /// <summary>
        /// This provider always reports type "bill", whatever the hand-over type.
        /// </summary>
        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Returns a fixed numeric type code of 3, unlike the bill provider, whose code depends on
        /// the hand-over type.
        /// </summary>
        public override int GetType()
        {
            return 3;
        }
    }

    /// <summary>
    /// In-memory report source for the main bill grid, built in Initialize from the page's own
    /// pageParams.
    /// </summary>
    [Serializable]
    public class SelectSelfMadeDispatchBillDataProvider : ReportMemoryDataSource<SelectSelfMadeDispatchBillPageParams>
    {
        public SelectSelfMadeDispatchBillDataProvider(SelectSelfMadeDispatchBillPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        public override void SetQueryParams(SelectSelfMadeDispatchBillPageParams argument)
        {
            base.queryParams = argument;
        }

        /// <summary>
        /// Sends the full filter set, including DID, Maker, Remarks and DiyConditon, which the
        /// web-method path does not send.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@BillType", base.queryParams.BillType);
            parameters.Add("@StartDate", base.queryParams.StartDate);
            parameters.Add("@EndDate", base.queryParams.EndDate);
            parameters.Add("@HandOverStatus", base.queryParams.HandOverStatus);
            parameters.Add("@HandOverType", base.queryParams.HandOverType);
            parameters.Add("@DoneStatus", base.queryParams.DoneStatus);
            parameters.Add("@EIDs", base.queryParams.EIDs.AsEmptyIfNull());
            parameters.Add("@BillCode", base.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@Comment", base.queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Explain", base.queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@BillCode", base.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@WIDs", base.queryParams.WIDs);
            parameters.Add("@Explain", base.queryParams.Explain);
            parameters.Add("@Comment", base.queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@ProcedureType", base.queryParams.ProcedureType);
            parameters.Add("@Pids", base.queryParams.Pids);
            parameters.Add("@DID", base.queryParams.DID);
            parameters.Add("@Maker", base.queryParams.Maker);
            parameters.Add("@reportstate", base.queryParams.ReportState);
            parameters.Add("@ProcedureId", base.queryParams.ProcedureId);
            parameters.Add("@Remarks", base.queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@DiyConditon", base.queryParams.DiyConditon.AsEmptyIfNull());
            DataTable table = new DataTable();
            using (IDbContext context = base.DbContextFactory.Create())
            {
                // The context is disposed as soon as the table is loaded; the table itself
                // outlives the using block.
                table = context.QueryDataTable("Web_LoadSelfMadeDispatchBillIndex", parameters, null, null, CommandType.StoredProcedure, true);
            }
            return table;
        }

        public override string reportName()
        {
            return "707";
        }

        /// <summary>
        /// Only hand-over type 1 selects "bill"; every other value, including the default -1,
        /// selects the selfbill type.
        /// </summary>
        public override string GetReportType()
        {
            if (base.queryParams.HandOverType == 1)
            {
                return "bill";
            }
            return "selfbill"; // app自制派工单采用的是自制派工企业标准派工macroType:selfbill
        }

        /// <summary>
        /// Mirrors GetReportType: type 1 gives code 1 and every other hand-over type gives 0, so
        /// the two overrides must change together.
        /// </summary>
        public override int GetType()
        {
            if (base.queryParams.HandOverType == 1)
            {
                return 1;
            }
            return 0; // app自制派工单采用的是自制派工企业标准派工macroType:selfbill
        }
    }

    /// <summary>
    /// Filters for the procedure-flow query, deserialized from client JSON or built in Initialize.
    /// </summary>
    [Serializable]
    public class SelectSelfMadeDispatchBillProcedureFlowPageParams
    {
        public int BillType { get; set; }
        /// <summary> 加工单交接状态。 </summary>
        public int HandOverType { get; set; } = -1;
        public string ReportState { get; set; }
        public int SourceBillType { get; set; }
        public string ProcedureId { get; set; }
        // 单据号列表 筛选结果。
        public string BillnumberIds { get; set; }//	ProductionPlanDetailID
        public string RowIds { get; set; } //RowID
        public string Remarks { get; set; } //产品种类
    }

    /// <summary>
    /// Filters for the bill list; Initialize overwrites StartDate and EndDate before the first
    /// query runs.
    /// </summary>
    [Serializable]
    public class SelectSelfMadeDispatchBillPageParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public string HandOverStatus { get; set; }
        public string ReportState { get; set; }
        /// <summary> 加工单交接状态。 </summary>
        public int HandOverType { get; set; } = -1;
 
        public string WIDs { get; set; }
        public string EIDs { get; set; }
        public string DID { get; set; }
        public string Maker { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string ProcedureType { get; set; }
        public string Pids { get; set; }
        public string ProcedureId { get; set; }
        public int OperatorId { get; set; }
        public string Filter { get; set; }
        /// <summary>
        /// Defaults mean a page built without these values sends "0" and empty strings instead of
        /// null.
        /// </summary>
        public string DoneStatus { get; set; } = "0";
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }
}
