/*
 * Generates bill numbers, reads a third-party payment setting, works out payable and receivable
 * due-day counts, and saves a submitted bill. Each private helper opens its own database context
 * for the database name it is given, runs raw SQL or a stored procedure, and returns a plain
 * string or bool. The public save method runs under a lock. It deserializes the request in Param,
 * resolves the company and account identity, installs it as the session login, and passes the data
 * to one of two save routines chosen by its argument. The routine's output is kept in the
 * _BillResultOutput field and mapped to an ExecuteResult code, message, bill code and bill ID.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Output.MainBill;
using TelriDor.Web;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Output;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Versions;
using Newtonsoft.Json.Converters;
using TelriDor.VelraLia.Invoker.Basic;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region  获取单据号
        private string GetBillCode(GetBillCodeReqData model)
        {
            string BCode = string.Empty;
            string BillFlag = string.Empty;
            bool needUpdateCodeSeed = false;
            string tmpsql = string.Empty;
            // Both BillTypeID and BillType are always sent as parameters below, but only the one
            // named in this WHERE clause is used, so an empty BillTypeID makes the lookup go by
            // BillType.
            if (String.IsNullOrEmpty(model.BillTypeID))
            {
                tmpsql = "WHERE BillType = @BillType";
            }
            else
            {
                tmpsql = "WHERE BillTypeID = @BillTypeID";
            }

            string sql = $"SELECT TOP 1 BillHead FROM dbo.Wlt_Sys_BillName {tmpsql}";
            using (var DbContext = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                BillFlag = DbContext.ExecuteSingle<string>("", sql, new { BillTypeID = model.BillTypeID, BillType = model.BillType });
                string UserName = DbContext.ExecuteSingle<string>("", "SELECT fullname FROM dbo.Bas_Employee WHERE Deleted=0 AND EID=@LoginID;", new { LoginID = model.LoginID });

                SqlDbParameters parameters = new SqlDbParameters();
                // The procedure fills this output parameter, and it is read only after Query
                // returns, so the read must stay after the call.
                parameters.Add("@BCode", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                parameters.Add("@BType", model.BillTypeID);
                parameters.Add("@BillDate", model.BillDate);
                // Month and day come from the server clock at call time, not from BillDate, so a
                // bill dated in another month still gets the current month and day.
                parameters.Add("@MONTH", Convert.ToString(DateTime.Now.Month));
                parameters.Add("@DAY", Convert.ToString(DateTime.Now.Day));
                // A missing BillHead row gives a null flag, which is sent as an empty string
                // instead.
                parameters.Add("@BillFlag", BillFlag ?? "");

                // With no SID the value falls back to 2. A non-numeric SID makes int.Parse throw
                // FormatException before the procedure runs.
                parameters.Add("@SID", string.IsNullOrEmpty(model.SID) ? 2 : int.Parse(model.SID));
                parameters.Add("@DFullName", "");
                parameters.Add("@CEFullName", UserName);
                parameters.Add("@BillNumberId", -1);
                // needUpdateCodeSeed is never changed in this method, so this is always false.
                parameters.Add("@needUpdateCodeSeed", needUpdateCodeSeed);
                DbContext.Query("Gp_GetBillCode", parameters, commandType: CommandType.StoredProcedure);

                BCode = parameters.Get<string>("@BCode");
            }

            return BCode;
        }
        #endregion

        #region 是否启用第三方支付

        /// <summary>
        /// Returns true only when the usedthirdpartypay value read here compares equal to "0"; any
        /// other stored text gives false.
        /// </summary>
        private bool Isusedthirdpartypay(string ZTDBName)
        {
            bool isusedthirdpartypay = false;
            using (var ctx = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                string sql = " SELECT [Value] as config FROM dbo.Sys_Userconfig WHERE ConfigName='usedthirdpartypay' ";
                if (ctx.ExecuteSingle<string>("0", sql) == "0")
                {
                    isusedthirdpartypay = true;
                }
            }

            return isusedthirdpartypay;
        }
        #endregion

        #region 获取应代付账款到期天数
        /// <summary>
        /// Counts the days from a bill's date to its payable due date, using the terms of the
        /// bill's partner, and returns the count as text. The script yields 9999 whenever no term
        /// applies: paymentLTime is 0 or NULL, month-end is set without a day, or any step ends in
        /// NULL.
        /// </summary>
        private string GetAlertDayAP(string ZTDBName, string BillNumberID)
        {
            // For month-end settlement on day N: if the bill's month has at least N days, the due
            // date is day N of that month, or day N of the next month once the bill date is past
            // it; otherwise it is the month's last day. A bill on the 10th with N = 25 gives 15,
            // one on the 28th of a 31-day month gives 28, and N = 31 in a 29-day month counts to
            // the 29th.
            string sql = @"
            --[付款期限]
            DECLARE @chkfkmonthday INT,@fkmonthday INT,@ckpaymentltime INT,@APLimitTime INT;
            DECLARE @MothLastday INT,@Monthdate VARCHAR(50),@MonthNextDate VARCHAR(50),@denominatedid INT,@BillDate VARCHAR(10),@BTypeID_ VARCHAR(50);
            SET @APLimitTime=9999;	

            Select  @BillDate=BillDate,@BTypeID_= BTypeID_ From Belrator_BillIndex  where BillNumberID=@BillNumberID;
            SELECT @denominatedid=denominatedid FROM Bas_BType WHERE typeId=@BTypeID_;

            SELECT @APLimitTime=ISNULL(NULLIF(paymentLTime,0),9999),@chkfkmonthday=chkfkmonthday,@fkmonthday=fkmonthday,@ckpaymentltime=ckpaymentltime
            FROM dbo.Bas_BType_Assist WHERE BID=@denominatedid

            --(付款)设置为月结
             IF(@chkfkmonthday=1)
             BEGIN
 	            --月结但是未设置天数
 	            IF(ISNULL(@fkmonthday,0)=0)
 	            BEGIN
	               SET @APLimitTime=9999 
 	            END
 	            ELSE
 	            BEGIN
 		            --设置了天数后的
 	                --取到单据日期的当月的最后一天
		            SELECT @MothLastday=SUBSTRING(CONVERT(VARCHAR(10),DATEADD(month, datediff(month, 0, dateadd(month, 1, @BillDate)), -1),120),9,2)
		            IF(@MothLastday>=@fkmonthday)
		            BEGIN
			            --取单据对应设置的月结日期
		                SELECT @Monthdate=CONVERT(VARCHAR(10),DATEADD(DAY,isnull(@fkmonthday,1),isnull(DATEADD(MONTH, DATEDIFF(MONTH,1,@BillDate),0),@BillDate))-1,120);
		                --不满足取下个月的月结日期
		                SELECT @MonthNextDate=CONVERT(VARCHAR(10),DATEADD(DAY,isnull(@fkmonthday,1),isnull(CONVERT(nvarchar(10),dateadd(dd,-day(dateadd(month,0,@BillDate))+1,dateadd(month,+1,@BillDate)),121),@BillDate))-1,120)	
			            IF(CONVERT(VARCHAR(10),@BillDate,120)<=CONVERT(VARCHAR(10),@Monthdate,120))
			            BEGIN
				            SET @APLimitTime=datediff(dd ,@BillDate,@Monthdate);
			            END 
			            ELSE
			            BEGIN
				            SET @APLimitTime=datediff(dd ,@BillDate,@MonthNextDate);
			            END
		            END
		            ELSE	
		            BEGIN
			              --取单据日期对应的月份最后一天
			             SET @APLimitTime=datediff(dd ,@BillDate,CONVERT(VARCHAR(10),DATEADD(month, datediff(month, 0, dateadd(month, 1, @BillDate)), -1),120));
		            END
 	            END
 	
            END  

            SELECT  @APLimitTime=CASE WHEN @APLimitTime IS NULL THEN 9999 ELSE @APLimitTime END
            SELECT @APLimitTime AS APLimitTime
            ";
            using (var ctx = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                var args = new { BillNumberID = BillNumberID };
                // Dates are compared as yyyy-mm-dd text in the script, which orders the same as
                // the dates. The count comes back as a string, so callers must parse it.
                return ctx.ExecuteSingle<string>("9999", sql, args);
            }
        }
        #endregion
        #region 获取应收账款到期天数
        /// <summary>
        /// Counts the days to a bill's receivable due date and returns the count as text, with 9999
        /// when no term applies. When armonth &gt; 0 the script adds armonth months, so the result
        /// works out to D + skmonthday - 4, where D is the number of days from the bill date to the
        /// same date armonth months later. For example, armonth 2 over a 60-day span with
        /// skmonthday 25 gives 81.
        /// </summary>
        private string GetAlertDayAR(string ZTDBName, string BillNumberID)
        {
            // The literal has no braces, so string.Format with no arguments returns it unchanged;
            // a brace added to the SQL would have to be doubled. When armonth is 0 or NULL, the
            // month-end branch works like the payable one. A NULL skmonthday with armonth > 0
            // makes the sum NULL, and the closing CASE turns that into 9999.
            string sql = string.Format(@"
                         --[收款期限]
                         DECLARE @chkskmonthday INT,@skmonthday INT,@ckarlimittime INT,@ARLimitTime INT;
                         DECLARE @MothLastday INT,@Monthdate VARCHAR(50),@MonthNextDate VARCHAR(50),@denominatedid INT,@BillDate VARCHAR(10),@BTypeID_ VARCHAR(50);
						 DECLARE @AddMonthData NVARCHAR(50),@AddMonthDay INT,@LastMonthData NVARCHAR(50),@armonth INT;

                         ---往来单位的收款期限天数
                         SET @ARLimitTime=9999; 

                         Select  @BillDate=BillDate,@BTypeID_= BTypeID_ From Belrator_BillIndex  where BillNumberID=@BillNumberID;
                         SELECT @denominatedid=BID FROM Bas_BType WHERE typeId=@BTypeID_;

                         SELECT @chkskmonthday=chkskmonthday,@ARLimitTime=ISNULL(NULLIF(ARLimitTime,0),9999),@skmonthday=skmonthday,@ckarlimittime=ckarlimittime,@armonth = armonth
                         FROM dbo.Bas_BType_Assist WHERE BID=@denominatedid

                         --(收款)设置为月结
                         IF(@chkskmonthday=1)
                           BEGIN
                             --月结但是未设置天数
                             IF(ISNULL(@skmonthday,0)=0 AND ISNULL(@armonth,0)=0)
    		                         BEGIN
	    	                            SET @ARLimitTime=9999 
    		                         END
    		                         ELSE
    		                         BEGIN    		                         
						 			 --如果设置了月结，那么先取到多少个月
						 			 IF @armonth > 0
						 			 BEGIN
										 --用当前开单日期的月份  加上 管家婆设置的月结月份数 得出来的日期 
						 				  SELECT @AddMonthData = CONVERT(VARCHAR(10), DATEADD(MONTH,@armonth,@BillDate)-1,120)
                                            --计算出和开单日期相差多少天
						 				  SELECT @AddMonthDay = DATEDIFF(DAY,@BillDate,@AddMonthData)-1
						 				  --用日结距离开单日期的天数 加上 月结距离开单的天数  算出最终 例子 2024-02-01(开单日期) 之后 2月25天(收款期限) 是 2024-04-24
						 				  SELECT @LastMonthData = CONVERT(NVARCHAR(10),DATEADD(DAY,@AddMonthDay + @skmonthday,@BillDate) -1,120)

						 				  SET @ARLimitTime=datediff(dd ,@BillDate,@LastMonthData)-1;
						 			    
						 		     END
						 		     ELSE
						 		     BEGIN
						 		    	--设置了天数后的
    			 				        --取到单据日期的当月的最后一天
						 				    SELECT @MothLastday=SUBSTRING(CONVERT(VARCHAR(10),DATEADD(month, datediff(month, 0, dateadd(month, 1, @BillDate)), -1),120),9,2)
						 				    IF(@MothLastday>=@skmonthday)
						 				    BEGIN
						 					    --取单据对应设置的月结日期
						 					    SELECT @Monthdate=CONVERT(VARCHAR(10),DATEADD(DAY,isnull(@skmonthday,1),isnull(DATEADD(MONTH, DATEDIFF(MONTH,1,@BillDate),0),@BillDate))-1,120);

						 					    --不满足取下个月的月结日期
						 					    SELECT @MonthNextDate=CONVERT(VARCHAR(10),DATEADD(DAY,isnull(@skmonthday,1),isnull(CONVERT(nvarchar(10),dateadd(dd,-day(dateadd(month,0,@BillDate))+1,dateadd(month,+1,@BillDate)),121),@BillDate))-1,120)	
						 					    IF(CONVERT(VARCHAR(10),@BillDate,120)<=CONVERT(VARCHAR(10),@Monthdate,120))
						 					    BEGIN
						 						    SET @ARLimitTime=datediff(dd ,@BillDate, @Monthdate);
						 					     END 
						 					     ELSE
						 					     BEGIN
						 						    SET @ARLimitTime=datediff(dd ,@BillDate,@MonthNextDate);
						 					     END
						 				    END
						 				    ELSE	
						 				    BEGIN
						 					       --取单据日期对应的月份最后一天
						 					      SET @ARLimitTime=datediff(dd ,@BillDate,CONVERT(VARCHAR(10),DATEADD(month, datediff(month, 0, dateadd(month, 1, @BillDate)), -1),120));
						 				     END
						 			     END

						 			 END--ISNULL(@skmonthday,0)=0 AND ISNULL(@armonth,0)=0
    		
                         END--@chkskmonthday=1



                         SELECT  @ARLimitTime=CASE WHEN @ARLimitTime IS NULL THEN 9999 ELSE @ARLimitTime END 

                         SELECT @ARLimitTime AS ARLimitTime
            ");
            using (var ctx = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                var args = new
                {
                    BillNumberID = BillNumberID
                };
                return ctx.ExecuteSingle<string>("9999", sql, args);
            }

        }
        #endregion

        #region 单据保存
        /// <summary>
        /// Saves one bill from the JSON in Param. A types value of 1 goes to HandOverBillData, and
        /// any other value goes to HandOver. Success, with the bill code and ID, is returned only
        /// when the save result reports a Success state and a Success message type; otherwise Error
        /// is returned with the save messages.
        /// </summary>
        public ExecuteResult SelfMadeTaskData(int types)
        {
            SubmitHandOverData jsonData;

            // The lock spans the whole call because _BillResultOutput is written and then read
            // inside it. Other calls on the same lockObject wait until it is released.
            lock (lockObject)
            {
                // Deserialization sits outside the try, so malformed JSON throws to the caller
                // instead of becoming an ExecuteResult. Leaving the lock block releases the lock
                // either way.
                SubmitHandOverData json = JsonConvert.DeserializeObject<SubmitHandOverData>(Param.ToString());

                jsonData = json;
                try
                {
                    SubmitBillResData appResult = new SubmitBillResData();

                    ApiCode code = ApiCode.Error;
                    string message = "单据保存失败！";
                    string companyId = string.Empty;

                    //获取公司ID
                    bool isAOnOpen = false;
                    GetCompanyID(ref isAOnOpen, ref companyId, jsonData.ZTDBName);
                    // The company is rejected here only when isAOnOpen is set. If it is not set
                    // and companyId stays empty, long.Parse below throws and the catch returns the
                    // generic failure.
                    if (isAOnOpen && string.IsNullOrEmpty(companyId))
                    {
                        return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                    }

                    //获取账套GUID
                    string AGuid = "";
                    string YunCID = "";
                    // AGuid and YunCID are filled by reference and placed into the login info that
                    // follows. LoginID and the account ID must parse as integers, or the catch
                    // handles the FormatException.
                    GetAccountList(jsonData.DBName, ref AGuid, ref YunCID);
                    //设置环境变量
                    SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                    {
                        CompanyID = long.Parse(companyId),
                        UserID = int.Parse(jsonData.LoginID),
                        AccountID = int.Parse(GetAccountID(jsonData.DBName)),
                        AccountCode = GetAccountZTCode(jsonData.DBName),
                        DataBase = jsonData.DBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(jsonData.DBName),

                        IsLoginOpManage = false,
                        AGuid = AGuid,
                        YunCID = YunCID,
                    });

                    // Only the value 1 selects the new-batch save; 0, 2 or any other value uses
                    // HandOver.
                    if (types == 1)
                    {
                        //保存新批次单据
                        _BillResultOutput = HandOverBillData(jsonData);
                    }
                    else
                    {
                        _BillResultOutput = HandOver(jsonData);
                    }

                    string message2 = "单据保存调用失败！";
                    string resultJson  = JsonConvert.SerializeObject(_BillResultOutput);
                    // The full save output is logged at error level on every call, successful ones
                    // included.
                    Logger.Error("wlt接口：_BillResultOutput:" + resultJson);


                    // A null Result leaves code as Error and message2 as the call-failure text,
                    // and appResult is returned without a bill code or ID.
                    if (_BillResultOutput.Result != null)
                    {
                        // Both checks must pass; a Success state with another message type still
                        // counts as an error.
                        if (_BillResultOutput.Result.State == BillHandleState.Success && _BillResultOutput.Result.Type == MsgType.Success)
                        {
                            code = ApiCode.Success;
                            message2 = _BillResultOutput.Result.Message;
                            appResult.BillCode = _BillResultOutput.Result.BillCode;
                            appResult.BillNumberID = _BillResultOutput.Result.BillNumberid.ToString();
                        }
                        else
                        {
                            code = ApiCode.Error;
                            message2 = _BillResultOutput.Result.Message;
                        }
                    }
                    // Error messages are appended after the result message even on success, each
                    // ending in CRLF, and they do not change code.
                    if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                    {
                        foreach (var error in _BillResultOutput.Errors)
                        {
                            message2 += error.ErrorMessage + "\r\n";
                        }
                    }

                    return new ExecuteResult(code, message2, appResult);
                }
                catch (Exception ex)
                {
                    // Logs the bill payload and then the exception. When the second Logger.Error
                    // call returns a non-empty ID, that ID is shown in the returned message so the
                    // log entry can be matched.
                    string errorJson = JsonConvert.SerializeObject(jsonData.BillData);
                    Logger.Error("wlt接口：SelfMadeTaskData ,json:" + errorJson);
                    string errorid = Logger.Error("wlt接口：SelfMadeTaskData ,错误内容:" + ex.ToString());
                    return new ExecuteResult(ApiCode.Error, "单据保存失败！" + (!string.IsNullOrEmpty(errorid) ? "异常ID:" + errorid : string.Empty));
                }
            }
        }

        #endregion
    }
}
