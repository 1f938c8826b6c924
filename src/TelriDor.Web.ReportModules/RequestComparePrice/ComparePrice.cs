/*
 * Serves the price comparison page: Initialize fills Context with permissions, grid and currency
 * flags, and the data sources the grids query. Web methods called from the page then work on
 * selected bills, each opening and disposing its own database context: clearing results, checking
 * that a bill exists, comparing automatically or by hand, creating bills inside a transaction, and
 * saving the settings that CompareConfig reads back. ComparePriceDataProvider passes the
 * ComparePriceParam filters to a stored procedure and returns its rows as the report table, with
 * summed columns and a report name.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.ReportModules.RequestList;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Ajax;
using TelriDor.Web.ReportModules.RequestComparePrice;

namespace TelriDor.Web.ReportModules.RequestComparePrice
{
    //需求单比价单
    public class ComparePrice : ReportBaseController<ComparePriceParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            //默认查询日期
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;

            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;//明细行数
            Context["showStype"] = UserConfigSetting.IfSType;

            Context["SearchButton"] = LimitSetting.LIMIT_BUYREQUESTBILL_REQUESTBILL_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_BUYREQUESTBILL_REQUESTBILL_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_BUYREQUESTBILL_REQUESTBILL_EXPORT;

            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;

            // The two grids get separate provider instances, so each keeps its own query state,
            // though both start from the same pageParams.
            Context["requestcomparePriceSource"] = new ComparePriceDataProvider(pageParams);
            Context["saleordercomparePriceSource"] = new ComparePriceDataProvider(pageParams);
            // Only BillType, BillNumberID, ID and the two dates are copied across; the other
            // filters in pageParams do not reach this source.
            Context["askInfoDataSource"] = new SourceBillDataProvider(new SourceBillParam
            {
                BillType = pageParams.BillType,
                BillNumberID = pageParams.BillNumberID,
                ID = pageParams.ID,
                StartDate = pageParams.StartDate,
                EndDate = pageParams.EndDate
            });

            // Without the cost price permission the setting is the mask "****"; with it, an empty
            // string.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";


            Context["showcustomassist"] = UserConfigSetting.DoubleUnit;

            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;

            // Gridtype 1 turns on HasTax, 2 HasDiscount, 4 both and 3 neither; the C variants also
            // need foreign currency, e.g. Gridtype 4 with foreign currency sets all four flags.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["HasCTax"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4));
            Context["HasCDiscount"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4));
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;//是否启用第三方付款

            Context["ReportSettings_IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;//是否外币管理

            Context["createbuyorderbill"] = LimitSetting.LIMIT_BUY_ORDER_BILL; //订货单
            Context["createbuybill"] = LimitSetting.LIMIT_BUY_BILL; //请购单
            // Creating is offered when the user holds either of the two create permissions.
            Context["createbill"] = LimitSetting.LIMIT_BUY_ORDER_BILL || LimitSetting.LIMIT_BUY_BILL;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = nameof(LimitSetting.LIMIT_BUYREQUESTBILL_REQUESTBILL_SEARCH),
                PageTitle = "比价生单"
            };
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            //通过 ConfigIdCreatorEntity 对象生成配置Id
            string str = base.InitConfigId(entity);
            // The base result is replaced, so every entity yields the same id,
            // "LIMIT_BUYREQUESTBILL_REQUESTBILL_SEARCH_0".
            str = nameof(LimitSetting.LIMIT_BUYREQUESTBILL_REQUESTBILL_SEARCH);
            return string.Format("{0}_{1}", str, 0);
        }

        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            return base.GetPageConfigID(pageConfigID);
        }

        #region ---清除按钮---

        [WebMethod]
        public BillOutput doClear(int billType, List<int> IDList)
        {
            BillOutput dto = new BillOutput();

            // IDList is sent as one comma separated string, e.g. [3, 8, 12] becomes "3,8,12"; an
            // empty list sends an empty string and a null list throws before any database work.
            string idStrs = string.Join(",", IDList);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var count = 0;

                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillType", billType);
                param.Add("@ID", idStrs);

                // The procedure's return value is taken as the number of cleared detail rows and
                // goes into the message; Result is true whatever that count is.
                count = db.ExecuteReturnValueProcedure("GP_ClearCompareResult", param);

                dto.Result = true;
                dto.Message = String.Format("本次操作只能对比价成功的记录进行清除，共清空了{0}行比价明细！", count);
            }
            return dto;
        }

        #endregion

        #region ---查询日期---

        [WebMethod]
        public bool IsBillExist(long billnumberid, int billtype)
        {

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillNumberID", billnumberid);
                param.Add("@BillType", billtype);
                var count = 0;
                string strSql = string.Empty;
                // Each bill type is checked in its own index table, keyed by number id and type;
                // 300 and 301 share Bill_OrderIndex.
                switch (billtype)
                {
                    case 185:
                        strSql = "SELECT COUNT(*) FROM Bill_AskResponsePriceIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;
                    case 34:
                        strSql = "SELECT COUNT(*) FROM Bill_BuyIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;
                    case 300:
                    case 301:
                        strSql = "SELECT COUNT(*) FROM Bill_OrderIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;
                    case 204:
                        strSql = "SELECT COUNT(*) FROM Bill_RequestIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;
                }

                count = db.ExecuteScalar<int>(strSql, param);

                // Any count above zero means the bill exists.
                if (count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion

        #region ---自动比价---
        [WebMethod]
        public BillOutput doAutoCompare(BillListWithIDDto dto, ComparePriceParam query)
        {
            BillOutput res = new BillOutput();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@intBillType", dto.BillType);
                // The chosen ids go to the procedure as one table built from BillIDList by
                // ToDataTable; the operator is the session user's EID.
                param.Add("@SelectedBill", dto.BillIDList.ToDataTable());
                param.Add("@intOPID", SessionManager.EID);
                var count = db.ExecuteReturnValueProcedure("WEB_BuyRequest_ComparePrice_Auto", param);
                // Only a positive procedure return value counts as success; zero or a negative
                // value gives Result false, and no message is set either way.
                if (count > 0)
                {
                    res.Result = true;
                }
                else
                {
                    res.Result = false;
                }
            }
            return res;
        }

        [WebMethod]
        public BillOutput doCompare(int billtype, long billnumberid, long id, ComparePriceParam query)
        {
            BillOutput res = new BillOutput();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@intBillType", billtype);
                param.Add("@intBillNumberID", billnumberid);
                param.Add("@intID", id);
                // The source bill fields come from query, not from the method arguments, so the
                // page has to fill FromBillType, FromBillNumberID and FromBillID in query before
                // calling.
                param.Add("@intFromBillType", query.FromBillType);
                param.Add("@intFromBillNumberID", query.FromBillNumberID);
                param.Add("@intFromBillID", query.FromBillID);
                param.Add("@strOPID", SessionManager.EID);
                // As in doAutoCompare, Result is true only when the return value is above zero.
                var count = db.ExecuteReturnValueProcedure("WEB_BuyRequest_ComparePrice_Made", param);
                if (count > 0)
                {
                    res.Result = true;
                }
                else
                {
                    res.Result = false;
                }
            }
            return res;
        }

        #endregion

        #region ---生成单据---
        [WebMethod]
        public List<string> doCreateBill(int billType, BillListWithIDDto dto)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The transaction is opened first and passed to Query, so the procedure's work is
                // committed or rolled back as one unit.
                db.BeginTransaction();
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@intBillType", billType);
                    param.Add("@SelectedBill", dto.BillIDList.ToDataTable());
                    param.Add("@intOPID", SessionManager.EID);
                    param.Add("@intReturnValue", 0, DbType.Int32, direction: ParameterDirection.Output);
                    param.Add("@strErrMsg", string.Empty, DbType.String, direction: ParameterDirection.Output);
                    param.Add("@strBillCode", string.Empty, DbType.String, direction: ParameterDirection.Output);


                    // Each row the procedure returns is read as one bill code string; the list is
                    // complete before Commit and is what the page receives.
                    List<string> strBillCodeList = db.Query<string>("GP_ComparePrice_CreateBill", param, transaction: db.Transaction, commandType: CommandType.StoredProcedure).ToList();
                    db.Commit();

                    return strBillCodeList;
                }
                catch (BillHandleResultException e)
                {
                    // Both catch blocks roll the transaction back before rethrowing, so the caller
                    // gets the exception and no bill codes.
                    db.Rollback();
                    throw e;
                }
                catch (Exception e)
                {
                    db.Rollback();
                    throw e;
                }
            }
        }
        #endregion

        #region ---保存设置参数---
        /// <summary>
        /// 保存比价设置参数
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillOutput saveConfig(string billtypes, int daterange, int ifinaskdate,
            int cid, string comparestate, int compareprice, int ifonlyloweraskbill)
        {
            BillOutput dto = new BillOutput();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billtypes", billtypes);
                param.Add("@daterange", daterange);
                param.Add("@ifinaskdate", ifinaskdate);
                param.Add("@cid", cid);
                param.Add("@comparestate", comparestate);
                param.Add("@compareprice", compareprice);
                param.Add("@ifonlyloweraskbill", ifonlyloweraskbill);
                // Reviser is the session user, and LastUpdateTime below comes from the database
                // clock through GETDATE(), not from the web server.
                param.Add("@reviser", SessionManager.EID);
                // Writes the values CompareConfig.GetConfig reads back: billtypes and comparestate
                // are later tested by substring, and ifinaskdate and ifonlyloweraskbill, sent here
                // as ints, are read there as bools.
                string strSql = "UPDATE Bill_PriceCompareConfig SET "
                                + "BillTypes=@billtypes,"
                                + "DateRange=@daterange,"
                                + "IfInAskDate=@ifinaskdate,"
                                + "CID=@cid,"
                                + "CompareState=@comparestate,"
                                + "ComparePrice=@compareprice,"
                                + "IfOnlyLowerAskBill=@ifonlyloweraskbill,"
                                + "Reviser=@reviser,LastUpdateTime=GETDATE() "
                                + " ";
                db.Execute(strSql, param);
                // Result is set only after Execute returns; an exception from Execute skips this
                // and propagates to the caller.
                dto.Result = true;
                dto.Message = "保存成功！";
            }
            return dto;
        }
        #endregion
    }

    /// <summary>
    /// 采购比价单表体数据
    /// </summary>
    [Serializable]
    public class ComparePriceDataProvider : ReportMemoryDataSource<ComparePriceParam>
    {
        /// <summary>
        /// 构建采购比价单记录查询类
        /// </summary>
        /// <param name="param">参数</param>
        public ComparePriceDataProvider(ComparePriceParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            this.IsFirstSkipQuery = true;
        }

        public override void SetQueryParams(ComparePriceParam argument)
        {
            // Query reads queryParams, so each call here replaces the filters used by the next
            // query.
            this.queryParams = argument;
        }
        protected override DataTable Query()
        {
            // Each filter in queryParams maps to one procedure parameter; @strOrder is always
            // empty and @strOPID is the session user.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@datBeginDate", this.queryParams.StartDate);
            param.Add("@datEndDate", this.queryParams.EndDate);
            param.Add("@datRequestStartDate", this.queryParams.RequestStartDate);
            param.Add("@datRequestEndDate", this.queryParams.RequestEndDate);
            param.Add("@intBillType", this.queryParams.BillType);
            param.Add("@strBillCode", this.queryParams.BillCode);
            param.Add("@strPCTypeID", this.queryParams.PCTypeID);
            param.Add("@strPTypeID", this.queryParams.PTypeID);
            param.Add("@strBrandID", this.queryParams.BrandID);
            param.Add("@strETypeID", this.queryParams.ETypeID);
            param.Add("@strDTypeID", this.queryParams.DTypeID);
            param.Add("@strExplain", this.queryParams.Explain);
            param.Add("@strComment", this.queryParams.Comment);
            param.Add("@strRemarks", this.queryParams.Remarks);
            param.Add("@strPlanState", this.queryParams.PlanState);
            param.Add("@strOrderStatus", this.queryParams.OrderStatus);
            param.Add("@strRequeStstatus", this.queryParams.RequestStatus);
            param.Add("@strDoneStatus", this.queryParams.DoneStatus);
            param.Add("@strOPID", SessionManager.EID);
            param.Add("@strOrder", string.Empty);
            // The empty table is replaced by the procedure result, and the database context is
            // disposed before the table is returned.
            DataTable dt = new DataTable();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = db.QueryDataTable("WEB_BuyRequest_ComparePrice_List", param, commandType: CommandType.StoredProcedure);
            }
            return dt;
        }

        /// <summary>
        /// 添加小结项字段
        /// </summary>
        /// <param name="items">小结项集合</param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The five column names are added before the base call, which also receives the user's
            // IsUseDefineTextSum setting.
            items.Add("qty");
            items.Add("ntotal");
            items.Add("ndiscounttotal");
            items.Add("ntaxtotal");
            items.Add("ntaxmoney");

            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// 报表名称
        /// </summary>
        /// <returns>报表名称</returns>
        public override string reportName()
        {
            // Same text as the page title in GetPageInfo.
            return "比价生单";
        }
    }

}
