/*
 * Serves the WeChat order-bill and common-bill list and head queries, each reading its request
 * from Param as JSON. The list methods turn codes sent by the client into ID lists with GetTypeID
 * and bind them, with the raw filters, through an anonymous parameter object to a query that runs
 * a stored procedure with TakeType=1. The rows come back as a DataTable, optionally cut to one
 * page, and are mapped to models. The head methods call the same procedures with TakeType=2 and
 * read two result sets, the bill head and its payment rows, which they return in a dictionary.
 * Database failures are logged and reported as a generic query failure.
 */
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galbenia.Dependency;
using TelriDor.DbConnection;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {


        public ExecuteResult WxGetOrderBillList()
        {
            StringBuilder sb = new StringBuilder();

            GetOrderBillListModel model = JsonConvert.DeserializeObject<GetOrderBillListModel>(Param.ToString());
            IList<GetOrderBillListBackModel> dataBack = new List<GetOrderBillListBackModel>();

            // "-1" is first rewritten to "0", and "0" then expands to the full status list. Both
            // therefore mean statuses 0,4,1,3,2,6, and any other value is passed through as sent.
            if (model.AuditStatus == "-1")
                model.AuditStatus = "0";
            if (model.AuditStatus == "0")
                model.AuditStatus = "0,4,1,3,2,6";

            var connectionString = ConnectionUtils.GetConnectionString(model.ZTDBName);
            // A comma list becomes a quoted SQL list, with single quotes doubled: "Sale,Buy"
            // becomes "'Sale','Buy'". These lookups run before the try block, so an exception from
            // them reaches the caller rather than becoming the query-failed result.
            var taxbilltypestr = GetTypeID(model.ZTDBName, "Wlt_Sys_BillName", "'" + model.BillTypes.Replace("'", "''").Replace(",", "','") + "'");
            // When no bill type resolves, the search falls back to the type IDs 300 and 301.
            var taxbilltype = string.IsNullOrEmpty(taxbilltypestr) ? "300,301" : taxbilltypestr;

            // Each filter is resolved against its own table in the account database, and the
            // results are bound as the ID-list parameters below.
            var BIds = GetTypeID(model.ZTDBName, "Bas_BType", model.DealBTypeID); //供应商/客户
            var DIds = GetTypeID(model.ZTDBName, "Bas_Department", model.DTypeID); //部门
            var EIds = GetTypeID(model.ZTDBName, "Bas_Employee", model.ETypeID);  //员工
            var KIds = GetTypeID(model.ZTDBName, "Bas_Stock", model.KTypeID);  //仓库
            var PIds = GetTypeID(model.ZTDBName, "Bas_PType", model.PTypeIDs);  //配件

            // The query text calls these @BillTypeIDs, @BIDs, @DIDs, @EIDs, @KIDs and @PIDs. They
            // differ from the property names only in letter case.
            var paramModel = new
            {
                model.UserID,//登录者ID
                model.BeginDate,//开始时间
                model.EndDate,//结束时间
                model.ArriveBeginDate,//到货开始时间
                model.ArriveEndDate,//到货结束时间
                model.BillTypes,//单据类型,逗号连接
                model.AuditStatus,//单据审核状态
                model.OrderStatus,//单据订单状态
                model.CID,//分公司
                model.STypeID,//公司ID
                model.BTypeID,//往来单位
                model.DealBTypeID,//往来单位-供应商/客户
                model.KTypeID,//仓库
                model.ETypeID,//员工
                model.DTypeID,//部门
                model.PTypeIDs,//配件
                model.BillCode,//单据号
                model.Explain,//单据摘要
                model.Comment,//备注
                model.SearchValue,//搜索关键字
                model.SortParam,//排序字段
                model.SortType,//排序类型
                model.Page,//请求页数
                billtypeids = taxbilltype,
                BIds,
                DIds,
                EIds,
                KIds,
                PIds,
                rtype="2"
            };

            try
            {
                using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(connectionString))
                {
                    // TakeType=1 asks for list rows, where the head query uses 2. The SIDs value
                    // is fixed at 2. The format string has no placeholders, so AppendFormat adds
                    // it unchanged.
                    sb.AppendFormat(
                    @" exec Wlt_Web_GetOrderBillList @OperatorID=@UserID,@TakeType=1,@BillType=@BillTypeIDs,@BillDateEnd=@EndDate,@BillDateStart=@BeginDate,@ReachDateEnd=@ArriveEndDate,@ReachDateStart=@ArriveBeginDate,
                                                  @BillCode=@BillCode,@SIDs=2,@BIDs=@BIDs,@DIDs=@DIDs,@EIDs=@EIDs,@KIDs=@KIDs,@PIDs=@PIDs,
                                                  @PTypeIDs=@PTypeIDs,@OrderState=@OrderStatus,@AuditStatus=@AuditStatus,@Comment=@Comment,@Explain=@Explain,@Remark=N'',@SearchValue=@SearchValue,@SortParam=@SortParam,@SortType=@SortType,@cid=@CID
                                            ");

                    var table = context.QueryDataTable(sb.ToString(), paramModel);
                    if (table.Rows.Count > 0)
                    {
                        // Page "0" returns every row. Otherwise the 1-based page becomes a 0-based
                        // index, so Page "3" gives index 2, and a non-numeric Page throws into the
                        // catch.
                        if (model.Page != "0")
                        {
                            table = GetPageTable(table, int.Parse(model.Page) - 1);
                        }

                        dataBack = DataTableConverterList<GetOrderBillListBackModel>(table);
                    }
                }
                // No matching rows still counts as success, with an empty list.
                return new ExecuteResult(ApiCode.Success, "查询成功！", dataBack);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        public ExecuteResult WxGetCommonBillList()
        {

            StringBuilder sb = new StringBuilder();

            GetCommonBillListModel model = JsonConvert.DeserializeObject<GetCommonBillListModel>(Param.ToString());
            IList<GetCommonBillListBackModel> dataBack = new List<GetCommonBillListBackModel>();


            // Account status "0" widens to "0,1", "2" narrows to "0", and other values pass
            // through. The result is bound as @draft and also sent as taxbilltypes.
            if (model.AccountStatus == "0")
                model.AccountStatus = "0,1";
            if (model.AccountStatus == "2")
                model.AccountStatus = "0";
            // An empty type filter defaults to thirteen named bill types, which are resolved to
            // IDs below.
            if (string.IsNullOrEmpty(model.BillTypes))
                model.BillTypes = "BuyOrder,SaleOrder,Buy,BuyBack,Sale,SaleBack,SameMove,DistinctMove,OtherOutBill,OtherInBill,CollectionBill,CashBill,MoneyBill";

            var connectionString = ConnectionUtils.GetConnectionString(model.ZTDBName);
            var taxbilltypestr = GetTypeID(model.ZTDBName, "Wlt_Sys_BillName", "'" + model.BillTypes.Replace("'", "''").Replace(",", "','") + "'");
            // If nothing resolves, "-1" is used as the type ID list.
            var taxbilltype = string.IsNullOrEmpty(taxbilltypestr) ? "-1" : taxbilltypestr;
            var BIds = GetTypeID(model.ZTDBName, "Bas_BType", model.DealBTypeID); //供应商/客户
            // The business unit filter fills @BID from BTypeID, while DealBTypeID fills @DealBID.
            var BIds2 = GetTypeID(model.ZTDBName, "Bas_BType", model.BTypeID); //中转单位
            var DIds = GetTypeID(model.ZTDBName, "Bas_Department", model.DTypeID); //部门
            var EIds = GetTypeID(model.ZTDBName, "Bas_Employee", model.ETypeID);  //员工
            var KIds = GetTypeID(model.ZTDBName, "Bas_Stock", model.KTypeID);  //仓库
            var PIds = GetTypeID(model.ZTDBName, "Bas_PType", model.PTypeIDs);  //配件
            var paramModel = new
            {
                model.UserID,//登录者ID
                model.AccountStatus,//账款状态
                model.BeginDate,//开始时间
                model.EndDate,//结束时间
                model.BillTypes,//单据类型,逗号连接
                model.CID,//分公司
                model.STypeID,//公司ID
                model.BTypeID,//往来单位
                model.DealBTypeID,//往来单位-供应商/客户
                model.KTypeID,//仓库
                model.ETypeID,//员工
                model.DTypeID,//部门
                model.PTypeIDs,//配件
                model.BillCode,//单据号
                model.Explain,//单据摘要
                model.Comment,//备注
                model.SearchValue,//搜索关键字
                model.SortParam,//排序字段
                model.SortType,//排序类型
                model.Page,//请求页数
                taxbilltypes = model.AccountStatus,
                billtypeids = taxbilltype,
                BIds,
                BIds2,
                DIds,
                EIds,
                KIds,
                PIds,
                rtype="2"
            };

            try
            {
                using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(connectionString))
                {
                    // Most filters are fixed here. Both @KID and @KID2 take the same warehouse
                    // IDs, and @IfAudit always covers statuses 0,4,1,3,2,6.
                    sb.AppendFormat(
                    @" exec Wlt_Web_GetCommonBillList @OperatorId=@UserID,@BillType=@BillTypeIDs,@draft=@AccountStatus,@TakeType='1',@BillCode=@BillCode,
                                               @StartDate=@BeginDate,@EndDate=@EndDate,@SId='',@DealBID=@BIDs,@BID=@BIDs2,@EID=@EIDs,@DID=@DIDs,@KID=@KIDs,
                                               @KID2=@KIDs,@Comment=@Comment,@Explain=@Explain,@Kcsp=N'',@AID=N'',@YH=9,@HY=9,@Price=9,@PriceValue=0,@Discount=9,
                                               @DiscountValue=0,@Tax=9,@TaxValue=0,@CreateDateStart=N'',@CreateDateEnd=N'',@PostDateStart=N'',@PostDateEnd=N'',
                                               @Reviser=N'',@Poster=N'',@PCID=N'',@PtypeID=@PIDs,@PrintCount=NULL,@ARID=N'',@Remarks=N'',@Red=1,@AcCreate=0,
                                               @PZMB=0,@VocherDown=0,@ShowCostBill=0,@VocherCreate=1,@IsCWCheck=0,@WayBillCode=N'',@CarrierUnitName=N'',
                                               @PackWay=N'',@ArticlesNumber=N'',@OrderBy=N'',@MakerCode=N'',@MakerName=N'',
                                               @SearchValue=@SearchValue,@SortParam=@SortParam,@SortType=@SortType,@IfAudit=N'0,4,1,3,2,6'
                                            ");

                    var table = context.QueryDataTable(sb.ToString(), paramModel);
                    if (table.Rows.Count > 0)
                    {
                        if (model.Page != "0")
                        {
                            table = GetPageTable(table, int.Parse(model.Page) - 1);
                        }

                        dataBack = DataTableConverterList<GetCommonBillListBackModel>(table);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", dataBack);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        public ExecuteResult WxGetOrderBillHead()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> pair = new Dictionary<string, object>();

            IList<BillPayDataListBackModel> BillPayDataList = new List<BillPayDataListBackModel>();
            GetOrderBillHeadBackModel BillHeadData = new GetOrderBillHeadBackModel();
            GetOrderBillHeadModel model = JsonConvert.DeserializeObject<GetOrderBillHeadModel>(Param.ToString());
            // The single bill type is quoted for the lookup, and a null type becomes an empty
            // quoted name.
            var paramModel2 = new
            {
                model.BillNumberID,
                taxbilltypes = GetTypeID(model.ZTDBName, "Wlt_Sys_BillName", "'" + (model.BillType ?? string.Empty).Replace("'", "''") + "'")
            };
            try
            {
                using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
                {
                    // TakeType=2 makes the procedure return the head as the first table and the
                    // payment rows as the second.
                    sb.AppendFormat(@" exec Wlt_Web_GetOrderBillList @billnumberid=@BillNumberID,@TakeType=2,@BillType=@taxbilltypes");
                    var tables = context.ExecuteProcedureEx(sb.ToString(), paramModel2, null, null, CommandType.Text);
                    // The code reads tables[0] and tables[1] without checking how many tables came
                    // back. A missing table throws into the catch.
                    if (tables[0].Rows.Count > 0)
                    {
                        BillHeadData = DataTableConverter<GetOrderBillHeadBackModel>(tables[0]);
                    }
                    if (tables[1].Rows.Count > 0)
                    {
                        BillPayDataList = DataTableConverterList<BillPayDataListBackModel>(tables[1]);
                    }
                    // The caller reads these two keys. An empty result leaves a default head model
                    // and an empty payment list.
                    pair.Add("BillHeadData", BillHeadData);
                    pair.Add("BillPayDataList", BillPayDataList);
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", pair);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        public ExecuteResult WxGetCommonBillHeadOfPType()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> pair = new Dictionary<string, object>();

            IList<BillPayDataListBackModel> BillPayDataList = new List<BillPayDataListBackModel>();
            GetCommonBillHeadOfPTypeBackModel BillHeadData = new GetCommonBillHeadOfPTypeBackModel();
            GetCommonBillHeadOfPTypeModel model = JsonConvert.DeserializeObject<GetCommonBillHeadOfPTypeModel>(Param.ToString());
            var paramModel2 = new
            {
                model.BillNumberID,
                taxbilltypes = GetTypeID(model.ZTDBName, "Wlt_Sys_BillName", "'" + (model.BillType ?? string.Empty).Replace("'", "''") + "'")
            };
            try
            {
                using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
                {
                    // Same two-table pattern as WxGetOrderBillHead, run against the common bill
                    // list procedure.
                    sb.AppendFormat(@" exec Wlt_Web_GetCommonBillList @BillNumberID=@BillNumberID,@TakeType=2,@BillType=@taxbilltypes");
                    var tables = context.ExecuteProcedureEx(sb.ToString(), paramModel2, null, null, CommandType.Text);
                    if (tables[0].Rows.Count > 0)
                    {
                        BillHeadData = DataTableConverter<GetCommonBillHeadOfPTypeBackModel>(tables[0]);
                    }
                    if (tables[1].Rows.Count > 0)
                    {
                        BillPayDataList = DataTableConverterList<BillPayDataListBackModel>(tables[1]);
                    }
                    pair.Add("BillHeadData", BillHeadData);
                    pair.Add("BillPayDataList", BillPayDataList);
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", pair);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
    }
}
