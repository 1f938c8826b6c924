/*
 * Builds the trace page that lists bills linked upstream and downstream of one production bill.
 * Initialize copies the page parameters, grid size and permission masks into Context. It then
 * calls VisibleInit to give every flag and data source a default before DataSourceInit fills them.
 * DataSourceInit asks a stored procedure for the linked bill type codes in each direction, turns
 * on the matching flags, and has GetDataSourceMain build one query provider per code.
 * GetOneGridData and GetLoadUrl are web methods the page can call afterwards, one to reload a
 * single grid's rows and one to fetch a bill's load URL.
 */
using TelriDor.DbConnection;
using System;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors.Forms.associatedbill;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 生产单关联追查
    /// </summary>
    public class ProductSelectQueryBill : ParamsPagerController<SelectQueryBillPageParam>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs before any pageParams value below is read.
            base.Initialize();
            Context["BillNumberID"] = pageParams.BillNumberID;
            Context["BillType"] = (int)pageParams.BillType;
            // 220 is only the starting height; DataSourceInit raises it to 520 when one direction
            // has no linked bills.
            Context["GridHeight"] = 220;
            Context["GridWidth"] = 1100;
            // VisibleInit must run before DataSourceInit, because it resets every flag to false;
            // called afterwards, it would hide every grid that DataSourceInit had just turned on.
            VisibleInit();
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            //读取外币
            Context["BillSettings_IsForeignCurrency"] = Config.UserConfigSetting.IsForeignCurrency;
            //读取批发价查看及打印权限
            Context["ReportSettings_SalePrice"] = Config.LimitSetting.LIMIT_CHECKSALEPRICE == true ? "" : "****";
            // Cost price under the key passWordText and procedure salary under salaryprice follow
            // the same rule as the sale price: an empty string with the permission and four
            // asterisks without it.
            Context["passWordText"] = Config.LimitSetting.LIMIT_CHECKCOSTPRICE == true ? "" : "****";
            Context["salaryprice"] = Config.LimitSetting.LIMIT_CHECKPROCEDURESALARY == true ? "" : "****";
            // Bill type 701 shows a total inbound count; other types show the inbound quantity.
            Context["sumname"] = pageParams.BillType == BillType.SELFMADE_TASKBILL_VCHTYPE ? "入库数合计" : "入库数量";
            // DataSourceInit runs last, so the flags, block switches and GridHeight it sets
            // replace the defaults written above.
            DataSourceInit(pageParams);
        }

        /// <summary>
        /// Every flag and data source gets a default first, so the page finds each key even when no
        /// linked bill of that type exists.
        /// </summary>
        void VisibleInit()
        {
            // Each flag key is "Up" or "Down" plus a bill type code, such as "Up701", and must
            // match the string DataSourceInit builds from the procedure's output. The data source
            // keys are linked to their codes only through the switch in GetDataSourceMain.
            Context["Up300"] = false;
            Context["UpSaleOrderDataSource"] = null;

            Context["Up700"] = false;
            Context["UpSelfMadePlanDataSource"] = null;
            Context["Up701"] = false;
            Context["UpSelfMadeTaskDataSource"] = null;
            Context["Up705"] = false;
            Context["UpMadeReceiveDataSource"] = null;

            Context["Up800"] = false;
            Context["UpSubcontractPlanDataSource"] = null;
            Context["Up801"] = false;
            Context["UpSubContractOrderDataSource"] = null;
            Context["Up804"] = false;
            Context["UpSubContractReceiveDataSource"] = null;
            Context["Up806"] = false;
            Context["UpSubContractShareFeeDataSource"] = null;

            Context["Down701"] = false;
            Context["DownSelfMadeTaskDataSource"] = null;
            Context["Down703"] = false;
            Context["DownMadeMaterialDataSource"] = null;
            Context["Down704"] = false;
            Context["DownBackMaterialDataSource"] = null;
            Context["Down705"] = false;
            Context["DownMadeReceiveDataSource"] = null;
            Context["Down706"] = false;
            Context["DownMadeFeeShareDataSource"] = null;
            Context["Down727"] = false;
            Context["DownSelfMadePQDataSource"] = null;

            Context["Down801"] = false;
            Context["DownSubContractOrderDataSource"] = false;
            Context["Down802"] = false;
            Context["DownSubContractMaterialDataSource"] = null;
            Context["Down803"] = false;
            Context["DownSubContractMaterialBackDataSource"] = null;
            Context["Down804"] = false;
            Context["DownSubContractReceiveDataSource"] = null;
            Context["Down827"] = false;
            Context["DownSubContractPQDataSource"] = null;

            Context["Down66"] = false;
            Context["DownPaymentDataSource"] = null;
            Context["Down163"] = false;
            Context["DownBuyInVoiceDataSource"] = null;
            Context["Down805"] = false;
            Context["DownSubcontractBackDataSource"] = null;
            // The block switches stay false unless DataSourceInit parses at least one code for
            // that direction.
            Context["ShowUpBlock"] = false;
            Context["ShowDownBlock"] = false;

            Context["Down807"] = false;
            Context["DownFeeShareDataSource"] = null;

            // DataSourceInit turns on at most one of these two buttons, and neither one when there
            // are no upstream codes.
            Context["ShowDownUpFreshButton"] = false;
            Context["ShowUpFreshButton"] = false;

            Context["Down7011"] = false;
            Context["DownSubSelfMadeTaskDataSource"] = null;
            Context["Down8011"] = false;
            Context["DownBackSubContractOrderDataSource"] = null;

            Context["Up708"] = false;
            Context["UpHandleDataSource"] = null;

            Context["Up707"] = false;
            Context["UpDispatchDataSource"] = null;

            Context["Down707"] = false;
            Context["DowDispatchDataSource"] = null;
            Context["Down708"] = false;
            Context["DowHandleDataSource"] = null;
            Context["Down709"] = false;
            Context["DowTicketDataSource"] = null;

            Context["Up703"] = false;
            Context["UpMadeMaterialDataSource"] = null;

            Context["Up802"] = false;
            Context["UpSubContractMaterialDataSource"] = null;

            Context["Up728"] = false;
            Context["UpSelfMadeQCDataSource"] = null;

            Context["Up828"] = false;
            Context["UpUpSubConTractQCDataSource"] = null;
        }

        /// <summary>
        /// 一次查询加载所有数据
        /// </summary>
        [WebMethodAttribute]
        public DataTable GetOneGridData(int billnumberId, int billtype, int queryBillType, bool isUpOrDown)
        {
            // The return runs the query before the using block disposes the context, so the caller
            // gets a filled table.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // The operator comes from the session and not from the request arguments, the same
                // way DataSourceInit sends it.
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@BillType", billtype);
                param.Add("@BillNumberID", billnumberId);
                param.Add("@IsUp", isUpOrDown);
                // queryBillType picks one linked type, the same code that names the grid, for
                // example 705.
                param.Add("@SubBillType", queryBillType);
                // One call returns all rows for a single linked bill type and direction, with the
                // operator sent along.
                return context.QueryDataTable("Web_ProductBillDataTable", param, null, null, CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// 初始化数据集
        /// </summary>
        private void DataSourceInit(SelectQueryBillPageParam data)
        {
            // GetDataSourceMain, called inside this block, receives no context from it and opens
            // none of its own.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@BillType", data.BillType);
                param.Add("@BillNumberID", data.BillNumberID);
                // The procedure fills both outputs with comma-separated lists of linked bill
                // types.
                param.Add("@upbilltypes", "", DbType.String, ParameterDirection.Output);
                param.Add("@DownBilltypes", "", DbType.String, ParameterDirection.Output);

                // The call must finish before the output parameters are read on the next lines.
                context.ExecuteProcedureEx("Web_SelectProductBill", param);

                // A null or empty output means no linked bills in that direction, and the matching
                // array then stays null.
                string upbt = param.Get<string>("@upbilltypes");
                string downbt = param.Get<string>("@DownBilltypes");

                string[] uparray = null;
                if (!string.IsNullOrEmpty(upbt))
                {
                    // Commas at either end are trimmed before splitting, so ",701,705," gives
                    // ["701","705"].
                    uparray = upbt.Trim(',').Split(',');
                    // For upbt "701,705", i is 0 for 701 and 1 for 705, and each code gets its own
                    // flag and provider.
                    for (int i = 0; i < uparray.Length; i++)
                    {
                        // The key "Up" plus the code must match a flag set in VisibleInit for the
                        // page to show that grid.
                        this.Context["Up" + uparray[i]] = true;
                        // The loop index is passed on, so only the first upstream grid is marked
                        // to query at once.
                        GetDataSourceMain(data.BillNumberID, data.BillType, i, 1, Convert.ToInt32(uparray[i]));
                    }
                }
                // ShowUpBlock depends only on the array having entries, so it follows the parsed
                // codes and not the raw string.
                if (uparray != null && uparray.Length != 0)
                {
                    this.Context["ShowUpBlock"] = true;
                }

                string[] downarray = null;
                if (!string.IsNullOrEmpty(downbt))
                {
                    downarray = downbt.Trim(',').Split(',');
                    // Same pass as the upstream loop, with "Down" keys and direction 0.
                    for (int i = 0; i < downarray.Length; i++)
                    {
                        this.Context["Down" + downarray[i]] = true;
                        // The value 0 marks downstream, and the index again marks the first grid.
                        GetDataSourceMain(data.BillNumberID, data.BillType, i, 0, Convert.ToInt32(downarray[i]));
                    }
                }
                if (downarray != null && downarray.Length != 0)
                {
                    this.Context["ShowDownBlock"] = true;
                }
                // With upstream bills and no downstream bills, the combined refresh button is
                // shown; with both, only the upstream one.
                if (uparray != null && uparray.Length != 0 && downarray == null)
                {
                    this.Context["ShowDownUpFreshButton"] = true;
                }
                else if (uparray != null && uparray.Length != 0)
                {
                    // Worked cases: up "701" with down null gives ShowDownUpFreshButton; up "701"
                    // with down "703" gives ShowUpFreshButton; up null gives neither.
                    this.Context["ShowUpFreshButton"] = true;
                }
                // When either side is missing, the single block uses the taller grid.
                if (uparray == null || downarray == null)
                {
                    // Example: up "701,705" with down null gives 520; with both lists present, the
                    // height stays at the 220 set in Initialize.
                    this.Context["GridHeight"] = 520;
                }
            }
        }

        /// <summary>
        /// Builds the query provider for one linked grid. fristNumber is the loop index from
        /// DataSourceInit, isUpOrDown is 1 for upstream or 0 for downstream, and queryBillType is
        /// the linked code. The provider is stored in Context under a key chosen by direction and
        /// code.
        /// </summary>
        public void GetDataSourceMain(long billnumberid, TelriDor.Web.Models.BillType billtype, int fristNumber, int isUpOrDown, int queryBillType)
        {
            SelectQueryBillPageParam selectQueryBillPageParam = new SelectQueryBillPageParam();
            selectQueryBillPageParam.BillType = billtype;
            selectQueryBillPageParam.BillNumberID = billnumberid;

            //设置上游或者下游
            selectQueryBillPageParam.IsUp = isUpOrDown;
            selectQueryBillPageParam.QueryBillType = queryBillType;

            // ExecSql names the same procedure that GetOneGridData calls directly, so the first
            // load and a later refresh go through one procedure.
            selectQueryBillPageParam.ExecSql = "Web_ProductBillDataTable";
            // Only the first grid in each direction clears firstSkipQuery, so later grids keep the
            // provider's default.
            if (fristNumber == 0)
            {
                selectQueryBillPageParam.firstSkipQuery = false;
            }
            // Any positive value means upstream, and zero means downstream.
            var updown = isUpOrDown > 0 ? "Up" : "Down";
            // Each call creates a new parameter object and provider, so no two grids share
            // settings.
            AssociatedBillQueryDataProvider query = new AssociatedBillQueryDataProvider(selectQueryBillPageParam);
            // A direction and code pair with no case here gets no data source, and its Context
            // entry stays null.
            switch (updown + queryBillType)
            {
                // The switch key joins direction and code: isUpOrDown 1 with code 705 gives
                // "Up705", which lands in UpMadeReceiveDataSource.
                case "Up300": this.Context["UpSaleOrderDataSource"] = query; break;

                case "Up700": this.Context["UpSelfMadePlanDataSource"] = query; break;
                case "Up701": this.Context["UpSelfMadeTaskDataSource"] = query; break;
                case "Up705": this.Context["UpMadeReceiveDataSource"] = query; break;

                case "Up800": this.Context["UpSubcontractPlanDataSource"] = query; break;
                case "Up801": this.Context["UpSubContractOrderDataSource"] = query; break;
                case "Up804": this.Context["UpSubContractReceiveDataSource"] = query; break;
                case "Up806": this.Context["UpSubContractShareFeeDataSource"] = query; break;

                case "Up703": this.Context["UpMadeMaterialDataSource"] = query; break;
                case "Up802": this.Context["UpSubContractMaterialDataSource"] = query; break;

                case "Up708": this.Context["UpHandleDataSource"] = query; break;
                case "Up707": this.Context["UpDispatchDataSource"] = query; break;

                case "Up728": this.Context["UpSelfMadeQCDataSource"] = query; break;
                case "Up828": this.Context["UpUpSubConTractQCDataSource"] = query; break;


                case "Down701": this.Context["DownSelfMadeTaskDataSource"] = query; break;
                case "Down703": this.Context["DownMadeMaterialDataSource"] = query; break;
                case "Down704": this.Context["DownBackMaterialDataSource"] = query; break;
                case "Down705": this.Context["DownMadeReceiveDataSource"] = query; break;
                case "Down706": this.Context["DownMadeFeeShareDataSource"] = query; break;


                case "Down801": this.Context["DownSubContractOrderDataSource"] = query; break;
                case "Down802": this.Context["DownSubContractMaterialDataSource"] = query; break;
                case "Down803": this.Context["DownSubContractMaterialBackDataSource"] = query; break;
                case "Down804": this.Context["DownSubContractReceiveDataSource"] = query; break;


                case "Down66": this.Context["DownPaymentDataSource"] = query; break;
                case "Down163": this.Context["DownBuyInVoiceDataSource"] = query; break;

                case "Down805": this.Context["DownSubcontractBackDataSource"] = query; break;

                case "Down807": this.Context["DownFeeShareDataSource"] = query; break;

                // The four-digit codes work the same way; the key simply ends in the longer code,
                // as in "Down7011".
                case "Down7011": this.Context["DownSubSelfMadeTaskDataSource"] = query; break;
                case "Down8011": this.Context["DownBackSubContractOrderDataSource"] = query; break;

                // These three keys begin with "Dow", the same spelling used in VisibleInit, so
                // both places have to change together.
                case "Down707": this.Context["DowDispatchDataSource"] = query; break;
                case "Down708": this.Context["DowHandleDataSource"] = query; break;
                case "Down709": this.Context["DowTicketDataSource"] = query; break;
                case "Down727": this.Context["DownSelfMadePQDataSource"] = query; break;
                case "Down827": this.Context["DownSubContractPQDataSource"] = query; break;

            }
        }

        /// <summary>
        /// The bill type goes straight to SelectorUtilsService, and its result is returned
        /// unchanged.
        /// </summary>
        [WebMethodAttribute]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
