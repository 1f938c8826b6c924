/*
 * Dispatches bill-query API calls by method name to one of eleven query methods. Each method reads
 * the JSON parameter into its input model and opens a context for the account database named by
 * ZTDBName. It then runs stored procedures or SQL there. List queries send filter values, many
 * first converted through GetTypeID, and page the rows in memory at 50 per page. Head queries
 * collect a head model plus payment or fee lists into a dictionary, and body queries page detail
 * rows through GetPageTable. Query failures are logged and returned as an error ExecuteResult, but
 * deserialization and anything before each try can still throw to the caller.
 */
using AutoMapper;
using TelriDor.Web.Core.Billings;
using ICSharpCode.SharpZipLib.Zip.Compression;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Dependency;
using TelriDor.DbConnection;

using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.BillQuery;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Dto.Output.BillQuery;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;

namespace TelriDor.VelraLia.Invoker.BillQuery
{
    /// <summary>
    /// 单据查询相关功能的API接口实现
    /// </summary>
    public class BillQueryApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 使用会话构造方法调用器
        /// </summary>
        /// <param name="serviceType">被调用的服务类型</param>
        /// <param name="methodName">被调用的方法名</param>
        /// <param name="param">传入方法的参数，为JSON字符串</param>
        public BillQueryApiInvoker(Type serviceType, string methodName, object param)
            : base(serviceType, methodName, param)
        {

        }

        #region 创建对象
        private object lockObject = new object();

        public BillResultOutput BillResultOutput { get; private set; }
        #endregion

        /// <summary>
        /// 调用具体方法
        /// </summary>
        /// <returns></returns>
        public ExecuteResult Invoke()
        {
            // Starts as an error result with an empty message. A method name that matches no case
            // falls through the default branch and returns this value unchanged.
            ExecuteResult executeResult = new ExecuteResult(ApiCode.Error, "");
            // Lowercasing makes the match case-insensitive, so "GetOrderBillList" and
            // "GETORDERBILLLIST" reach the same case. Each case runs exactly one query method and
            // returns its result as is. A null MethodName throws here, before any query runs.
            switch (MethodName.ToLower())
            {
                case "getordercalllist"://查询订购单列表
                    executeResult = GetOrderCallList();
                    break;
                case "getordercallbodylist"://查询指定订购单明细列表
                    executeResult = GetOrderCallBodyList();
                    break;
                case "getorderbilllist"://查询订单列表
                    executeResult = GetOrderBillList();
                    break;
                case "getcommonbilllist"://查询常规单据列表
                    executeResult = GetCommonBillList();
                    break;
                case "getorderbillhead"://查询订单表头数据
                    executeResult = GetOrderBillHead();
                    break;
                case "getcommonbillheadofptype"://查询常规单据表头数据
                    executeResult = GetCommonBillHeadOfPType();
                    break;
                // The switch never looks at the bill type. Choosing the Money or PType variant of
                // the head and body queries is left to the method name the caller sends.
                case "getcommonbillheadofmoney":
                    executeResult = GetCommonBillHeadOfMoney();
                    break;
                case "getorderbillbody":
                    executeResult = GetOrderBillBody();
                    break;
                case "getcommonbillbodyofmoney":
                    executeResult = GetCommonBillBodyOfMoney();
                    break;
                case "getcommonbillbodyofptype":
                    executeResult = GetCommonBillBodyOfPType();
                    break;
                case "getbillimagedatalist":
                    executeResult = GetBillImageDataList();
                    break;
                default:
                    break;

            }
            return executeResult;
        }

        #region 方法实现
        #region 查询订购单列表 -- GetOrderCallList
        /// <summary>
        /// 查询订购单列表
        /// </summary>
        /// <returns>订购单列表</returns>
        public ExecuteResult GetOrderCallList()
        {
            // Param is turned back into text and read as the input model. This is outside the try,
            // so malformed JSON throws out of the method instead of becoming an error result.
            GetOrderCallListInputDto getOrderCallListInputDto = JsonConvert.DeserializeObject<GetOrderCallListInputDto>(Param.ToString());
            // Replaced on every successful path. It reaches the caller as an empty list, not null,
            // when no rows match.
            IList<GetOrderCallListOutputDto> getOrderCallListOutputDtos = new List<GetOrderCallListOutputDto>();

            // Builds the procedure arguments. Each of the six ID filters goes through GetTypeID
            // with a table chosen per filter: STypeID with Bas_SType, DealBTypeID with Bas_BType,
            // DTypeID with Bas_Department, ETypeID with Bas_Employee, KTypeID with Bas_Stock,
            // PTypeIDs with Bas_PType. The raw PTypeIDs are also sent beside the converted PIDs,
            // and TraceCode is always empty. These calls run before the try, so anything they
            // throw is not caught below.
            var param = new
            {
                OperatorId = getOrderCallListInputDto.LoginID,
                BillType = (int)getOrderCallListInputDto.BillType,
                StartDate = getOrderCallListInputDto.BeginDate,
                EndDate = getOrderCallListInputDto.EndDate,
                ArrivalStartDate = getOrderCallListInputDto.ArriveBeginDate,
                ArrivalEndDate = getOrderCallListInputDto.ArriveEndDate,
                BillCode = getOrderCallListInputDto.BillCode,
                BillTypes = GetTypeID(getOrderCallListInputDto.ZTDBName, "Bas_SType", getOrderCallListInputDto.STypeID),
                DealBIDS = GetTypeID(getOrderCallListInputDto.ZTDBName, "Bas_BType", getOrderCallListInputDto.DealBTypeID),
                DIDs = GetTypeID(getOrderCallListInputDto.ZTDBName, "Bas_Department", getOrderCallListInputDto.DTypeID),
                EIDs = GetTypeID(getOrderCallListInputDto.ZTDBName, "Bas_Employee", getOrderCallListInputDto.ETypeID),
                KIDs = GetTypeID(getOrderCallListInputDto.ZTDBName, "Bas_Stock", getOrderCallListInputDto.KTypeID),
                PIDs = GetTypeID(getOrderCallListInputDto.ZTDBName, "Bas_PType", getOrderCallListInputDto.PTypeIDs),
                PtypeIDs = getOrderCallListInputDto.PTypeIDs,
                CallStatus = getOrderCallListInputDto.OrderCallType,
                Comment = getOrderCallListInputDto.Comment,
                Explain = getOrderCallListInputDto.Explain,
                TraceCode = "",
                CID = getOrderCallListInputDto.CID,
                SearchValue = getOrderCallListInputDto.SearchValue,
                SortParam = getOrderCallListInputDto.SortParam,
                SortType = getOrderCallListInputDto.SortType
            };
            try
            {
                // Each request resolves the factory and opens its own context for ZTDBName. The
                // using block disposes it before the result is built, which is why the rows are
                // materialized with ToList inside it.
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getOrderCallListInputDto.ZTDBName))
                {
                    var getOrderCallListOutputDto = db.Query<GetOrderCallListOutputDto>(
                        "Wlt_Web_GetOrderCallBillList",
                        param,
                        commandType: CommandType.StoredProcedure);
                    // The procedure returns every matching row, and paging happens here in memory
                    // at 50 rows per one-based page. Page "3" skips (3-1)*50 = 100 rows and takes
                    // rows 101 to 150, while Page "0" returns all rows. A negative page gives a
                    // negative Skip, which skips nothing, so "-1" yields the first 50. A null or
                    // non-numeric Page makes int.Parse throw into the catch.
                    if (getOrderCallListInputDto.Page != "0")
                    {
                        getOrderCallListOutputDtos = getOrderCallListOutputDto.Skip((int.Parse(getOrderCallListInputDto.Page) - 1) * 50).Take(50).ToList();
                    }
                    else
                    {
                        getOrderCallListOutputDtos = getOrderCallListOutputDto.ToList();
                    }
                }
                // The list holds either the selected page or every row.
                return new ExecuteResult(ApiCode.Success, "查询成功！", getOrderCallListOutputDtos);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller gets a fixed failure text and
                // no data, and every query method below handles failures the same way.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询指定订购单明细列表 -- GetOrderCallBodyList
        /// <summary>
        /// 查询指定订购单明细列表
        /// </summary>
        /// <returns>订购单明细列表</returns>
        public ExecuteResult GetOrderCallBodyList()
        {
            // Deserialized outside the try, as in the other methods. A bad JSON body therefore
            // escapes instead of producing an error result.
            GetOrderCallBodyListInputDto getOrderCallBodyListInputDtos = JsonConvert.DeserializeObject<GetOrderCallBodyListInputDto>(Param.ToString());
            IList<GetOrderCallBodyListOutputDto> getOrderCallBodyListOutputDtos = new List<GetOrderCallBodyListOutputDto>();
            
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getOrderCallBodyListInputDtos.ZTDBName))
                {
                    // Unlike the in-memory list paging, paging here is handed to the procedure.
                    // Page is sent as a number with PageSize 50 and TakeType 1, and a null, empty
                    // or whitespace Page is sent as 0. A non-numeric Page throws inside the try
                    // and becomes the error result.
                    getOrderCallBodyListOutputDtos = db.Query<GetOrderCallBodyListOutputDto>(
                        "Wlt_Web_GetOrderCallBillBodyList",
                        new
                        {
                            LoginId = getOrderCallBodyListInputDtos.LoginID,
                            BillType = (int)getOrderCallBodyListInputDtos.BillType,
                            BillNumberID = getOrderCallBodyListInputDtos.BillNumberID,
                            TakeType = 1,
                            Page = string.IsNullOrWhiteSpace(getOrderCallBodyListInputDtos.Page) ? 0 : int.Parse(getOrderCallBodyListInputDtos.Page),
                            PageSize = 50,
                            CallStatus = getOrderCallBodyListInputDtos.OrderCallType
                        },commandType:CommandType.StoredProcedure).ToList();
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", getOrderCallBodyListOutputDtos);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询订单列表 -- GetOrderBillList
        /// <summary>
        /// 查询订单列表
        /// </summary>
        /// <returns>订单列表</returns>
        public ExecuteResult GetOrderBillList()
        {
            GetOrderBillListModel getOrderBillListInputDto = JsonConvert.DeserializeObject<GetOrderBillListModel>(Param.ToString());
            IList<GetOrderBillListBackModel> getOrderBillListBackModels = new List<GetOrderBillListBackModel>();
            // The two audit rewrites must stay in this order. "-1" first becomes "0", and the next
            // check then widens "0" to the list "0,4,1,3,2,6", so both "-1" and "0" reach the
            // procedure as that list. Any other value is sent unchanged as IfAudit.
            if (getOrderBillListInputDto.AuditStatus == "-1")
            {
                getOrderBillListInputDto.AuditStatus = "0";
            }

            if (getOrderBillListInputDto.AuditStatus == "0")
            {
                getOrderBillListInputDto.AuditStatus = "0,4,1,3,2,6";
            }
            // BillTypes is a comma list that becomes a quoted SQL list before GetTypeID looks it
            // up in Wlt_Sys_BillName. Quotes are doubled first, then each comma becomes ',' and
            // the whole is wrapped in quotes, so A,B becomes 'A','B' and O'K becomes 'O''K'.
            // Doubling must come first, or the quotes added around commas would be doubled as
            // well. A null BillTypes throws here, outside the try.
            var billkind = GetTypeID(getOrderBillListInputDto.ZTDBName, "Wlt_Sys_BillName", $"'{getOrderBillListInputDto.BillTypes.Replace("'", "''").Replace(",", "','")}'");
            // When the bill-name lookup yields null, empty or whitespace, BillType falls back to
            // the fixed list "300,301"; otherwise the looked-up value is sent. The argument named
            // BillTypes carries the converted STypeID filter, not the bill kinds. TakeType is 1,
            // as in the other list calls.
            var param = new
            {
                OperatorId = getOrderBillListInputDto.LoginID,
                TakeType = 1,
                BillType = billkind.IsNullOrWhiteSpace() ? "300,301" : billkind,
                StartDate = getOrderBillListInputDto.BeginDate,
                EndDate = getOrderBillListInputDto.EndDate,
                ArrivalStartDate = getOrderBillListInputDto.ArriveBeginDate,
                ArrivalEndDate = getOrderBillListInputDto.ArriveEndDate,
                BillCode = getOrderBillListInputDto.BillCode,
                BillTypes = GetTypeID(getOrderBillListInputDto.ZTDBName, "Bas_SType", getOrderBillListInputDto.STypeID),
                DealBIDS = GetTypeID(getOrderBillListInputDto.ZTDBName, "Bas_BType", getOrderBillListInputDto.DealBTypeID),
                DIDs = GetTypeID(getOrderBillListInputDto.ZTDBName, "Bas_Department", getOrderBillListInputDto.DTypeID),
                EIDs = GetTypeID(getOrderBillListInputDto.ZTDBName, "Bas_Employee", getOrderBillListInputDto.ETypeID),
                KIDs = GetTypeID(getOrderBillListInputDto.ZTDBName, "Bas_Stock", getOrderBillListInputDto.KTypeID),
                PIDs = GetTypeID(getOrderBillListInputDto.ZTDBName, "Bas_PType", getOrderBillListInputDto.PTypeIDs),
                PtypeIDs = getOrderBillListInputDto.PTypeIDs,
                CallStatus = getOrderBillListInputDto.OrderStatus,
                IfAudit = getOrderBillListInputDto.AuditStatus,
                Comment = getOrderBillListInputDto.Comment,
                Explain = getOrderBillListInputDto.Explain,
                TraceCode = "",
                CID = getOrderBillListInputDto.CID,
                SearchValue = getOrderBillListInputDto.SearchValue,
                SortParam = getOrderBillListInputDto.SortParam,
                SortType = getOrderBillListInputDto.SortType
            };
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getOrderBillListInputDto.ZTDBName))
                {
                    var getOrderBillListOutputDto = db.Query<GetOrderBillListBackModel>(
                        "Wlt_Web_GetOrderBillList",
                        param,
                        commandType: CommandType.StoredProcedure);
                    // Same in-memory paging as the order-call list: 50 rows per one-based page,
                    // "0" for every row, and an unparsable Page ends in the catch.
                    if (getOrderBillListInputDto.Page != "0")
                    {
                        getOrderBillListBackModels = getOrderBillListOutputDto.Skip((int.Parse(getOrderBillListInputDto.Page) - 1) * 50).Take(50).ToList();
                    }
                    else
                    {
                        getOrderBillListBackModels = getOrderBillListOutputDto.ToList();
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", getOrderBillListBackModels);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询常规单据列表 -- GetCommonBillList
        /// <summary>
        /// 查询常规单据列表
        /// </summary>
        /// <returns>常规单据列表</returns>
        public ExecuteResult GetCommonBillList()
        {
            GetCommonBillListModel getCommonBillListModel = JsonConvert.DeserializeObject<GetCommonBillListModel>(Param.ToString());
            IList<GetCommonBillListBackModel> getCommonBillListBackModels = new List<GetCommonBillListBackModel>();
            // The account-status rewrites depend on order. "0" becomes "0,1", and the second check
            // then no longer matches, while "2" becomes "0". Swapping the two checks would turn
            // "2" into "0" and then into "0,1". The result is bound to @draft in the SQL below.
            if (getCommonBillListModel.AccountStatus == "0")
            {
                getCommonBillListModel.AccountStatus = "0,1";
            }
            if (getCommonBillListModel.AccountStatus == "2")
            {
                getCommonBillListModel.AccountStatus = "0";
            }
            // Same quote-doubling and comma quoting as in GetOrderBillList. Here only a null or
            // empty lookup result falls back to "-1" for BillTypeIDs, while a whitespace-only
            // result is sent as it is.
            var billkind = GetTypeID(getCommonBillListModel.ZTDBName, "Wlt_Sys_BillName", $"'{getCommonBillListModel.BillTypes.Replace("'", "''").Replace(",", "','")}'");
            // Argument object for the exec text below; the SQL references these values by name,
            // such as @LoginID, @BillTypeIDs and @draft. The filters bound there are the
            // GetTypeID-converted ones (DealBIDS, BIDs, DIDs, EIDs, KIDs, PIDs), not the raw IDs
            // listed earlier in this object.
            var param = new
            {
                LoginID = getCommonBillListModel.LoginID,
                draft = getCommonBillListModel.AccountStatus,
                BeginDate = getCommonBillListModel.BeginDate,
                EndDate = getCommonBillListModel.EndDate,
                BillType = getCommonBillListModel.BillTypes,
                CID = getCommonBillListModel.CID,
                SID = GetTypeID(getCommonBillListModel.ZTDBName, "Bas_SType", getCommonBillListModel.STypeID),
                BID = getCommonBillListModel.BTypeID,
                DealBID = getCommonBillListModel.DealBTypeID,
                KID = getCommonBillListModel.KTypeID,
                EID = getCommonBillListModel.ETypeID,
                DID = getCommonBillListModel.DTypeID,
                PID = getCommonBillListModel.PTypeIDs,
                BillCode = getCommonBillListModel.BillCode,
                Explain = getCommonBillListModel.Explain,
                Comment = getCommonBillListModel.Comment,
                SearchValue = getCommonBillListModel.SearchValue,
                SortParam = getCommonBillListModel.SortParam,
                SortType = getCommonBillListModel.SortType,
                Page = getCommonBillListModel.Page,
                FromBillType = getCommonBillListModel.FromBillType,
                IfAudit = getCommonBillListModel.AccountStatus,
                BillTypeIDs = string.IsNullOrEmpty(billkind) ? "-1" : billkind,
                DealBIDS = GetTypeID(getCommonBillListModel.ZTDBName, "Bas_BType", getCommonBillListModel.DealBTypeID),
                BIDs = GetTypeID(getCommonBillListModel.ZTDBName, "Bas_BType", getCommonBillListModel.BTypeID),
                DIDs = GetTypeID(getCommonBillListModel.ZTDBName, "Bas_Department", getCommonBillListModel.DTypeID),
                EIDs = GetTypeID(getCommonBillListModel.ZTDBName, "Bas_Employee", getCommonBillListModel.ETypeID),
                KIDs = GetTypeID(getCommonBillListModel.ZTDBName, "Bas_Stock", getCommonBillListModel.KTypeID),
                PIDs = GetTypeID(getCommonBillListModel.ZTDBName, "Bas_PType", getCommonBillListModel.PTypeIDs),
                IfBillAudit = "2"
            };
            try
            {
                // Calls the list procedure through an exec statement so that most of its arguments
                // are literals in the text. Request values are bound by name; the rest are fixed
                // empty strings, 9, 0, 1, NULL and a fixed IfAudit list. @KIDs feeds both @KID and
                // @KID2, @PIDs is bound to @PtypeID, and TakeType is '1' as in the other list
                // queries.
                string sql = $@" exec Wlt_Web_GetCommonBillList @OperatorId=@LoginID,@BillType=@BillTypeIDs,@draft=@draft,@TakeType='1',@BillCode=@BillCode,
                                               @StartDate=@BeginDate,@EndDate=@EndDate,@SId=@SID,@DealBID=@DealBIDS,@BID=@BIDs,@EID=@EIDs,@DID=@DIDs,@KID=@KIDs,
                                               @KID2=@KIDs,@Comment=@Comment,@Explain=@Explain,@Kcsp=N'',@AID=N'',@YH=9,@HY=9,@Price=9,@PriceValue=0,@Discount=9,
                                               @DiscountValue=0,@Tax=9,@TaxValue=0,@CreateDateStart=N'',@CreateDateEnd=N'',@PostDateStart=N'',@PostDateEnd=N'',
                                               @Reviser=N'',@Poster=N'',@PCID=N'',@PtypeID=@PIDs,@PrintCount=NULL,@ARID=N'',@Remarks=N'',@Red=1,@AcCreate=0,
                                               @PZMB=0,@VocherDown=0,@ShowCostBill=0,@VocherCreate=1,@IsCWCheck=0,@WayBillCode=N'',@CarrierUnitName=N'',
                                               @PackWay=N'',@ArticlesNumber=N'',@OrderBy=N'',@MakerCode=N'',@MakerName=N'',
                                               @SearchValue=@SearchValue,@SortParam=@SortParam,@SortType=@SortType,@IfAudit=N'0,4,1,3,2,6',@FromBillType=@FromBillType
                                            ";
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getCommonBillListModel.ZTDBName))
                {
                    var getCommonBillListOutputDto = db.Query<GetCommonBillListBackModel>(
                        sql,
                        param);
                    // Paging is again in memory: 50 rows per one-based page, and "0" returns every
                    // row.
                    if (getCommonBillListModel.Page != "0")
                    {
                        getCommonBillListBackModels = getCommonBillListOutputDto.Skip((int.Parse(getCommonBillListModel.Page) - 1) * 50).Take(50).ToList();
                    }
                    else
                    {
                        getCommonBillListBackModels = getCommonBillListOutputDto.ToList();
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", getCommonBillListBackModels);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询订单表头数据 -- GetOrderBillHead
        /// <summary>
        /// 查询订单表头数据
        /// </summary>
        /// <returns>单据集</returns>
        public ExecuteResult GetOrderBillHead()
        {
            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
            //返回参数值
            IList<BillPayDataListBackModel> billPayDataListBackModel = new List<BillPayDataListBackModel>();
            GetOrderBillHeadBackModel getOrderBillHeadBackModel = new GetOrderBillHeadBackModel();


            // Only BillNumberID and BillType from the input are sent, together with the database
            // name.
            GetOrderBillHeadModel getOrderBillHeadModel = JsonConvert.DeserializeObject<GetOrderBillHeadModel>(Param.ToString());
            var param = new
            {
                BillNumberID = getOrderBillHeadModel.BillNumberID,
                BillType = (int)getOrderBillHeadModel.BillType
            };
            try
            {

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getOrderBillHeadModel.ZTDBName))
                {

                    // Uses the same procedure as GetOrderBillList with TakeType 2, while the list
                    // uses 1 and the body query 3. It is sent as text with the bill's ID and type
                    // bound from param, and the result sets come back as a list of tables.
                    string sql = $@" exec Wlt_Web_GetOrderBillList @billnumberid=@BillNumberID,@TakeType=2,@BillType=@BillType";
                    var billTable = db.ExecuteProcedureEx(sql, param, commandType: CommandType.Text);

                     
                    // Table 0 is converted to the head model and table 1 to the payment list, each
                    // only when it has rows; otherwise the empty defaults created above are kept.
                    // At least two tables must come back, or indexing table 1 throws and the catch
                    // returns the error result.
                    if (billTable[0].Rows.Count > 0)
                    {
                        getOrderBillHeadBackModel = DataTableConverter<GetOrderBillHeadBackModel>(billTable[0]); 
                    }
                    if (billTable[1].Rows.Count > 0)
                    {
                        billPayDataListBackModel = DataTableConverterList<BillPayDataListBackModel>(billTable[1]);
                    }
                    // Both keys are added on every successful path. A bill with no rows still
                    // yields an empty head model and an empty payment list rather than missing
                    // keys.
                    keyValuePairs.Add("BillHeadData", getOrderBillHeadBackModel);
                    keyValuePairs.Add("BillPayDataList", billPayDataListBackModel); 
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", keyValuePairs);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询常规单据表头数据 -- GetCommonBillHeadOfPType
        /// <summary>
        /// 查询常规单据表头数据
        /// </summary>
        /// <returns>单据集</returns>
        public ExecuteResult GetCommonBillHeadOfPType()
        {
            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
            //返回参数值
            IList<BillPayDataListBackModel> billPayDataListBackModel = new List<BillPayDataListBackModel>();
            // Stays empty unless the bill type is Sale or Buy, but it is returned under
            // BillFeeDataList either way.
            List<BillFeeData> billFeeDataList = new List<BillFeeData>();
            GetCommonBillHeadOfPTypeBackModel getCommonBillHeadOfPTypeBackModel = new GetCommonBillHeadOfPTypeBackModel();


            GetCommonBillHeadOfPTypeModel getCommonBillHeadOfPTypeModel = JsonConvert.DeserializeObject<GetCommonBillHeadOfPTypeModel>(Param.ToString());
            // FromBillType is sent with TakeType 2 to the common-bill procedure, which is called
            // directly as a stored procedure rather than through exec text.
            var param = new
            {
                BillNumberID = getCommonBillHeadOfPTypeModel.BillNumberID,
                TakeType = 2,
                BillType = (int)getCommonBillHeadOfPTypeModel.BillType,
                FromBillType = getCommonBillHeadOfPTypeModel.FromBillType
            };
            try
            {
                // Fee query: one row per Bill_FeeAccount entry of this bill and type. A FeeAID of
                // 0 is returned as an empty string instead of "0". The fee item's TypeID, code and
                // name default to empty strings through ISNULL when no Ac_Items row matches. The
                // unit code and name from Bas_BType have no such default and may be null.
                StringBuilder Sql = new StringBuilder();
                Sql.AppendLine(" SELECT A.FeeAccountID,CASE WHEN A.FeeAID = 0 THEN '' ELSE CAST(A.FeeAID AS VARCHAR(50)) END AS FeeAID, ");
                Sql.AppendLine(" ISNULL(B.TypeID,'') AS FeeATypeID,ISNULL(B.UserCode,'') AS FeeATypeCode,ISNULL(B.FullName,'') AS FeeATypeName, ");
                Sql.AppendLine(" A.TotalFee AS FeeTotal,A.NTotalFee AS NFeeTotal,A.TotalInMoney AS FeePayTotal,A.NTotalInMoney AS NFeePayTotal, ");
                Sql.AppendLine(" A.FeeBID AS BID,c.UserCode AS BTypeCode,C.FullName AS BTypeName,A.COMMENT AS Comment ");
                Sql.AppendLine(" FROM DBO.Bill_FeeAccount A ");
                Sql.AppendLine(" LEFT JOIN DBO.Bas_BType C ON A.FeeBID = C.BID ");
                Sql.AppendLine(" LEFT JOIN DBO.Ac_Items B ON A.FeeAID = B.AId ");
                Sql.AppendLine(" LEFT JOIN DBO.Ac_Items B1 ON A.FeePayAID = B1.AId ");
                Sql.AppendLine(" WHERE A.BillnumberID = @BillnumberID AND A.BillType = @BillType ");

                // Payment-split query, run once for each fee row. It lists the Bill_FeeMulAccount
                // rows for one FeeAccountID with their payment account codes, names and both
                // totals.
                StringBuilder Sql2Builder = new StringBuilder();
                Sql2Builder.AppendLine(" SELECT A.ID,A.FeePayAID AS AID,B.TypeID AS ATypeID,B.UserCode AS ATypeCode,B.FullName AS ATypeName,A.TotalInMoney AS PayTotal,A.NTotalInMoney AS NPayTotal ");
                Sql2Builder.AppendLine(" FROM DBO.Bill_FeeMulAccount A ");
                Sql2Builder.AppendLine(" LEFT JOIN DBO.Ac_Items B ON A.FeePayAID = B.AId  ");
                Sql2Builder.AppendLine(" WHERE A.FeeAccountID = @FeeAccountID ");

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getCommonBillHeadOfPTypeModel.ZTDBName))
                {
                    // Table 0 becomes the head model and table 1 the payment list, each only when
                    // non-empty. At least two result tables are needed, as in the order head
                    // query.
                    var billTable = db.ExecuteProcedureEx("Wlt_Web_GetCommonBillList", param, commandType: CommandType.StoredProcedure);
                    if (billTable[0].Rows.Count > 0)
                    {
                        getCommonBillHeadOfPTypeBackModel = DataTableConverter<GetCommonBillHeadOfPTypeBackModel>(billTable[0]);
                    }
                    if (billTable[1].Rows.Count > 0)
                    {
                        billPayDataListBackModel = DataTableConverterList<BillPayDataListBackModel>(billTable[1]);
                    }

                    // Fee data is read only for Sale and Buy bills. Each fee row then runs its own
                    // payment-split query on the same db context inside this using block, so a
                    // bill with 5 fee rows costs 1 + 5 queries. Each row's FeePayDataList is
                    // filled in place.
                    if (getCommonBillHeadOfPTypeModel.BillType == BillTypeToId.Sale || getCommonBillHeadOfPTypeModel.BillType == BillTypeToId.Buy)
                    {
                        billFeeDataList = db.Query<BillFeeData>(Sql.ToString(), 
                            new
                            {
                                BillNumberID = getCommonBillHeadOfPTypeModel.BillNumberID,
                                BillType = (int)getCommonBillHeadOfPTypeModel.BillType
                            }).ToList();
                        if (billFeeDataList != null && billFeeDataList.Count > 0)
                        {
                            billFeeDataList.ForEach(x =>
                            {
                                x.FeePayDataList = db.Query<BillFeePayData>(Sql2Builder.ToString(),
                                    new
                                    {
                                        FeeAccountID = x.FeeAccountID
                                    }).ToList();
                            });
                        }
                    }
                    // All three keys are always added, so clients can read them without checking
                    // for presence.
                    keyValuePairs.Add("BillHeadData", getCommonBillHeadOfPTypeBackModel);
                    keyValuePairs.Add("BillPayDataList", billPayDataListBackModel);
                    keyValuePairs.Add("BillFeeDataList", billFeeDataList);

                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", keyValuePairs);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询常规单据表头数据 -- GetCommonBillHeadOfMoney
        /// <summary>
        /// 查询常规单据表头数据
        /// </summary>
        /// <returns>单据集</returns>
        public ExecuteResult GetCommonBillHeadOfMoney()
        {
            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
            //返回参数值
            IList<BillMoneyPayDataListBackModel> billPayDataListBackModel = new List<BillMoneyPayDataListBackModel>();
            IList<BillGatherDataListBackModel> billGatherDataListBacks = new List<BillGatherDataListBackModel>();
            GetCommonBillHeadOfMoneyBackModel getCommonBillHeadOfMoneyBackModel = new GetCommonBillHeadOfMoneyBackModel();


            GetCommonBillHeadOfMoneyModel getCommonBillHeadOfMoneyModel = JsonConvert.DeserializeObject<GetCommonBillHeadOfMoneyModel>(Param.ToString());
            var param = new
            {
                BillNumberID = getCommonBillHeadOfMoneyModel.BillNumberID,
                TakeType = 2,
                BillType = (int)getCommonBillHeadOfMoneyModel.BillType
            };
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getCommonBillHeadOfMoneyModel.ZTDBName))
                {
                    // Same procedure and TakeType 2 as the PType head query, but without
                    // FromBillType.
                    var billTable = db.ExecuteProcedureEx("Wlt_Web_GetCommonBillList", param, commandType: CommandType.StoredProcedure);
                    if (billTable[0].Rows.Count > 0)
                    {
                        getCommonBillHeadOfMoneyBackModel = DataTableConverter<GetCommonBillHeadOfMoneyBackModel>(billTable[0]);
                    }
                    if (billTable[1].Rows.Count > 0)
                    {
                        // Table 1 is read into exactly one of the two lists, chosen by bill type.
                        // MoneyBill, OtherIncomeBill and CashBill fill the payment list, and every
                        // other type fills the gather list. The other list stays empty and both
                        // keys are returned regardless, so a client must read the one that matches
                        // its bill type.
                        switch (getCommonBillHeadOfMoneyModel.BillType)
                        {
                            case BillTypeToId.MoneyBill:
                            case BillTypeToId.OtherIncomeBill:
                            case BillTypeToId.CashBill:
                                billPayDataListBackModel = DataTableConverterList<BillMoneyPayDataListBackModel>(billTable[1]);
                                break;
                            default:
                                billGatherDataListBacks = DataTableConverterList<BillGatherDataListBackModel>(billTable[1]);
                                break;
                        }
                    }
                    keyValuePairs.Add("BillHeadData", getCommonBillHeadOfMoneyBackModel);
                    keyValuePairs.Add("BillGatherDataList", billGatherDataListBacks);
                    keyValuePairs.Add("BillPayDataList", billPayDataListBackModel);
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", keyValuePairs);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询订单表身明细数据 -- GetOrderBillBody
        /// <summary>
        /// 查询订单表身明细数据
        /// </summary>
        /// <returns>订单表身明细数据</returns>
        public ExecuteResult GetOrderBillBody()
        {
            IList<GetOrderBillBodyBackModel> getOrderBillBodyBackModels = new List<GetOrderBillBodyBackModel>();

            GetOrderBillBodyModel getOrderBillBodyModel = JsonConvert.DeserializeObject<GetOrderBillBodyModel>(Param.ToString());
            // TakeType 3 asks the order procedure for this bill's detail rows, read back as a
            // single table.
            var param = new
            {
                BillNumberID = getOrderBillBodyModel.BillNumberID,
                TakeType = 3,
                BillType = (int)getOrderBillBodyModel.BillType
            };
            
            try
            {

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getOrderBillBodyModel.ZTDBName))
                {
                    var billDetailTable = db.QueryDataTable("Wlt_Web_GetOrderBillList", param, commandType: CommandType.StoredProcedure);
                    if (billDetailTable.Rows.Count > 0)
                    {
                        // Page is one-based in the request, while GetPageTable receives it
                        // zero-based, so Page "2" passes index 1. Page "0" skips paging and
                        // converts every row. Paging runs only when the table has rows, so an
                        // empty bill returns an empty list without Page ever being parsed.
                        if (getOrderBillBodyModel.Page != "0")
                        {
                            billDetailTable = GetPageTable(billDetailTable, int.Parse(getOrderBillBodyModel.Page) - 1);
                        }
                        getOrderBillBodyBackModels = DataTableConverterList<GetOrderBillBodyBackModel>(billDetailTable);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", getOrderBillBodyBackModels);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询常规单据分录数据 -- GetCommonBillBodyOfPType
        /// <summary>
        /// 查询常规单据分录数据
        /// </summary>
        /// <returns>常规单据分录数据</returns>
        public ExecuteResult GetCommonBillBodyOfPType()
        {
            // The response: one dictionary per detail row on the selected page, in table order.
            List<Dictionary<string, object>> keyValuePairs = new List<Dictionary<string, object>>();
            // Reassigned to a new dictionary for every row, so rows never share entries.
            Dictionary<string, object> keyValuePair=null;
            GetCommonBillBodyOfPTypeModel getCommonBillBodyOfPTypeModel = JsonConvert.DeserializeObject<GetCommonBillBodyOfPTypeModel>(Param.ToString());
            var param = new
            {
                BillNumberID = getCommonBillBodyOfPTypeModel.BillNumberID,
                BillType = (int)getCommonBillBodyOfPTypeModel.BillType,
                FromBillType = getCommonBillBodyOfPTypeModel.FromBillType
            };
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getCommonBillBodyOfPTypeModel.ZTDBName))
                {
                    // TakeType 3 with FromBillType on the common-bill procedure returns the detail
                    // rows; it runs as exec text with the values bound from param.
                    string sqlbilldetail = $@" exec Wlt_Web_GetCommonBillList @BillNumberID=@BillNumberID,@TakeType=3,@BillType=@BillType,@FromBillType=@FromBillType";
                    // Reads, for this bill type, the table name stored in
                    // Sys_BillName.SerialDetailTable. That name is placed into the FROM clause of
                    // the per-row serial query, so it must name an existing table or view. If no
                    // row is found, the clause has no table and the first serial query fails into
                    // the catch.
                    var sql1 = db.ExecuteScalar<string>(@"SELECT SerialDetailTable FROM dbo.Sys_BillName WHERE BillType = @BillType", new { BillType =(int)getCommonBillBodyOfPTypeModel.BillType });
                    // Each serial row supplies its show order as RowNum, the serial, and the two
                    // remarks renamed Comment1 and Comment2, filtered by bill and detail ID.
                    string sql = string.Format(@" SELECT a.ShowOrder AS RowNum,a.Serial,a.Remarks1 AS Comment1,a.Remarks2 AS Comment2  FROM {0} a WHERE a.BillNumberID=@BillNumberID AND a.BillDetailID=@BillDetailID; ", sql1);
                    var billDataTable = db.QueryDataTable(sqlbilldetail, param, commandType: CommandType.Text);
                    // Fee-allocation rows are read once for the whole bill, before paging and only
                    // when detail rows exist. They are matched to rows in the loop by BillID equal
                    // to DetailID.
                    if (billDataTable.Rows.Count > 0)
                    {
                        //查询费用分摊明细 
                        var billFeeList = db.Query<Web_QueryBillFeeDetails>("Web_QueryBillFeeDetails",
                            new
                            {
                                BillNumberID = getCommonBillBodyOfPTypeModel.BillNumberID,
                                BillType = (int)getCommonBillBodyOfPTypeModel.BillType
                            },
                            commandType: CommandType.StoredProcedure).ToList();
                        // Same one-based to zero-based page conversion as GetOrderBillBody. The
                        // per-row serial and fee work below then covers only the rows of the
                        // selected page.
                        if (getCommonBillBodyOfPTypeModel.Page != "0")
                        {
                            billDataTable = GetPageTable(billDataTable, int.Parse(getCommonBillBodyOfPTypeModel.Page) - 1);
                        }
                        // Copies each listed column into the dictionary as a string under the same
                        // key. DBNull.ToString gives an empty string. A column the procedure does
                        // not return throws ArgumentException, which the catch turns into the
                        // error result for the whole request.
                        for (int i = 0; i < billDataTable.Rows.Count; i++)
                        {
                            //序列号列表
                            List<BodySerialListModel> BodySerialList = new List<BodySerialListModel>();
                            IList<BodyShareFeeData> BodyShareFeeList = new List<BodyShareFeeData>();

                            keyValuePair = new Dictionary<string, object>();
                            keyValuePair.Add("BillNumberID", billDataTable.Rows[i]["BillNumberID"].ToString());
                            keyValuePair.Add("SourceBillType", billDataTable.Rows[i]["SourceBillType"].ToString());
                            keyValuePair.Add("SourceBillNumberID", billDataTable.Rows[i]["SourceBillNumberID"].ToString());
                            keyValuePair.Add("SourceDetailID", billDataTable.Rows[i]["SourceDetailID"].ToString());
                            keyValuePair.Add("RowNum", billDataTable.Rows[i]["RowNum"].ToString());
                            keyValuePair.Add("DetailID", billDataTable.Rows[i]["DetailID"].ToString());
                            keyValuePair.Add("GiftType", billDataTable.Rows[i]["GiftType"].ToString());
                            keyValuePair.Add("UsedType", billDataTable.Rows[i]["UsedType"].ToString());
                            keyValuePair.Add("KIDIn", billDataTable.Rows[i]["KIDIn"].ToString());
                            keyValuePair.Add("KTypeCodeIn", billDataTable.Rows[i]["KTypeCodeIn"].ToString());
                            keyValuePair.Add("KTypeNameIn", billDataTable.Rows[i]["KTypeNameIn"].ToString());
                            keyValuePair.Add("KIDOut", billDataTable.Rows[i]["KIDOut"].ToString());
                            keyValuePair.Add("KTypeCodeOut", billDataTable.Rows[i]["KTypeCodeOut"].ToString());
                            keyValuePair.Add("KTypeNameOut", billDataTable.Rows[i]["KTypeNameOut"].ToString());
                            keyValuePair.Add("CargoIDIn", billDataTable.Rows[i]["CargoIDIn"].ToString());
                            keyValuePair.Add("CargoNameIn", billDataTable.Rows[i]["CargoNameIn"].ToString());
                            keyValuePair.Add("CargoIDOut", billDataTable.Rows[i]["CargoIDOut"].ToString());
                            keyValuePair.Add("CargoNameOut", billDataTable.Rows[i]["CargoNameOut"].ToString());
                            keyValuePair.Add("BrandTypeID", billDataTable.Rows[i]["BrandTypeID"].ToString());
                            keyValuePair.Add("BrandTypeName", billDataTable.Rows[i]["BrandTypeName"].ToString());
                            keyValuePair.Add("PTypeType", billDataTable.Rows[i]["PTypeType"].ToString());
                            keyValuePair.Add("GroupPType", billDataTable.Rows[i]["GroupPType"].ToString());
                            keyValuePair.Add("GroupProductID", billDataTable.Rows[i]["GroupProductID"].ToString());
                            keyValuePair.Add("GroupPID", billDataTable.Rows[i]["GroupPID"].ToString());
                            keyValuePair.Add("PID", billDataTable.Rows[i]["PID"].ToString());
                            keyValuePair.Add("PTypeID", billDataTable.Rows[i]["PTypeID"].ToString());
                            keyValuePair.Add("PTypeCode", billDataTable.Rows[i]["PTypeCode"].ToString());
                            keyValuePair.Add("PTypeName", billDataTable.Rows[i]["PTypeName"].ToString());
                            keyValuePair.Add("Standard", billDataTable.Rows[i]["Standard"].ToString());
                            keyValuePair.Add("Type", billDataTable.Rows[i]["Type"].ToString());
                            keyValuePair.Add("Area", billDataTable.Rows[i]["Area"].ToString());
                            keyValuePair.Add("GoodsCostOrder", billDataTable.Rows[i]["GoodsCostOrder"].ToString());
                            keyValuePair.Add("GoodsNumber", billDataTable.Rows[i]["GoodsNumber"].ToString());
                            keyValuePair.Add("ProduceDate", billDataTable.Rows[i]["ProduceDate"].ToString());
                            keyValuePair.Add("ValidDate", billDataTable.Rows[i]["ValidDate"].ToString());
                            keyValuePair.Add("GoodsCostPrice", billDataTable.Rows[i]["GoodsCostPrice"].ToString());
                            keyValuePair.Add("UID", billDataTable.Rows[i]["UID"].ToString());
                            keyValuePair.Add("MUID", billDataTable.Rows[i]["MUID"].ToString());
                            keyValuePair.Add("UnitRate", billDataTable.Rows[i]["UnitRate"].ToString());
                            keyValuePair.Add("UnitName", billDataTable.Rows[i]["UnitName"].ToString());
                            keyValuePair.Add("PriceSource", billDataTable.Rows[i]["PriceSource"].ToString());
                            keyValuePair.Add("BaseQty", billDataTable.Rows[i]["BaseQty"].ToString());
                            keyValuePair.Add("UnitQty", billDataTable.Rows[i]["UnitQty"].ToString());
                            keyValuePair.Add("UnitPrice", billDataTable.Rows[i]["UnitPrice"].ToString());
                            keyValuePair.Add("Total", billDataTable.Rows[i]["Total"].ToString());
                            keyValuePair.Add("NUnitPrice", billDataTable.Rows[i]["NUnitPrice"].ToString());
                            keyValuePair.Add("NTotal", billDataTable.Rows[i]["NTotal"].ToString());
                            keyValuePair.Add("Discount", billDataTable.Rows[i]["Discount"].ToString());
                            keyValuePair.Add("DiscountPrice", billDataTable.Rows[i]["DiscountPrice"].ToString());
                            keyValuePair.Add("DiscountTotal", billDataTable.Rows[i]["DiscountTotal"].ToString());
                            keyValuePair.Add("NDiscountPrice", billDataTable.Rows[i]["NDiscountPrice"].ToString());
                            keyValuePair.Add("NDiscountTotal", billDataTable.Rows[i]["NDiscountTotal"].ToString());
                            keyValuePair.Add("TaxRate", billDataTable.Rows[i]["TaxRate"].ToString());
                            keyValuePair.Add("TaxPrice", billDataTable.Rows[i]["TaxPrice"].ToString());
                            keyValuePair.Add("TaxTotal", billDataTable.Rows[i]["TaxTotal"].ToString());
                            keyValuePair.Add("NTaxPrice", billDataTable.Rows[i]["NTaxPrice"].ToString());
                            keyValuePair.Add("NTaxTotal", billDataTable.Rows[i]["NTaxTotal"].ToString());
                            keyValuePair.Add("TaxMoney", billDataTable.Rows[i]["TaxMoney"].ToString());
                            keyValuePair.Add("NTaxMoney", billDataTable.Rows[i]["NTaxMoney"].ToString());
                            keyValuePair.Add("SideUID", billDataTable.Rows[i]["SideUID"].ToString());
                            keyValuePair.Add("SideUnitRate", billDataTable.Rows[i]["SideUnitRate"].ToString());
                            keyValuePair.Add("SideUnitName", billDataTable.Rows[i]["SideUnitName"].ToString());
                            keyValuePair.Add("SideUnitQty", billDataTable.Rows[i]["SideUnitQty"].ToString());
                            keyValuePair.Add("Comment", billDataTable.Rows[i]["Comment"].ToString());
                            keyValuePair.Add("CallPassBaseQty", billDataTable.Rows[i]["CallPassBaseQty"].ToString());
                            keyValuePair.Add("CallUnfinishedBaseQty", billDataTable.Rows[i]["CallUnfinishedBaseQty"].ToString());
                            keyValuePair.Add("OrderBillType", billDataTable.Rows[i]["OrderBillType"].ToString());
                            keyValuePair.Add("OrderBillNumberID", billDataTable.Rows[i]["OrderBillNumberID"].ToString());
                            keyValuePair.Add("OrderDetailID", billDataTable.Rows[i]["OrderDetailID"].ToString());
                            keyValuePair.Add("IsStop", billDataTable.Rows[i]["IsStop"].ToString());
                            keyValuePair.Add("CostingMethod", billDataTable.Rows[i]["CostingMethod"].ToString());
                            keyValuePair.Add("UseBatch", billDataTable.Rows[i]["UseBatch"].ToString());
                            keyValuePair.Add("IfSerial", billDataTable.Rows[i]["IfSerial"].ToString());
                            keyValuePair.Add("BaseUnitName", billDataTable.Rows[i]["BaseUnitName"].ToString());
                           

                            // One serial query per detail row, keyed by the bill number and the
                            // row's DetailID. The DetailID must convert to an Int32, or the
                            // conversion throws into the catch.
                            var BodySerialList1 = db.Query<BodySerialListModel>(sql, new
                            {
                                BillNumberID = getCommonBillBodyOfPTypeModel.BillNumberID,
                                BillDetailID = Convert.ToInt32(billDataTable.Rows[i]["DetailID"])
                            }).ToList();
                            // An empty result keeps the fresh empty list, so BodySerialList is
                            // always present for the row.
                            if (BodySerialList1 != null && BodySerialList1.Count > 0)
                            {
                                BodySerialList = BodySerialList1;
                            }
                           
                            //序列号数据填充完毕
                            //添加费用分摊明细信息
                            if (billFeeList != null && billFeeList.Count > 0)
                            {
                                // Scans the whole fee list for every row and adds each entry whose
                                // BillID equals this row's DetailID. Only FeeAID and the two
                                // totals are kept, renamed FeeTotal and NFeeTotal.
                                billFeeList.ForEach(x =>
                                {
                                    if (x.BillID == Convert.ToInt32(billDataTable.Rows[i]["DetailID"]))
                                    {
                                        BodyShareFeeList.Add(new BodyShareFeeData() { FeeAID= x.FeeAID, FeeTotal = x.TotalFee, NFeeTotal = x.NTotalFee });
                                         
                                    }
                                });
                            }
                            // Both lists are added even when empty, then the finished row joins
                            // the response.
                            keyValuePair.Add("BodySerialList", BodySerialList);
                            keyValuePair.Add("BodyShareFeeList", BodyShareFeeList);
                            keyValuePairs.Add(keyValuePair);
                        }
                    }

                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", keyValuePairs);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion


        #region 查询常规单据分录数据 -- GetCommonBillBodyOfMoney
        /// <summary>
        /// 查询常规单据分录数据
        /// </summary>
        /// <returns>常规单据分录数据</returns>
        public ExecuteResult GetCommonBillBodyOfMoney()
        {
            IList<GetCommonBillBodyOfMoneyBackModel> getCommonBillBodyOfMoneyBackModels = new List<GetCommonBillBodyOfMoneyBackModel>();

            GetCommonBillBodyOfMoneyModel getCommonBillBodyOfMoneyModel = JsonConvert.DeserializeObject<GetCommonBillBodyOfMoneyModel>(Param.ToString());
            // Same flow as GetOrderBillBody, but against the common-bill procedure with TakeType 3
            // and no FromBillType.
            var param = new
            {
                BillNumberID = getCommonBillBodyOfMoneyModel.BillNumberID,
                TakeType = 3,
                BillType = (int)getCommonBillBodyOfMoneyModel.BillType
            };
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getCommonBillBodyOfMoneyModel.ZTDBName))
                {
                    var billDetailTable = db.QueryDataTable("Wlt_Web_GetCommonBillList", param, commandType: CommandType.StoredProcedure);
                    if (billDetailTable.Rows.Count > 0)
                    {
                        // Page "1" gives GetPageTable index 0, and "0" keeps every row; nothing is
                        // parsed when the table is empty.
                        if (getCommonBillBodyOfMoneyModel.Page != "0")
                        {
                            billDetailTable = GetPageTable(billDetailTable, int.Parse(getCommonBillBodyOfMoneyModel.Page) - 1);
                        }
                        getCommonBillBodyOfMoneyBackModels = DataTableConverterList<GetCommonBillBodyOfMoneyBackModel>(billDetailTable);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", getCommonBillBodyOfMoneyBackModels);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #region 查询单据附件图片数据集 -- GetBillImageDataList
        /// <summary>
        /// 查询单据附件图片数据集
        /// </summary>
        /// <returns>单据附件图片数据集</returns>
        public ExecuteResult GetBillImageDataList()
        {
            IList<GetBillImageDataListOutputDto> getBillImageDataListOutputDtos = new List<GetBillImageDataListOutputDto>();

            GetBillImageDataListInputDto getBillImageDataListInputDto = JsonConvert.DeserializeObject<GetBillImageDataListInputDto>(Param.ToString());
             
            try
            {
                StringBuilder sql = new StringBuilder();
                // ImageType is '1' when the file name's first nine characters are Signature and
                // '2' otherwise. "Signature_01.png" gives '1' and "photo.jpg" gives '2'.
                sql.AppendLine(" SELECT af.BillNumberID,af.ID AS FileID,CASE WHEN LEFT(af.[FileName],9)='Signature' THEN '1' ELSE '2' END AS ImageType, ");
                // RowNum numbers the bill's attachments from 1 in ascending ID order. CreateDate
                // is text in style 120, the yyyy-mm-dd hh:mi:ss form. The file content in Data is
                // read with the rest of the row.
                sql.AppendLine(" ROW_NUMBER() OVER ( ORDER BY af.ID) AS RowNum,CONVERT(VARCHAR(23),af.AttachDate,120) AS CreateDate,af.[FileName],af.[Data],af.Comment ");
                sql.AppendLine(" FROM dbo.Bill_AttachFiles af ");
                sql.AppendLine(" WHERE af.BillNumberId =@BillNumberId AND af.BillType =@BillType ");

                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(getBillImageDataListInputDto.ZTDBName))
                {
                    // Every attachment row for this bill number and type, including its Data
                    // content, is loaded into memory before mapping.
                    var billAttachFiles = db.Query<Bill_AttachFilesModel>(sql.ToString(),
                        new
                        {
                            BillNumberID = getBillImageDataListInputDto.BillNumberID,
                            BillType = (int)getBillImageDataListInputDto.BillType
                        }).ToList();
                    #region "automapper方式"
                    // A new mapper configuration is built from AutoMapperProfile on every call and
                    // used once to map the rows to output DTOs; the field mapping is whatever that
                    // profile defines.
                    getBillImageDataListOutputDtos = new AutoMapper.MapperConfiguration(cfg => cfg.AddProfile<AutoMapperProfile>()).CreateMapper()
                        .Map<List<GetBillImageDataListOutputDto>>(billAttachFiles);
                    #endregion
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", getBillImageDataListOutputDtos);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }
        #endregion

        #endregion 方法实现


    }
}
