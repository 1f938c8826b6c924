/*
 * Serves selector look-ups of basic data (currencies, units, product and partner classes,
 * departments, employees, accounts, areas, bill types and product items) from a database named by
 * each request. Invoke lowercases MethodName and dispatches to one query method. Each query method
 * parses Param's string form as JSON into its own input model, opens a context through
 * Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName), runs a stored procedure or
 * composed SQL, and wraps the rows in an ExecuteResult. Any exception inside a query method,
 * including bad JSON, is logged under that method's name and returned as an Error result with a
 * fixed message.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Text;
using TelriDor.VelraLia.Dto.Input.Selector;
using TelriDor.VelraLia.Dto.Output.Selector;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;

namespace TelriDor.VelraLia.Invoker.Selector
{
    /// <summary>
    /// 基础资料接口
    /// </summary>
    public class SelectorApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// The base constructor receives the service type, method name and parameter object. Invoke
        /// reads MethodName from it, and every query method reads Param from it.
        /// </summary>
        public SelectorApiInvoker(Type serviceType, String methodName, Object param) : base(serviceType, methodName, param)
        {

        }

        /// <summary>
        /// Routes the call to exactly one query method by name and returns that method's
        /// ExecuteResult unchanged.
        /// </summary>
        public ExecuteResult Invoke()
        {
            // This default survives only when no case matches, so an unknown method name yields
            // ApiCode.Error with an empty message rather than an exception.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Lowercasing makes dispatch case-insensitive, so "GetBTypeList" and "GETBTYPELIST"
            // both reach GetBTypeList. A null MethodName throws here, outside any try block, so
            // the caller receives the exception instead of an Error result.
            switch (this.MethodName.ToLower())
            {
                case "getbtypeclass":
                    result = this.GetBTypeClass();
                    break;
                case "getptypeclass":
                    result = this.GetPTypeClass();
                    break;
                case "getbtypelist":
                    result = this.GetBTypeList();
                    break;
                case "getptypelist":
                    result = this.GetPTypeList();
                    break;
                case "getptypeselectorlist":
                    result = this.GetPTypeSelectorList();
                    break;
                case "getktypelist":
                    result = this.GetKTypeList();
                    break;
                case "getdepartmentlist":
                    result = this.GetDepartmentList();
                    break;
                case "getemployeelist":
                    result = this.GetEmployeeList();
                    break;
                case "getcashbankatypelist":
                    result = this.GetCashBankATypeList();
                    break;
                case "getuserlist":
                    result = this.GetUserList();
                    break;
                case "getoftenexplainlist":
                    result = this.GetOftenExplainList();
                    break;
                case "getoftencommentlist":
                    result = this.GetOftenCommentList();
                    break;
                case "getcurrencylist":
                    result = this.GetCurrencyList();
                    break;
                case "getunitdata":
                    result = this.GetUnitData();
                    break;
                case "getarealist":
                    result = this.GetAreaList();
                    break;
                case "getbillheadbusinetype":
                    result = this.GetBillHeadBusineType();
                    break;
                case "getcostatypelist":
                    result = this.GetCostATypeList();
                    break;
                case "getincomeatypelist":
                    result = this.GetIncomeATypeList();
                    break;
                case "getfeeshareatypelist":
                    result = this.GetFeeShareATypeList();
                    break;
                case "getptypeitemlist":
                    result = this.GetPTypeItemList();
                    break;
            }
            return result;
        }

        /// <summary>
        /// 币种列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetCurrencyList()
        {
            try
            {
                // Starts as an empty list so that a query with no rows still returns Success with
                // an empty collection rather than null. Every query method below follows this
                // pattern.
                IList<GetCurrencyListResModel> result = new List<GetCurrencyListResModel>();
                // Param must stringify to JSON for this model. JSON that deserializes to null
                // makes the next input access throw, which the catch turns into the Error result.
                GetCurrencyListModel input = JsonConvert.DeserializeObject<GetCurrencyListModel>(Param.ToString());
                string sql = String.Empty;
                string where = "";
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // The CID filter is added only for a non-empty CID. A blank CID returns every
                    // non-deleted currency. The CID parameter is passed in both cases and is
                    // simply not referenced when the clause is absent.
                    if (!string.IsNullOrEmpty(input.CID))
                    {
                        where = @" AND CID = @CID ";
                    }
                    // The only value formatted into the text is one of two constant fragments, so
                    // the request value itself always travels as the @CID parameter. BasisType 0
                    // yields the multiply description and any other value yields the divide
                    // description. The Deleted = 0 filter means IsStop is 0 on every returned row.
                    // Rows come back newest Sysrow first.
                    sql = string.Format(@" 
                                          SELECT CID,UserCode,FullName,Sysrow AS HomeCurrency,Rate,BasisType,
                                          CASE
                                              WHEN BasisType = 0 THEN
                                                  '原币 × 汇率 = 本币'
                                              ELSE
                                                  '原币 ÷ 汇率 = 本币'
                                          END AS BasisTypeName,
                                          Deleted AS IsStop,'' Comment
                                          FROM Ac_Currency WHERE Deleted = 0 {0} ORDER BY Sysrow DESC;", where);
                    var data = db.Query<GetCurrencyListResModel>(sql, new { CID = input.CID }).ToList();
                    // Rows replace the empty default only when at least one exists. The caller
                    // sees an empty list either way, so this check changes nothing visible.
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with the method name as prefix. The caller
                // gets a fixed retry message and no detail.
                Logger.Error("wlt接口：GetCurrencyList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 获取计量单位库列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetUnitData()
        {
            try
            {
                IList<GetUnitDataResModel> result = new List<GetUnitDataResModel>();
                GetUnitDataModel input = JsonConvert.DeserializeObject<GetUnitDataModel>(Param.ToString());
                string sql = String.Empty;
                string where = "";
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // This uses a whitespace check, unlike GetCurrencyList's empty check. A UID of
                    // "  " therefore returns the whole unit table instead of filtering on blanks.
                    if (input.UID.IsNotNullOrWhiteSpace())
                    {
                        where = "WHERE b.UID = @UID ";
                    }
                    // Without a UID there is no WHERE clause at all, so every row of
                    // Bas_PType_Unit is returned with no paging or ordering.
                    sql = string.Format(@" 
                                           --获取计量单位库
                                           SELECT 
                                           --ROW_NUMBER() OVER(ORDER BY b.UId) AS AutoID,
                                           UID,b.UserCode AS UnitCode,b.FullName AS UnitName,Comment 
                                           FROM dbo.Bas_PType_Unit b {0}
                                           ", where);
                    var data = db.Query<GetUnitDataResModel>(sql, new { UID = input.UID }).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetUnitData ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 商品类别
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetPTypeClass()
        {
            try
            {                
                IList<GetPTypeClassResModel> result = new List<GetPTypeClassResModel>();
                GetPTypeModel input = JsonConvert.DeserializeObject<GetPTypeModel>(Param.ToString());

                // The leading @ on these anonymous members is C# verbatim-identifier syntax, so
                // the actual property names are OperatorID, ParId and so on. Those names become
                // the procedure parameter names. OrderLimit "0", IsUnused "0" and a page size of
                // 50 are fixed for every caller.
                var rspParams = new
                {
                    @OperatorID = input.LoginID,//操作员ID
                    @ParId = input.ParID,//类别ID
                    @OrderLimit = "0",//排序方法（0-代码，1-名称）
                    @IsStop = input.HasOtherClass,//默认停用的类别
                    @QueryMode = input.QueryMode.IsNullOrWhiteSpace() ? "ByClass" : input.QueryMode,//查询方式（ByClass表示按选择的基础资料类别体系进行查询，其他值ByClass表示全部体系进行查询）
                    @OtherClass = input.OtherClass

                    ,
                    @SearchType = input.SearchType,//模糊查询类型（Code-代码，Name-名称，View- 辅助码，Spelling- 拼音助记码，Comment-备注）
                    @SearchValue = input.SearchValue,//查询内容（默认值为空）
                    @IsUnused = "0",
                    @intPageSize = 50

                };

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // The procedure runs only when HasOtherClass is non-empty. Otherwise the
                    // method returns Success with an empty list without touching the database
                    // beyond opening the context.
                    if (!string.IsNullOrEmpty(input.HasOtherClass))
                    {
                        var data = db.Query<GetPTypeClassResModel>("Wlt_Web_GetPTypeClass", rspParams, commandType: CommandType.StoredProcedure).ToList();
                        if (data.Count > 0)
                            result = data;
                    }
                }
                return new ExecuteResult(ApiCode.Success, "", result);

            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetPTypeClass ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 商品档案列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetPTypeList()
        {
            try
            {
                GetPTypeModel input = JsonConvert.DeserializeObject<GetPTypeModel>(Param.ToString());
                IList<GetPTypeListResModel> result = new List<GetPTypeListResModel>();
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // The same HasOtherClass gate as GetPTypeClass applies here, so omitting it
                    // yields an empty successful result. Unlike GetPTypeClass, QueryMode is passed
                    // as given with no "ByClass" fallback.
                    if (!string.IsNullOrEmpty(input.HasOtherClass))
                    {
                        var pData = new SqlDbParameters();
                        pData.Add("@OperatorID", input.LoginID);//操作员ID
                        pData.Add("@ParId", input.ParID);//类别ID
                        pData.Add("@OrderLimit", "0");//排序方法（0-代码，1-名称）
                        pData.Add("@QueryMode", input.QueryMode);//查询方式（ByClass表示按选择的基础资料类别体系进行查询，其他值ByClass表示全部体系进行查询）
                        pData.Add("@OtherClass", input.OtherClass); //SC:商品属性下的单位，QC:商品类别,Wlt_DerivativeTool:OperatorID
                        pData.Add("@SearchType", input.SearchType);//模糊查询类型（Code-代码，Name-名称，View- 辅助码，Spelling- 拼音助记码，Comment-备注）
                        pData.Add("@SearchValue", input.SearchValue);//查询内容（默认值为空）
                        // Here IsStop is fixed to "0" rather than taken from HasOtherClass. Paging
                        // uses the client's Page with a fixed size of 50.
                        pData.Add("@IsStop", "0");
                        pData.Add("@intPageNo", input.Page);
                        pData.Add("@intPageSize", 50);
                        var data = db.Query<GetPTypeListResModel>("Wlt_Web_GetPTypeList", pData, commandType: CommandType.StoredProcedure).ToList();
                        if (data.Count > 0)
                            result = data;
                    }


                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetPTypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Pages product rows for a selector through Wlt_Web_GetPTypeSelectorList. It has no
        /// HasOtherClass gate, so the procedure always runs, and most flags are sent as fixed
        /// strings.
        /// </summary>
        public ExecuteResult GetPTypeSelectorList()
        {
            try
            {
                GetPTypeModel input = JsonConvert.DeserializeObject<GetPTypeModel>(Param.ToString());
                IList<GetPTypeSelectorListResModel> result = new List<GetPTypeSelectorListResModel>();
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    var pData = new SqlDbParameters();
                    pData.Add("@OperatorID", input.LoginID);//操作员ID
                    pData.Add("@ParId", input.ParID);//类别ID 
                    pData.Add("@SID", input.SID);                    
                    // KID, the show/combination flags, DealBid, InOrOut, IsStop and IsReport are
                    // all fixed values. Only the operator, class, SID, query and search fields and
                    // the page number come from the request.
                    pData.Add("@KID", "0");
                    pData.Add("@OrderLimit", "0");//排序方法（0-代码，1-名称）                       
                    pData.Add("@QueryMode", input.QueryMode);//查询方式（ByClass表示按选择的基础资料类别体系进行查询，其他值ByClass表示全部体系进行查询）
                    pData.Add("@OtherClass", input.OtherClass); //SC:商品属性下的单位，QC:商品类别,Wlt_DerivativeTool:OperatorID
                    pData.Add("@SearchType", input.SearchType);//模糊查询类型（Code-代码，Name-名称，View- 辅助码，Spelling- 拼音助记码，Comment-备注）
                    pData.Add("@SearchValue", input.SearchValue);//查询内容（默认值为空）
                    
                    pData.Add("@isShowZero", "0");
                    pData.Add("@isShowService", "");
                    pData.Add("@isCombination", "0");

                    pData.Add("@DealBid", "0");
                    pData.Add("@InOrOut", "0");                    
                    pData.Add("@IsStop", "0");
                    pData.Add("@IsReport", "0");
                    pData.Add("@intPageNo", input.Page);
                    // The page size goes out as the string "50" here, while the sibling methods
                    // pass the integer 50.
                    pData.Add("@intPageSize", "50");
                    var data = db.Query<GetPTypeSelectorListResModel>("Wlt_Web_GetPTypeSelectorList", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetPTypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 往来户类别
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBTypeClass()
        {
            try
            {
                GetBTypeClassModel input = JsonConvert.DeserializeObject<GetBTypeClassModel>(Param.ToString());
                IList<GetBTypeClassResModel> result = new List<GetBTypeClassResModel>();

                // The parent class and operator come from the request. showDisable is fixed at 0
                // for every call.
                var rpReqParams = new
                {
                    @parid = input.ParID,
                    @eid = input.LoginID,
                    @showDisable = 0
                };
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    //1.第一级数据
                    var sql = string.Format("EXEC Web_BaseInfo_QueryBtype @parid=@parid,@eid=@eid,@showDisable=@showDisable");
                    DataTable dt = db.QueryDataTable(sql, rpReqParams);
                    if (dt.Rows.Count > 0)
                    {
                        // Each row is copied field by field by column name. A column missing from
                        // the result set throws ArgumentException, which the catch turns into the
                        // Error result. DBNull values become "" through ToString.
                        foreach (global::System.Data.DataRow row in dt.Rows)
                        {
                            result.Add(new GetBTypeClassResModel()
                            {
                                BID = row["BID"].ToString(),
                                BTypeID = row["typeId"].ToString(),
                                ParID = row["parid"].ToString(),
                                Leveal = row["Level"].ToString(),
                                BTypeCode = row["UserCode"].ToString(),
                                BTypeName = row["FullName"].ToString(),
                                Comment = row["Comment"].ToString()
                            });
                        }
                    }
                    
                }

                return new ExecuteResult(ApiCode.Success, "", result);

            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetBTypeClass ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        /// <summary>
        /// 往来户列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetBTypeList()
        {
            try
            {
                IList<GetBTypeListBackModel> result = new List<GetBTypeListBackModel>();
                GetBTypeListModel input = JsonConvert.DeserializeObject<GetBTypeListModel>(Param.ToString());

               
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    var pData = new SqlDbParameters();
                    // ParID, BTypeType, the query and search fields, the operator, SID and the
                    // page come from the request. CID is fixed to "1", IsCarrier to "0" and the
                    // page size to 50.
                    pData.Add("@ParID", input.ParID);//类别ID
                    pData.Add("@BTypeType", input.BTypeType);//往来户类别（0-客户，3-客户和供应商，5-供应商）
                    pData.Add("@QueryMode", input.QueryMode);//查询方式（ByClass表示按选择的基础资料类别体系进行查询，其他值ByClass表示全部体系进行查询）
                    pData.Add("@SearchType", input.SearchType);//模糊查询类型（Code-代码，Name-名称，View- 辅助码，Spelling- 拼音助记码，Comment-备注）
                    pData.Add("@SearchValue", input.SearchValue);//查询内容（默认值为空）
                    pData.Add("@OperatorID", input.LoginID);//操作员ID
                    pData.Add("@SID", input.SID);
                    pData.Add("@CID", "1");//币种ID（默认值为1）
                    pData.Add("@IsCarrier", "0");//用于客户选择器时是否带出承运商
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);
                    var data = db.Query<GetBTypeListBackModel>("Wlt_Web_GetBTypeList", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetBTypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        /// <summary>
        /// 部门类别
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetKTypeList()
        {
            try
            {                 
                IList<GetKTypeListResModel> result = new List<GetKTypeListResModel>();
                GetKTypeListModel input = JsonConvert.DeserializeObject<GetKTypeListModel>(Param.ToString());

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // Besides the request fields, BillType is always empty, IsStop 0, include 1
                    // and the page size 50. IsLimit is taken from NoContrlInfoLimit.
                    var pData = new SqlDbParameters();
                    pData.Add("@OperatorID", input.LoginID);//操作员ID
                    pData.Add("@parid", input.ParID);//类别ID
                    pData.Add("@SID", input.SID);//数据权限ID
                    pData.Add("@KID", input.KID);//组织机构部门ID
                    pData.Add("@QueryMode", input.QueryMode);//查询方式（ByClass表示按选择的基础资料类别体系进行查询，其他值表示全部体系进行查询）
                    pData.Add("@SearchType", input.SearchType);//模糊查询类型（Code-代码，Name-名称，View- 辅助码，Spelling- 拼音助记码，Comment-备注）
                    pData.Add("@SearchValue", input.SearchValue);//查询内容（默认值为空）
                    pData.Add("@BillType", "");//单据类别名称（默认值为空）
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);
                    pData.Add("@IsStop", 0);
                    pData.Add("@include", 1);
                    pData.Add("@IsLimit", input.NoContrlInfoLimit);//部门停用是否用于单据制单
                    var data = db.Query<GetKTypeListResModel>("Wlt_Web_GetKTypeList", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);

            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetKTypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 部门列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetDepartmentList()
        {
            try
            {
                IList<GetDepartmentListResModel> result = new List<GetDepartmentListResModel>();
                GetDepartmentListModel input = JsonConvert.DeserializeObject<GetDepartmentListModel>(Param.ToString());

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // Anonymous-object member names become the procedure parameter names.
                    // SearchValue is therefore sent as Filter, and the operator goes out as
                    // OperatorID.
                    var data = db.Query<GetDepartmentListResModel>("Wlt_Web_GetDepartmentList", new
                    {
                        parid = input.ParID,
                        QueryMode = input.QueryMode,
                        SearchType = input.SearchType,
                        Filter = input.SearchValue,
                        DID = input.DID,
                        intPageNo = input.Page,
                        intPageSize = 50,
                        OperatorID = input.LoginID
                    }, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetDepartmentList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 雇员选择器列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetEmployeeList()
        {
            try
            {
                IList<GetEmployeeListResModel> result = new List<GetEmployeeListResModel>();
                GetEmployeeListModel input = JsonConvert.DeserializeObject<GetEmployeeListModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    var pData = new SqlDbParameters();
                    pData.Add("@parid", input.ParID);//类别ID
                    pData.Add("@QueryMode", input.QueryMode);//查询方式（ByClass表示按选择的基础资料类别体系进行查询，其他值表示全部体系进行查询）
                    pData.Add("@SearchType", input.SearchType);//模糊查询类型（Code-代码，Name-名称，View- 辅助码，Spelling- 拼音助记码，Comment- 备注，BankAccount-银行账号)
                    pData.Add("@SearchValue", input.SearchValue);//查询内容（默认值为空）
                    pData.Add("@EID", input.EID);
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);
                    pData.Add("@OperatorId", input.LoginID);//操作员ID
                    pData.Add("@IfStop", 0);

                    var data = db.Query<GetEmployeeListResModel>("Wlt_Web_GetEmployeeList", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);

            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetEmployeeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 资金账户列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetCashBankATypeList()
        {
            try
            {
                IList<GetCashBankATypeListResModel> result = new List<GetCashBankATypeListResModel>();
                GetCashBankATypeListModel input = JsonConvert.DeserializeObject<GetCashBankATypeListModel>(Param.ToString());
                // Remaps the client's PreType before the query: "1" becomes "3", "2" becomes "4",
                // and anything else becomes "5", including null, empty or an already-mapped "3".
                // For example, input "2" reaches the procedure as PreType "4". The mapping mutates
                // input, so every later use sees the mapped value.
                switch (input.PreType)
                {
                    case "1":
                        input.PreType = "3";
                        break;
                    case "2":
                        input.PreType = "4";
                        break;
                    default:
                        input.PreType = "5";
                        break;
                }
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // The operator is sent as Operator and SearchValue as Filter. intIsAssDate and
                    // FX are fixed at 0, ZH is empty, and the page size is 50.
                    var data = db.Query<GetCashBankATypeListResModel>("Wlt_Web_GetCashBankATypeList", new
                    {
                        QueryMode = input.QueryMode,
                        SearchType = input.SearchType,
                        Filter = input.SearchValue,
                        Operator = input.LoginID,
                        PreType = input.PreType,
                        intIsAssDate = 0,
                        ParId = input.ParID,
                        SID = input.SID,
                        CID = input.CID,
                        BID = input.BID,
                        AID = input.AID,
                        FX = 0,
                        ZH = "",
                        intPageNo = input.Page,
                        intPageSize = 50
                    }, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetCashBankATypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 用户列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetUserList()
        {
            try
            {
                IList<GetUserListResModel> result = new List<GetUserListResModel>();
                GetUserListModel input = JsonConvert.DeserializeObject<GetUserListModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    var pData = new SqlDbParameters();
                    pData.Add("@OperatorID", input.LoginID);//操作员ID
                    // A null or empty SID defaults to 2. Otherwise it must parse as an int: "7" is
                    // sent as 7, while "abc" throws FormatException and becomes the Error result.
                    pData.Add("@SID", string.IsNullOrEmpty(input.SID) ? 2 : int.Parse(input.SID));//数据权限
                    pData.Add("@UserID", input.UserID);
                    pData.Add("@QueryMode", input.QueryMode);//查询方式（ByClass表示按选择的基础资料类别体系进行查询，其他值表示全部体系进行查询）
                    pData.Add("@SearchType", input.SearchType);//模糊查询类型（Code-代码，Name-名称，View- 辅助码，Spelling- 拼音助记码，Comment-备注）
                    pData.Add("@SearchValue", input.SearchValue);//查询内容（默认值为空）
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);
                    var data = db.Query<GetUserListResModel>("Wlt_Web_GetUserList", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);

            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetUserList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        /// <summary>
        /// 常用摘要列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetOftenExplainList()
        {
            try
            {
                IList<GetOftenListResModel> result = new List<GetOftenListResModel>();
                SelectorPublicModel input = JsonConvert.DeserializeObject<SelectorPublicModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    SqlDbParameters pData = new SqlDbParameters();
                    // QueryMode 1 selects this variant of the shared procedure.
                    // GetOftenCommentList calls the same procedure with 0, and both take only the
                    // search text and the page.
                    pData.Add("@QueryMode", 1);
                    pData.Add("@SearchValue", input.SearchValue);
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);
                    var data = db.Query<GetOftenListResModel>("Wlt_Web_GetOftenExplainOrComment", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetOftenExplainList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 常用说明列表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetOftenCommentList()
        {
            try
            {
                IList<GetOftenListResModel> result = new List<GetOftenListResModel>();
                SelectorPublicModel input = JsonConvert.DeserializeObject<SelectorPublicModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    SqlDbParameters pData = new SqlDbParameters();
                    // QueryMode 0 is the only difference from GetOftenExplainList. The same
                    // procedure, parameters and result model are used.
                    pData.Add("@QueryMode", 0);
                    pData.Add("@SearchValue", input.SearchValue);
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);

                    var data = db.Query<GetOftenListResModel>("Wlt_Web_GetOftenExplainOrComment", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetOftenCommentList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 地区类别表
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetAreaList()
        {
            try
            {
                IList<GetAreaListBackModel> result = new List<GetAreaListBackModel>();
                GetAreaListModel input = JsonConvert.DeserializeObject<GetAreaListModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // The parent class is cleared for every mode except "ByClass", so the
                    // procedure only receives a class ID when browsing by class.
                    if (input.QueryMode != "ByClass")
                    {
                        input.ParID = "";
                    }
                    // For "ByID", the area ID replaces the search text and goes out as @Filter.
                    // Any client SearchValue is discarded.
                    if (input.QueryMode == "ByID")
                    {
                        input.SearchValue = input.ARID;
                    }
                    // These members supply the @-names used in the EXEC text below. The
                    // area-specific bType, BTypeLx and NType values are literals in that text, not
                    // request values.
                    var rpcParams = new
                    {
                        @LoginID = input.LoginID,
                        @Page = input.Page,
                        @QueryMode = input.QueryMode,
                        @ParID = input.ParID,
                        @SearchType = input.SearchType,
                        @SearchValue = input.SearchValue
                    };
                    var sqlParam = string.Format(" exec [Wlt_Web_GetAreaList] @OperatorId=@LoginID,@bType=N'AREA',@TypeId=@ParID,@QueryMode=@QueryMode,@SearchType=@SearchType,@Filter=@SearchValue,@BTypeLx=N'3',@NType=1");
                    // The procedure's full result comes back as a DataTable, and paging happens in
                    // memory afterward rather than in the procedure.
                    var resultTable = db.QueryDataTable(sqlParam, rpcParams);
                    if (resultTable.Rows.Count > 0)
                    {
                        // Page "0" returns every row. Any other Page is parsed as an int and
                        // converted to a zero-based index, so Page "3" asks GetPageTable for index
                        // 2. A null or non-numeric Page makes int.Parse throw, which becomes the
                        // Error result.
                        if (input.Page != "0")
                        {
                            resultTable = GetPageTable(resultTable, int.Parse(input.Page) - 1);
                        }
                        // Converts the table, paged or not, into GetAreaListBackModel items. This
                        // step is skipped when the procedure returned no rows, leaving the empty
                        // default.
                        result = DataTableConverterList<GetAreaListBackModel>(resultTable);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetAreaList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        /// <summary>
        /// [单据头开票类别选择器listview数据]
        /// </summary>
        /// <param name="param">{ ZTDBName:数据库名，LoginID:操作员ID，BillType:单据类型（Wlt_Invoice-销项发票，Wlt_ConfirmFBill-成本确认单9167501），QueryMode:ByClass-按照类别体系进行查询，ByCode-按代码精确查询= 2  ，ByName-按名称精确查询，SearchType:Code-代码，Name-名称，BusineTypeID:单据头开票类别用，未选择红蓝字发票类型是，默认显示全部开票类别，其他标识按照红蓝字类型过滤显示开票类型}</param>
        /// <returns></returns>
        public ExecuteResult GetBillHeadBusineType()
        {
            try
            {
                IList<GetOtherInOutTypeListResModel> result = new List<GetOtherInOutTypeListResModel>();
                GetOtherInOutType input = JsonConvert.DeserializeObject<GetOtherInOutType>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // Every filter comes from the request, including SID, BillType and
                    // BusineTypeID. Only the page size is fixed at 50.
                    SqlDbParameters pData = new SqlDbParameters();
                    pData.Add("@OperatorId", input.LoginID);
                    pData.Add("@SID", input.SID);
                    pData.Add("@BillType", input.BillType);
                    pData.Add("@QueryMode", input.QueryMode);
                    pData.Add("@SearchType", input.SearchType);
                    pData.Add("@SearchValue", input.SearchValue);
                    pData.Add("@BusineTypeID", input.BusineTypeID);
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);
                    var data = db.Query<GetOtherInOutTypeListResModel>("Wlt_Web_GetBillBusineTypeList", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetBillHeadBusineType ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 获取成本类科目
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetCostATypeList()
        {
            try
            {
                IList<ATypeSelectorOutputDto> result = new List<ATypeSelectorOutputDto>();
                GetCostATypeListModel input = JsonConvert.DeserializeObject<GetCostATypeListModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // The operator and parent class go out under chv-prefixed names,
                    // @chvOperatorID and @chvParID. GetIncomeATypeList and GetFeeShareATypeList
                    // send this same parameter set to their own procedures.
                    SqlDbParameters pData = new SqlDbParameters();
                    pData.Add("@chvOperatorID", input.LoginID);
                    pData.Add("@SID", input.SID);
                    pData.Add("@chvParID", input.ParID);
                    pData.Add("@QueryMode", input.QueryMode);
                    pData.Add("@SearchType", input.SearchType);
                    pData.Add("@SearchValue", input.SearchValue);
                    pData.Add("@AID", input.AID);
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);

                    var data = db.Query<ATypeSelectorOutputDto>("Wlt_Web_GetCostATypeList", pData, commandType: CommandType.StoredProcedure).ToList();

                    if (data.Count > 0)
                        result = data;

                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetCostATypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 获取收入类科目
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetIncomeATypeList()
        {
            try
            {
                IList<ATypeSelectorOutputDto> result = new List<ATypeSelectorOutputDto>();
                GetIncomeATypeListModel input = JsonConvert.DeserializeObject<GetIncomeATypeListModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    SqlDbParameters pData = new SqlDbParameters();
                    pData.Add("@chvOperatorID", input.LoginID);
                    pData.Add("@SID", input.SID);
                    pData.Add("@chvParID", input.ParID);
                    pData.Add("@QueryMode", input.QueryMode);
                    pData.Add("@SearchType", input.SearchType);
                    pData.Add("@SearchValue", input.SearchValue);
                    pData.Add("@AID", input.AID);
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);
                    var data = db.Query<ATypeSelectorOutputDto>("Wlt_Web_GetIncomeATypeList", pData, commandType: CommandType.StoredProcedure).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetIncomeATypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取费用分摊类科目
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetFeeShareATypeList()
        {
            try
            {
                IList<ATypeSelectorOutputDto> result = new List<ATypeSelectorOutputDto>();
                // The request is read with the income-account input model. Any field this method
                // needs must therefore exist on GetIncomeATypeListModel.
                GetIncomeATypeListModel input = JsonConvert.DeserializeObject<GetIncomeATypeListModel>(Param.ToString());
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    SqlDbParameters pData = new SqlDbParameters();
                    pData.Add("@chvOperatorID", input.LoginID);
                    pData.Add("@SID", input.SID);
                    pData.Add("@chvParID", input.ParID);
                    pData.Add("@QueryMode", input.QueryMode);
                    pData.Add("@SearchType", input.SearchType);
                    pData.Add("@SearchValue", input.SearchValue);
                    pData.Add("@AID", input.AID);
                    pData.Add("@intPageNo", input.Page);
                    pData.Add("@intPageSize", 50);

                    var data = db.Query<ATypeSelectorOutputDto>("Wlt_Web_GetFeeShareATypeList", pData, commandType: CommandType.StoredProcedure).ToList();

                    if (data.Count > 0)
                        result = data;

                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetFeeShareATypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }


        /// <summary>
        ///  GetPTypeItemList
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetPTypeItemList()
        {
            try
            {

                // Builds its SQL in code rather than calling a procedure. An inner DISTINCT query
                // over items and item types is numbered by ItemID, and then optionally wrapped for
                // paging.
                IList<GetPTypeItemListOutputDto> result = new List<GetPTypeItemListOutputDto>();
                GetPTypeItemListInputDto input = JsonConvert.DeserializeObject<GetPTypeItemListInputDto>(Param.ToString());

                string sql = "";
                StringBuilder sqlBuilder = new StringBuilder();
                // Every RowNum is assigned over the filtered, de-duplicated set ordered by ItemID,
                // which gives the paging window below a stable order.
                sqlBuilder.AppendLine(" SELECT ROW_NUMBER() OVER ( ORDER BY a.ItemID ) AS RowNum,* FROM ( ");
                // The 'я' character in item codes and names is replaced with '/' on output. The
                // LIKE search below applies the same replacement, so searches match the displayed
                // text.
                sqlBuilder.AppendLine(" SELECT DISTINCT i1.itemid AS ItemID,cast(i1.iscombined as int) AS IsCombined,i1.ItemTypeID AS ItemTypeID,I2.FullName AS ItemTypeName,REPLACE(i1.UserCode,'я','/') AS ItemCode, REPLACE(i1.FULLNAME,'я','/') as ItemName ,I2.Comment AS Comment ");
                sqlBuilder.AppendLine(" FROM dbo.Bas_PType_Item i1 ");
                sqlBuilder.AppendLine(" INNER JOIN dbo.Bas_PType_ItemType I2 ON I1.itemtypeid=I2.itemtypeid ");
                // Bas_PType is joined in two cases: when HasUnused is "0", or when the p.PID
                // filter below will be emitted. The second part of this condition must stay in
                // step with that filter branch, or p.PID would name an alias that is not in the
                // query. The inner join keeps only item types referenced by at least one product,
                // and DISTINCT removes the duplicates it produces.
                if (input.HasUnused == "0" || (input.QueryMode == "ByPType" && StringExtensions.IsNotNullOrWhiteSpace(input.PID) && !StringExtensions.IsNotNullOrWhiteSpace(input.SearchValue)))
                {
                    sqlBuilder.AppendLine(" INNER JOIN dbo.Bas_PType p ON i2.ItemTypeID=p.ItemTypeid ");
                }
                sqlBuilder.AppendLine(" WHERE 1=1 ");
                // Filters are exclusive, in order of priority. Non-blank search text wins and
                // ignores QueryMode. Next, "ByPType" filters by product when a PID is given.
                // Otherwise the query filters by ItemTypeID.
                if (StringExtensions.IsNotNullOrWhiteSpace(input.SearchValue))
                {
                    sqlBuilder.AppendLine(" AND REPLACE(i1.FULLNAME,'я','/') LIKE @Value ");
                }
                else if (input.QueryMode == "ByPType")
                {
                    // A "ByPType" request without a PID adds no filter, so every item (or every
                    // item used by a product, if the join was added) is returned.
                    if (StringExtensions.IsNotNullOrWhiteSpace(input.PID))
                    {
                        sqlBuilder.AppendLine(" AND p.PID = @PID ");
                    }
                }
                else
                {
                    sqlBuilder.AppendLine(" AND i1.ItemTypeID = @ItemTypeID ");
                }
                sqlBuilder.AppendLine(" )a ");

                // Any Page other than "0" wraps the query in a 50-row window. For Page 2, rows
                // with RowNum 51 through 100 are returned, in RowNum order. Page "0" returns all
                // rows unwrapped and without an outer ORDER BY.
                if (input.Page != "0")
                {
                    sql = string.Format(@" SELECT  * 
                            FROM(  {0}  
                                        ) AS RowConstrainedResult
                            WHERE   RowNum > ((@PageIndex-1) * @PageSize )
                                AND RowNum <= (@PageIndex) * @PageSize
                            ORDER BY RowNum", sqlBuilder.ToString());
                }
                else
                {
                    sql = sqlBuilder.ToString();
                }

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(input.ZTDBName))
                {
                    // All five parameters are always passed whether or not the text uses them.
                    // Value wraps SearchValue in % so the LIKE matches anywhere in the name, and %
                    // or _ typed by the user also act as wildcards. Convert.ToInt32 turns a null
                    // Page into 0 and throws on non-numeric text, which becomes the Error result.
                    var data = db.Query<GetPTypeItemListOutputDto>(sql, new
                    {
                        ItemTypeID = input.ItemTypeID,
                        PID = input.PID,
                        Value = "%" + input.SearchValue + "%",
                        PageIndex = Convert.ToInt32(input.Page),
                        PageSize = 50
                    }).ToList();
                    if (data.Count > 0)
                        result = data;
                }
                return new ExecuteResult(ApiCode.Success, "", result);
            }
            catch (Exception ex)
            {
                Logger.Error("wlt接口：GetPTypeItemList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
    }
}
