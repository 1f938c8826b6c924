/*
 * Builds the associated-bill selector page, which shows the upstream and downstream bills linked
 * to one bill. Initialize seeds the page Context with the bill id, type, grid size, setting flags
 * and price masks, and resets the block and button flags. DataSourceInit then asks
 * Web_SelectProductBill which related bill types exist, and each one gets a Context flag and,
 * through GetDataSourceMain, a query provider under a fixed Context key. The two Ajax methods
 * serve later requests: GetOneGridData reruns Web_ProductBillDataTable for one related type, and
 * GetLoadUrl looks up a URL for a bill type.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Core.Pages;
using AutoMapper;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Logger;
using System.Data.Common;
using System.Web;
namespace TelriDor.Web.CommonModules.Selectors.Forms.associatedbill
{
    /// <summary>
    /// 选择查询单据
    /// </summary>
    public  class SelectBillBase<P> : ParamsPagerController<SelectQueryBillPageParam>
    {
        #region viewInit

        public override void Initialize()
        {
            base.Initialize();
            Context["BillNumberID"] = this.pageParams.BillNumberID;
            Context["BillType"] = this.pageParams.BillType;
            // 220 is the starting grid height; DataSourceInit raises it to 520 when either related
            // list is empty.
            Context["GridHeight"] = 220;
            Context["GridWidth"] = 1100;

            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay; //是否采用第三方付款
			Context["BillSettings_IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency; //是否外币核算
            // When LIMIT_CHECKSALEPRICE is false the page gets the mask "****" instead of an empty
            // string, and the next entry does the same for cost price under LIMIT_CHECKCOSTPRICE.
            Context["ReportSettings_SalePrice"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****"; //价格默认值
            Context["passWordText"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****"; //成本价格默认值
            // InitViewBase must run before DataSourceInit: it sets the block and refresh-button
            // flags to false, and DataSourceInit only switches them to true, so reversing the
            // calls would hide every block.
            InitViewBase();
            DataSourceInit(this.pageParams);

           
        }
        public void InitViewBase()
        {
            // All four flags start false, so both blocks and both refresh buttons stay hidden
            // unless DataSourceInit sets them.
            Context["ShowUpBlock"] = false;
            Context["ShowDownBlock"] = false;
            Context["ShowDownUpFreshButton"] = false;
            Context["ShowUpFreshButton"] = false;
        }
        #endregion
        #region Ajax方法
        /// <summary>
        /// 根据tab栏切换事件 加载数据源
        /// </summary>
        /// <param name="billnumberId">单据ID</param>
        /// <param name="billtype">选择器类型</param>
        /// <param name="queryBillType">tab栏选择的关联单据类型</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetOneGridData(Int32 billnumberId, Int32 billtype, Int32 queryBillType,bool isUpOrDown)
        {
            // Runs the procedure name that GetDataSourceMain sets as ExecSql, for one related
            // type; the operator id comes from the session rather than the caller, isUpOrDown goes
            // to @IsUp and queryBillType to @SubBillType.
            IDbContextFactory factory = IocInstance.Resolve<IDbContextFactory>("");

            using (IDbContext dbContext = factory.Create())
            {

                var para = new SqlDbParameters();
                para.Add("@OperatorId", SessionManager.EID);
                para.Add("@BillType", billtype);
                para.Add("@BillNumberID", billnumberId);
                para.Add("@IsUp", isUpOrDown);
                para.Add("@SubBillType", queryBillType);
                return dbContext.QueryDataTable("Web_ProductBillDataTable", para, commandType: CommandType.StoredProcedure);

            }

        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(Int32 billtype)
        {
           // Delegates entirely to SelectorUtilsService.GetLoadUrl with the given bill type.
           return  SelectorUtilsService.GetLoadUrl(billtype);
        }
        
        #endregion
       
        /// <summary>
        /// 查询上下游单据DataSource初始化
        /// </summary>
        /// <param name="data"> 查询串</param>
        private void DataSourceInit(SelectQueryBillPageParam data)
        {
            var factory = IocInstance.Resolve<IDbContextFactory>("");
            using (IDbContext dbContext = factory.Create())
            {
                var para = new SqlDbParameters();
                para.Add("@OperatorId", SessionManager.EID);
                para.Add("@BillType", data.BillType);
                para.Add("@BillNumberID", data.BillNumberID);
                // Both output parameters start as empty strings and are read back only after
                // ExecuteProcedureEx; their values are parsed below as comma-separated bill type
                // numbers.
                para.Add("@upbilltypes", string.Empty, DbType.String, ParameterDirection.Output);
                para.Add("@DownBilltypes", string.Empty, DbType.String, ParameterDirection.Output);
                dbContext.ExecuteProcedureEx("Web_SelectProductBill", para, commandType: CommandType.StoredProcedure);
                #region 上游单据
                string upbilltypestr = para.Get<string>("@upbilltypes");
                string downBilltypestr = para.Get<string>("@DownBilltypes");
                string[] upbilltypes = null;
                if (!string.IsNullOrEmpty(upbilltypestr))
                {
                    // Leading and trailing commas are trimmed before splitting, so ",34,6,"
                    // becomes ["34","6"]; the index i is passed on so only the first type gets
                    // firstSkipQuery set to false.
                    upbilltypes = upbilltypestr.Trim(',').Split(',');
                    for (int i = 0; i < upbilltypes.Length; i++)
                    {
                        // The Up+type flag, such as Up34, is set for each returned type, even one
                        // GetDataSourceMain has no Context key for.
                        Context["Up" + upbilltypes[i]] = true;
                        GetDataSourceMain(data.BillNumberID, data.BillType, i, 1, Convert.ToInt32(upbilltypes[i]));
                    }
                }
                if(null != upbilltypes && 0 !=upbilltypes.Length)
                {
                    Context["ShowUpBlock"] = true;
                }
                #endregion
                #region 下游单据
                string[] downBilltypes = null;
                if (!string.IsNullOrEmpty(downBilltypestr))
                {
                    downBilltypes = downBilltypestr.Trim(',').Split(',');
                    for (int i = 0; i < downBilltypes.Length; i++)
                    {
                        Context["Down" + downBilltypes[i]] = true;
                        // Same parsing as the upstream list, with Down+type flags and 0 as the
                        // direction.
                        GetDataSourceMain(data.BillNumberID, data.BillType, i, 0, Convert.ToInt32(downBilltypes[i]));
                    }
                }

                if ( null != downBilltypes && 0 != downBilltypes.Length)
                {
                    Context["ShowDownBlock"] = true;
                }
                #endregion
                //ShowDownUpFreshButton ShowUpFreshButton
                if (null != upbilltypes && 0 != upbilltypes.Length && null == downBilltypes)
                {
                    // ShowDownUpFreshButton is set only when upstream types exist and the
                    // downstream string was empty; with both lists present ShowUpFreshButton is
                    // set instead, and with no upstream types neither is.
                    Context["ShowDownUpFreshButton"] = true;
                }
                else if (null != upbilltypes && 0 != upbilltypes.Length)
                {
                    Context["ShowUpFreshButton"] = true;
                }
                if (null == upbilltypes || null == downBilltypes) {
                    // Reached when at least one list is empty, for example upstream "34" with
                    // downstream empty, so the page keeps one block or none at 520 instead of 220.
                    Context["GridHeight"] = 520;
                }
            }
        }

        /// <summary>
        /// 获取查询单据DataSource
        /// </summary>
        public void GetDataSourceMain(Int64 billnumberid, BillType billtype, int fristNumber, int isUpOrDown, int queryBillType)
        {
            // Each provider gets its own SelectQueryBillPageParam carrying the bill, the direction
            // (1 up, 0 down) and the related type, with Web_ProductBillDataTable named as the
            // query to run.
            var datamap = new SelectQueryBillPageParam() { BillType = billtype, BillNumberID = billnumberid, IsUp = isUpOrDown, QueryBillType = queryBillType };
            datamap.ExecSql = "Web_ProductBillDataTable";
            // Only the first type of each list (fristNumber 0) has firstSkipQuery cleared; the
            // others keep the value SelectQueryBillPageParam gives them.
            if (fristNumber == 0)
                datamap.firstSkipQuery = false;
            // For example, isUpOrDown 1 and queryBillType 34 give "Up34", stored as
            // UpBuyDataSource; any value above 0 counts as upstream.
            string billkye = (isUpOrDown > 0 ? "Up" : "Down") + queryBillType;
            var datasource = new AssociatedBillQueryDataProvider(datamap);
            // Direction matters: types 6 and 161 have both an Up and a Down case with separate
            // Context keys.
            switch (billkye)
            {
                case "Up34":
                    Context["UpBuyDataSource"] = datasource;
                    break;
                case "Up6":
                    Context["UpBuyBackDataSource"] = datasource;
                    break;
                case "Up161":
                    Context["UpBuyGoodsExchangeDataSource"] = datasource;
                    break;
                case "Up108":
                    Context["UpBuyQcDataSource"] = datasource;
                    break;
                case "Up185":
                    Context["UpAskPriceDataSource"] = datasource;
                    break;
                case "Up184":
                    Context["UpPriceResponseDataSource"] = datasource;
                    break;
                case "Up204":
                    Context["UpBuyRequestDataSource"] = datasource;
                    break;
                case "Up11":
                    Context["UpSaleDataSource"] = datasource;
                    break;
                case "Up804":
                    Context["UpSubcontractReceiveDataSource"] = datasource;
                    break;
                case "Up805":
                    Context["UpSubcontractBackDataSource"] = datasource;
                    break;
                case "Up300":
                    Context["UpSaleOrderDataSource"] = datasource;
                    break;
                case "Down4":
                    Context["DownGatheringDataSource"] = datasource;
                    break;
                case "Down45":
                    Context["DownSaleBackDataSource"] = datasource;
                    break;
                case "Down160":
                    Context["DownSaleGoodsExchangeDataSource"] = datasource;
                    break;
                case "Down162":
                    Context["DownSaleInVoiceDataSource"] = datasource;
                    break;
                case "Down116":
                    Context["DownAddGatyerDataSource"] = datasource;
                    break;
                case "Down36":
                    Context["DownInSharedFeeDataSource"] = datasource;
                    break;
                case "Down159":
                    Context["DownCredenceDataSource"] = datasource;
                    break;
                case "Down66":
                    Context["DownPaymentDataSource"] = datasource;
                    break;
                case "Down6":
                    Context["DownBuyBackDataSource"] = datasource;
                    break;
                case "Down161":
                    Context["DownBuyGoodsExchangeDataSource"] = datasource;
                    break;
                case "Down163":
                    Context["DownBuyInVoiceDataSource"] = datasource;
                    break;
                case "Down205":
                    Context["DownInSharedBillDataSource"] = datasource;
                    break;
                case "Down206":
                    Context["DownOUTSharedBillDataSource"] = datasource;
                    break;
                case "Down128":
                    Context["DownAddebtDataSource"] = datasource;
                    break;
                case "Up301":
                    Context["UpBuyOrderDataSource"] = datasource;
                    break;
                // A key with no case leaves the provider unused, so that type has no data source
                // in Context even though its flag was already set.
                default:
                    break;
            }
          
        }
    }
}
