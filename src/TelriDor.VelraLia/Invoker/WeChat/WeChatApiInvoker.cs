/*
 * Answers mini-program API calls by mapping a method name to a handler that reads an account
 * database and wraps the outcome in an ExecuteResult. Every handler follows the same path: it
 * deserializes the JSON held in Param into a request model, opens a database context on the
 * connection string for the account database named by ZTDBName, runs SQL, and returns Success with
 * data. On any exception a handler logs it and returns Error with a message. The login handler
 * gathers identity, activation state, permissions and configuration into one dictionary, and the
 * user-list handler returns one page of filtered operators.
 */
using TelriDor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using TelriDor.VelraLia.Dto.Input;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Dependency;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Only passes the service type, method name and raw request object to BasicInvoker, which
        /// holds them as the MethodName and Param used by the handlers below.
        /// </summary>
        public WeChatApiInvoker(Type serviceType, string methodName, object param)
           : base(serviceType, methodName, param)
        {
        }

        /// <summary>
        /// The result comes from a switch on the lower-cased method name, so callers may send any
        /// casing, for example "WxGetUserList" or "wxgetuserlist".
        /// </summary>
        public ExecuteResult Invoke()
        {
            // This default is what comes back when no case matches: an unknown method name yields
            // ApiCode.Error with an empty message, not an exception.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");

            // Every case label must be written fully in lower case, or it can never match the
            // lower-cased name.
            switch (this.MethodName.ToLower())
            {
                #region 接口
                case "wxlogingetinfo":
                    result = WxLoginGetInfo();
                    break;
                case "wxgetuserlist":   //获取系统操作员
                    result = WxGetUserList();
                    break;
                case "wxgetstocklist":   //获取仓库列表
                    result = WxGetStockList();
                    break;
                case "wxgetemployeelist":    //获取职员列表
                    result = WxGetEmployeeList();
                    break;
                case "wxgetdepartmentlist":  //获取部门列表
                    result = WxGetDepartmentList();
                    break;
                case "wxgetbtypelist":   //获取往来列表
                    result = WxGetBtypeList();
                    break;
                case "wxgetptypelist":   //获取商品列表
                    result = WxGetPtypeList();
                    break;
                case "wxgetstockreport":   //库存查询
                    result = WxGetStockReport();
                    break;
                case "wxgetstockareareport":    //库存查询（区域版）
                    result = WxGetStockAreaReport();
                    break;
                case "wxgetstockdetailreport":  //库存明细表
                    result = WxGetStockDetailReport();
                    break;
                case "wxgetptypesalereport": //商品销售明细表
                    result = WxGetPTypeSaleReport();
                    break;
                case "wxgetbtypesalereport": //客户销售明细表
                    result = WxGetBTypeSaleReport();
                    break;
                case "wxgetemployeesalereport": //业务员销售明细表
                    result = WxGetEmployeeSaleReport();
                    break;
                case "wxgetsaledetailreport": //销售对账明细表
                    result = WxGetSaleDetailReport();
                    break;
                case "wxgetbtypeaptotalreport": //往来百分比总表
                    result = WxGetBTypeAPTotalReport();
                    break;
                case "wxgetbtypeapardetailreport": //往来应收应付明细报表
                    result = WxGetBTypeApArDetailReport();
                    break;
                case "wxgetptypedetailbyid": //商品详情
                    result = WxGetPTypeDetailByID();
                    break;
                case "wxgetbtypedetailbyid": //往来详情
                    result = WxGetBTypeDetailByID();
                    break;
                case "wxgetbatchptypecolligatedata": //商品批量指标统计
                    result = WxGetBatchPTypeColligateData();
                    break;
                case "wxgetorderbilllist": //获取订货单据列表
                    result = WxGetOrderBillList();
                    break;
                case "wxgetorderbillhead": //获取订货单据表头
                    result = WxGetOrderBillHead();
                    break;
                case "wxgetorderbillbody": //获取订货单据表体
                    result = WxGetOrderBillBody();
                    break;
                case "wxgetcommonbilllist": //获取通用单据列表
                    result = WxGetCommonBillList();
                    break;
                case "wxgetcommonbillheadofptype": //获取通用单据商品表头
                    result = WxGetCommonBillHeadOfPType();
                    break;
                case "wxgetcommonbillheadofmoney": //获取通用单据资金表头
                    result = WxGetCommonBillHeadOfMoney();
                    break;
                case "wxgetcommonbillbodyofptype": //获取通用单据商品表体
                    result = WxGetCommonBillBodyOfPType();
                    break;
                case "wxgetcommonbillbodyofmoney": //获取通用单据资金表体
                    result = WxGetCommonBillBodyOfMoney();
                    break;
                    #endregion
            }

            return result;
        }

        #region 功能方法

        #region 登录获取信息
        /// <summary>
        /// 登录获取信息
        /// </summary>
        public ExecuteResult WxLoginGetInfo()
        {
            try
            {
                // Param is turned back into text and deserialized, so it must hold JSON for
                // WeChatPubReqDataModel; bad JSON throws and goes to the catch below.
                WeChatPubReqDataModel model = JsonConvert.DeserializeObject<WeChatPubReqDataModel>(Param.ToString());
                Dictionary<string, object> result = new Dictionary<string, object>();
                StringBuilder strSql = new StringBuilder();

                // One anonymous parameter object serves every query in this method, so @LoginID
                // and @ZTDBName are the only parameters their SQL may use.
                var dbParams = new { LoginID = model.UserID, ZTDBName = model.ZTDBName };

                // All queries below run in order on this one context, and the context is disposed
                // when the block ends, whether the method returns or throws.
                using (var dbContext = this.Manger.Resolve<IDbContextFactory>()
                                                 .CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
                {
                    strSql.Append(@"
                                        SELECT sysdata.eid,e.FullName,sysdata.IsSys FROM Sys_Loginuser sysdata
                                        LEFT JOIN Bas_Employee e ON sysdata.EID = e.EID
                                        WHERE sysdata.EID=@LoginID; 
                                        ");
                    DataTable dt = dbContext.QueryDataTable(strSql.ToString(), dbParams);
                    // DataRow lookups by name fall back to a case-insensitive match, so "eid" and
                    // "fullname" find the columns selected as EID and FullName.
                    if (dt.Rows.Count > 0)
                    {
                        result.Add("UserID", dt.Rows[0]["eid"].ToString());
                        result.Add("UserName", dt.Rows[0]["fullname"].ToString());
                        result.Add("SuperUser", dt.Rows[0]["issys"].ToString());
                    }
                    else
                    {
                        // An unknown login still gets the three keys, as empty strings, so the
                        // client always receives the same shape.
                        result.Add("UserID", "");
                        result.Add("UserName", "");
                        result.Add("SuperUser", "");
                    }

                    strSql.Clear();
                    // Stays "0" when the account list has no row for this database name.
                    var actived = "0";
                    // The master database name is read from Sys_SysData and spliced into dynamic
                    // SQL, while the account database name is passed to sp_executesql as a real
                    // @DBName parameter.
                    strSql.Append(@"   DECLARE @SubValue VARCHAR(50);
                                        DECLARE @ActivedSql NVARCHAR(500);
                                        SELECT @SubValue=SubValue FROM dbo.Sys_SysData WHERE SubName='MasterDBName'
                                        SET @ActivedSql=N'SELECT actived  FROM ['+@SubValue+'].dbo.fmd_accountlist WHERE DBName=@DBName';
                                        EXEC sp_executesql @ActivedSql,N'@DBName NVARCHAR(200)',@DBName=@ZTDBName  ");
                    dt = dbContext.QueryDataTable(strSql.ToString(), dbParams);
                    if (dt.Rows.Count > 0) {
                        actived = dt.Rows[0]["actived"].ToString();
                    }
                    result.Add("ZTActivate", actived);

                    strSql.Clear();
                    // Only permission IDs in this list are returned, each as a string with
                    // LimitValue '1'; IDs the user lacks are absent rather than '0'. Lines
                    // starting with -- inside the list are SQL comments, so those IDs are not
                    // queried.
                    strSql.Append(@"
                                        SELECT CAST(LimitID AS NVARCHAR(20)) AS LimitID,'1' AS LimitValue FROM dbo.Sys_LoginUserLimit WHERE EID=@LoginID AND LimitID IN(
                                        --单据
                                        --2,71,217,163,4,27,73,165,50,163,5,28,74,166,51,165,679,721,809,777,680,694,722,778,708,777,681,695,723,779,709,778,893,911,947,1019,929,3462,3466,1309,1327,1363,1417,1345,1556,1570,1598,1640,1584,1555,1569,1597,1639,1583,894,912,948,1020,930,905,923,959,1031,941,904,922,958,1030,940,3353,3354,
                                        --报表信息
                                        1075,1103,1080,3166,3176,1481,1448,1449,229,3728,230,817,1679,1459,2315,2316,217,809,2345,2346,2377,2409,2342,2374,50019,
                                        --前台权限
                                        50002,50004,50003,50006,50007,50022,50023,50024,50009,50010,50011,50012,50013,50014,50016,50015,50017,3402,3151,3093,3103,3608,
                                        --商品，客户
                                        2374,2406,2378,2410,2377,2409,
                                        --巡店
                                        50039,50040,50041,
                                        --审核
                                        --3621,3620,
                                        --小程序
                                        50043,50044
                                        )");
                    result.Add("UserLimitData", dbContext.Select(strSql.ToString(), dbParams));

                    strSql.Clear();
                    // Every price type is returned: the left join sets LimitValue to '1' when a
                    // Wlt_Sys_PriceLimit row exists for this login and the same SaleOrBuy and
                    // PriceType, and '0' otherwise.
                    strSql.Append(@"SELECT p.SaleOrBuy,p.PriceType,CASE WHEN lp.SysID IS NULL THEN '0' ELSE '1' END AS LimitValue FROM Wlt_Bas_PriceType p 
                                          LEFT JOIN Wlt_Sys_PriceLimit lp ON lp.PriceType=p.PriceType AND lp.SaleOrBuy=p.SaleOrBuy AND lp.LoginID=@LoginID");
                    result.Add("PriceLimitData", dbContext.Select(strSql.ToString(), dbParams));

                    strSql.Clear();
                    // Each branch gives one key and value pair, and a branch that finds no row
                    // adds nothing. For example, a login with no Bas_Employee_Assist row gets none
                    // of the three User keys.
                    strSql.Append(@"--默认币种
                                        SELECT 'CID' AS ConfigKey,CAST(CID AS NVARCHAR(2)) AS ConfigValue FROM dbo.Ac_Currency where Sysrow=1
                                        UNION ALL
                                        --默认分支机构
                                        SELECT 'SID' AS ConfigKey,CAST(SID AS NVARCHAR(2)) AS ConfigValue FROM Bas_SType where TypeId='00001'
                                        UNION ALL
                                        --默认机构TypeID
                                        SELECT 'STypeID' AS ConfigKey,TypeId AS ConfigValue FROM Bas_SType where TypeId='00001' 
                                        UNION ALL
                                        --操作员对应的职员，每单抹零限额
                                        SELECT 'UserMaxPreference' AS ConfigKey,CAST(MaxPre AS NVARCHAR(20)) as ConfigValue FROM dbo.Bas_Employee_Assist WHERE EID=@LoginID
                                        UNION ALL
                                        --操作员，销售最低下限折扣值
                                        SELECT 'UserSaleMinvalue' AS ConfigKey,CAST(SaleMinvalue AS NVARCHAR(20)) as ConfigValue FROM dbo.Bas_Employee_Assist WHERE EID=@LoginID
                                        UNION ALL
                                        --操作员，采购最低下限折扣值
                                        SELECT 'UserBuyerMinvalue' AS ConfigKey,CAST(BuyerMinvalue AS NVARCHAR(20)) as ConfigValue FROM dbo.Bas_Employee_Assist WHERE EID=@LoginID");
                    result.Add("InfoDefaultData", dbContext.Select(strSql.ToString(), dbParams));

                    strSql.Clear();
                    // Keys are lower-cased, and the union draws on both Sys_SysData and
                    // Sys_Userconfig. A name present in both tables therefore yields two rows with
                    // the same ConfigKey, and the client receives both.
                    strSql.Append(@"SELECT LOWER(SubName) AS ConfigKey,SubValue AS ConfigValue FROM dbo.Sys_SysData WHERE SubName IN('inicanmodify','costing','Period','usedthirdpartypay','ifusegoodsnumber','ifuseproducedate','IfUseValidDate','isforeigncurrency','userptypebrand','isfreeitem','mngcargospace','serialnumberfunction','mngserial','draftsaveneedserial','serialrelation','allowmodbilldate','btypeall','doubleunit','GridType','DefaultTaxRate','ZekouValue','allowmodbilldate','MaxPre','useserviceproduct','equalentrycode','equalproname','saleminvalue','buyerminvalue','salebasecalcurule','buybasecalcurule','billeditemployee','autocreateresume','ifrefreshsalebilldetailprice','ifrefreshbuybilldetailprice','ifusescan','paymentsreceived','moveinoutklimit','passoneday','alertbillcoderepeat','alertbillcodechange','ordertosalebillaudit','saleOrderArLimit','ordertobuybillaudit')
                                        UNION ALL
                                        SELECT LOWER(ConfigName) AS ConfigKey,Value AS ConfigValue FROM Sys_Userconfig WHERE ConfigName IN ('inicanmodify','costing','Period','usedthirdpartypay','ifusegoodsnumber','ifuseproducedate','IfUseValidDate','isforeigncurrency','userptypebrand','isfreeitem','mngcargospace','serialnumberfunction','mngserial','draftsaveneedserial','serialrelation','allowmodbilldate','btypeall','doubleunit','GridType','DefaultTaxRate','ZekouValue','allowmodbilldate','MaxPre','useserviceproduct','equalentrycode','equalproname','saleminvalue','buyerminvalue','salebasecalcurule','buybasecalcurule','billeditemployee','autocreateresume','ifrefreshsalebilldetailprice','ifrefreshbuybilldetailprice','ifusescan','paymentsreceived','moveinoutklimit','passoneday','alertbillcoderepeat','alertbillcodechange','ordertosalebillaudit','saleOrderArLimit','ordertobuybillaudit')");
                    result.Add("S3ServerConfig", dbContext.Select(strSql.ToString(), dbParams));

                    strSql.Clear();
                    // These application settings are global; the next query reads the per-login
                    // ones, keyed by LoginID.
                    strSql.Append(@"SELECT CfgName AS ConfigKey,CfgValue AS ConfigValue FROM dbo.Wlt_Sys_SysData WHERE CfgName IN('AddPTypeAutoCodeOfSeed','AddCustomerAutoCodeOfSeed','AddSupplierAutoCodeOfSeed','UserPowerSale','UserPowerSaleTel','SubmitBillSendMessageToAllUser','BillExplainAutoGenerate','OrderQueryBaseInfoOutOfControl','BillTypeDistinguishPriceType','SaleOrderThanStockQtySale','AddPTypeAutoCodeByHead','AddCustomerAutoCodeByHead','AddSupplierAutoCodeByHead')");
                    result.Add("AppServerConfig", dbContext.Select(strSql.ToString(), dbParams));

                    result.Add("AppUserConfig", dbContext.Select("SELECT CfgName AS ConfigKey,CfgValue AS ConfigValue FROM dbo.Wlt_Sys_AppSysData WHERE LoginID=@LoginID", dbParams));

                    result.Add("PriceTrackConfig", dbContext.Select("SELECT LOWER(Name) AS ConfigKey,CAST(Value AS NVARCHAR(20)) AS ConfigValue FROM Bas_PriceTrackConfig", dbParams));
                    // Column names are lower-cased and the digit counts are cast to text, which
                    // matches the string values used in the other configuration lists.
                    result.Add("DigitConfiguration", dbContext.Select("SELECT LOWER(ColumnName) AS NumberField, CAST(DecimalDigit AS NVARCHAR(20)) AS DecimalDigit FROM Sys_DigitConfiguration", dbParams));
                }

                // The dictionary is returned only after every query has succeeded. A failure in
                // any step discards the rows already gathered, so partial data is never returned.
                return new ExecuteResult(ApiCode.Success, "", result);

            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, goes to the log, while the caller
                // gets only a generic failure message.
                this.Logger.Error(ex.ToString());
                return new ExecuteResult(ApiCode.Error, "调用失败，请确认后重试！");
            }
        }
        #endregion

        #region 获取系统操作员
        /// <summary>
        /// 获取系统操作员
        /// </summary>
        public ExecuteResult WxGetUserList()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                IList<WxGetUserListModel> list = new List<WxGetUserListModel>();
                // The same model carries the user, the search settings, the page and the account
                // database name.
                WxGetUserListModel model = JsonConvert.DeserializeObject<WxGetUserListModel>(Param.ToString());

                // Parameters are added by name, so the SQL text below must use exactly @EID,
                // @SearchType and @SearchValue.
                var dbParams = new SqlDbParameters();
                dbParams.Add("@EID", model.UserID);
                dbParams.Add("@SearchType", model.SearchType);
                // The search text is wrapped for a contains match, so "li" becomes "%li%". A null
                // value gives "%%", which matches any non-null column.
                dbParams.Add("@SearchValue", "%" + model.SearchValue + "%");

                using (var dbContext = this.Manger.Resolve<IDbContextFactory>()
                                                 .CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
                {
                    // AppendFormat is called with no arguments, so this text must contain no
                    // braces, or the call throws FormatException. The filter is built as text, but
                    // the values still reach sp_executesql as parameters. An empty or NULL @EID
                    // adds no EID filter, because the comparison with '' is then not true. The
                    // name, pinyin and code filter applies only when @SearchType is exactly
                    // 'Condition'.
                    strSql.AppendFormat(@"
                                          DECLARE @where VARCHAR(800);
                                          DECLARE @UserSql NVARCHAR(2000);
                                          SET @where='';
                                          IF(@EID<>'')
                                          BEGIN
                                          SET @where=' and sysdata.EID=@EID ';
                                          END
                                          IF(@SearchType='Condition')
                                          BEGIN
                                          SET @where=@where+' AND (e.FullName LIKE @SearchValue OR e.PyCode LIKE @SearchValue OR e.UserCode LIKE @SearchValue) ';
                                          END

                                          SET @UserSql=N'SELECT sysdata.eid AS UserID,e.Typeid AS UserTypeID,e.FullName AS UserName,e.UserCode,e.PyCode,'''' Comment FROM Sys_Loginuser sysdata
                                          LEFT JOIN Bas_Employee e ON sysdata.EID = e.EID
                                          WHERE 1=1 ' +@where;
                                          EXEC sp_executesql @UserSql,N'@EID NVARCHAR(50),@SearchValue NVARCHAR(200)',@EID=@EID,@SearchValue=@SearchValue");

                    // The SQL is run as a text command, and only the first returned table is used.
                    var dataTableList = dbContext.ExecuteProcedureEx(strSql.ToString(), dbParams, null, null, CommandType.Text);
                    // When no rows match, the empty list is returned with a success code, not an
                    // error.
                    if (dataTableList[0].Rows.Count > 0)
                    {
                        // PageSize and Page must be numeric strings; int.Parse throws on null or
                        // other text, and that goes to the catch as a query failure.
                        NewPageSize = int.Parse(model.PageSize);
                        // The client's page number is one-based and converted here to zero-based,
                        // so Page "1" asks for index 0.
                        dataTableList[0] = this.GetPageTable(dataTableList[0], int.Parse(model.Page) - 1);
                        // The rows of the chosen page are mapped back onto WxGetUserListModel, the
                        // same type as the request model.
                        list = BasicInvoker.DataTableConverterList<WxGetUserListModel>(dataTableList[0]);
                    }
                    return new ExecuteResult(ApiCode.Success, "查询成功！", list);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, without the stack trace, and the
                // method name is added for context.
                this.Logger.Error("wltwx接口：WxGetUserList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion
        #endregion
    }
}
