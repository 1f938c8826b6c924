/*
 * Serves four read-only list lookups for the WeChat invoker, for stock locations, employees,
 * departments and business partners. Each method parses the class's Param JSON into its own
 * request model and opens a database context on the connection string found from that model's
 * ZTDBName. It then runs one stored procedure with paging, search and stop-filter arguments and
 * returns the rows in an ExecuteResult. Any exception is logged and turned into a generic error
 * result. The methods share only Param, Manger and Logger, so they need no call order.
 */
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    /// <summary>
    /// 微信服务供应商基础信息获取
    /// </summary>
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {

        #region 获取仓库列表
        /// <summary>
        /// 获取仓库列表
        /// </summary>
        public ExecuteResult WxGetStockList()
        {
            try
            {
                // Starts as an empty list so that a query with no rows still returns a non-null,
                // empty data list to the caller.
                IList<GetKTypeListResModel> resultData = new List<GetKTypeListResModel>();
                // If Param is null, ToString throws. If the JSON is the literal null, util is null
                // and the next line throws. Both cases end in the catch block.
                GetKTypeListModel util = JsonConvert.DeserializeObject<GetKTypeListModel>(Param.ToString());
                // The connection string is picked per request from ZTDBName, so successive calls
                // can reach different databases. The using block disposes the context even when
                // the query throws.
                using (IDbContext context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(util.ZTDBName)))
                {
                    var param1 = new SqlDbParameters();
                    param1.Add("@OperatorID", util.UserID);
                    param1.Add("@parid", util.ParID);
                    param1.Add("@SID", util.SID);
                    param1.Add("@KID", util.KID);
                    param1.Add("@QueryMode", util.QueryMode);
                    param1.Add("@SearchType", util.SearchType);
                    param1.Add("@SearchValue", util.SearchValue);
                    // BillType and include are fixed here and are not read from the request.
                    param1.Add("@BillType", "");
                    // Page and PageSize are passed through unchecked, so any paging rules come
                    // from the stored procedure.
                    param1.Add("@intPageNo", util.Page);
                    param1.Add("@intPageSize", util.PageSize);
                    param1.Add("@IsStop", util.HasStop);
                    param1.Add("@include", 1);
                    param1.Add("@IsLimit", util.NoContrlInfoLimit);
                    // ToList reads every row while the context is still open. A deferred sequence
                    // would be read only after the using block had disposed the context.
                    List<GetKTypeListResModel> rtnList = context.Query<GetKTypeListResModel>("Wlt_Web_GetKTypeList", param1, null, true, null, CommandType.StoredProcedure).ToList();
                    // ToList never returns null. With zero rows this check keeps the original
                    // empty list, so the response is an empty list in either case.
                    if (rtnList.Count > 0)
                    {
                        resultData = rtnList;
                    }
                }
                // A successful call sends an empty message, and the rows go in the data field.
                return new ExecuteResult(ApiCode.Success, "", resultData);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace, together with the
                // method name for locating the failure.
                Logger.Error("wltwx接口：WxGetStockList ,错误内容:" + ex.Message);
                // The caller gets a fixed retry message and no data, so the real cause appears
                // only in the log.
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion
        #region 获取员工列表
        /// <summary>
        /// 获取员工列表
        /// </summary>
        public ExecuteResult WxGetEmployeeList()
        {
            try
            {
                IList<GetEmployeeListResModel> resultData = new List<GetEmployeeListResModel>();
                // Same flow as the stock lookup, with the employee request model.
                GetEmployeeListModel util = JsonConvert.DeserializeObject<GetEmployeeListModel>(Param.ToString());
                using (IDbContext context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(util.ZTDBName)))
                {
                    var param1 = new SqlDbParameters();
                    param1.Add("@parid", util.ParID);
                    param1.Add("@QueryMode", util.QueryMode);
                    param1.Add("@SearchType", util.SearchType);
                    param1.Add("@SearchValue", util.SearchValue);
                    // The parameter names must match the procedure's own names. This procedure
                    // takes @OperatorId and @IfStop, while the stock procedure takes @OperatorID
                    // and @IsStop.
                    param1.Add("@EID", util.EID);
                    param1.Add("@intPageNo", util.Page);
                    param1.Add("@intPageSize", util.PageSize);
                    param1.Add("@OperatorId", util.UserID);
                    param1.Add("@IfStop", util.HasStop);
                    List<GetEmployeeListResModel> rtnList = context.Query<GetEmployeeListResModel>("Wlt_Web_GetEmployeeList", param1, null, true, null, CommandType.StoredProcedure).ToList();
                    if (rtnList.Count > 0)
                    {
                        resultData = rtnList;
                    }
                }
                return new ExecuteResult(ApiCode.Success, "", resultData);
            }
            catch (Exception ex)
            {
                Logger.Error("wltwx接口：WxGetEmployeeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion
        #region 获取部门列表
        /// <summary>
        /// 获取部门列表
        /// </summary>
        public ExecuteResult WxGetDepartmentList()
        {
            try
            {
                IList<GetDepartmentListResModel> resultData = new List<GetDepartmentListResModel>();
                GetDepartmentListModel util = JsonConvert.DeserializeObject<GetDepartmentListModel>(Param.ToString());
                using (IDbContext context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(util.ZTDBName)))
                {
                    // The arguments are passed as an anonymous object instead of SqlDbParameters.
                    // Its property names have no @ prefix and must still match the procedure's
                    // parameters.
                    List<GetDepartmentListResModel> rtnList = context.Query<GetDepartmentListResModel>("Wlt_Web_GetDepartmentList", new { OperatorId = util.UserID, parid = util.ParID, DID = util.DID, QueryMode = util.QueryMode, SearchType = util.SearchType, SearchValue = util.SearchValue, intPageNo = util.Page, intPageSize = util.PageSize, IfStop = util.HasStop }, null, true, null, CommandType.StoredProcedure).ToList();
                    // As in the other lookups, zero rows leave the empty list from the start of
                    // the method.
                    if (rtnList.Count > 0)
                    {
                        resultData = rtnList;
                    }
                }
                return new ExecuteResult(ApiCode.Success, "", resultData);
            }
            catch (Exception ex)
            {
                Logger.Error("wltwx接口：WxGetDepartmentList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion
        #region 往来客户列表
        /// <summary>
        /// 往来客户列表
        /// </summary>
        public ExecuteResult WxGetBtypeList()
        {
            try
            {
                IList<GetBTypeListBackModel> resultData = new List<GetBTypeListBackModel>();
                // Business partners use GetBTypeListBackModel for results, unlike the ResModel
                // types of the other three lookups.
                GetBTypeListModel util = JsonConvert.DeserializeObject<GetBTypeListModel>(Param.ToString());
                using (IDbContext context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(util.ZTDBName)))
                {
                    var param1 = new SqlDbParameters();
                    param1.Add("@ParID", util.ParID);
                    param1.Add("@BTypeType", util.BTypeType);
                    param1.Add("@QueryMode", util.QueryMode);
                    param1.Add("@SearchType", util.SearchType);
                    param1.Add("@SearchValue", util.SearchValue);
                    param1.Add("@OperatorID", util.UserID);
                    param1.Add("@SID", util.SID);
                    // CID and IsCarrier are fixed string values sent on every call, whatever the
                    // request contains.
                    param1.Add("@CID", "1");
                    param1.Add("@IsCarrier", "0");
                    param1.Add("@intPageNo", util.Page);
                    param1.Add("@intPageSize", util.PageSize);

                    // Without a stop-filter argument, this lookup cannot narrow its results by
                    // that flag.
                    List<GetBTypeListBackModel> rtnList = context.Query<GetBTypeListBackModel>("Wlt_Web_GetBTypeList", param1, null, true, null, CommandType.StoredProcedure).ToList();
                    if (rtnList.Count > 0)
                    {
                        resultData = rtnList;
                    }
                }
                return new ExecuteResult(ApiCode.Success, "", resultData);
            }
            catch (Exception ex)
            {
                // On failure, the error is logged and a fixed message is returned, as in the other
                // three methods.
                Logger.Error("wltwx接口：WxGetBtypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        #endregion
    }
}
