/*
 * Reads and writes dog registration data across two SQL Server connections. One is a current
 * database holding the Sys_SysData and Sys_Sysdata1 key/value rows. The other is a sysdata
 * database holding the RWXsysadmin, RensatraSysadmin and VirtualDirectoryWithAccount tables. Each
 * method opens its own DbHelper through AppUtils.CreateDbHelper in a using block, adds named
 * parameters, and runs SQL text or a stored procedure. Several methods rely on static WebDog state
 * (connection strings, masterDb, ztVersion, productName, IsSysEdit, logString), so that state must
 * be set first. updateCacheInfo, checkDogIsBind and DeleteDog append failures to WebDog.logString
 * instead of throwing, and writeFindDogLog passes that string to Gp_InsertDogLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using System.Data;

namespace TtFxTSeriesSecurity
{
    /// <summary>
    /// Holds no fields of its own; any state shared between calls lives in the database or in
    /// WebDog statics.
    /// </summary>
    public static class dataBaseOper
    {

        /// <summary>
        /// 首次使用超期
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="sysdataDbConStr"></param>
        /// <param name="currentDbConStr"></param>
        /// <param name="retMsg"></param>
        public static bool getDogLimitDaysOutOfDateRange(string productName, string sysdataDbConStr, string currentDbConStr, ref string retMsg)
        {
            // Stays false unless the unregistered trial window below is entered, so true means
            // retMsg was filled with the trial notice.
            bool result = false;
            // Missing Sys_Sysdata1 rows keep their "" defaults, so the string comparisons below
            // come out false rather than throwing.
            IHashObject sysData1 = GetSysData1Data(productName, currentDbConStr);
            DateTime firstVisitDate;
            DateTime verificaDateTime;
            int logFlag = 0;
            // Only a new dog with ZCFlag "0" is checked; any other combination returns false and
            // leaves retMsg as the caller passed it.
            if (sysData1["IfNewDog"].ToString() == "1" && sysData1["ZCFlag"].ToString() == "0")
            {//新狗加密作用，正版软件有加密功能
                // This converted value serves as the server date in both the day count and the
                // message; a value Convert.ToDateTime cannot convert throws out of this method.
                DateTime tTime = Convert.ToDateTime(TtFxTSeriesSecurity.getVerificaDate(""));
                // An empty UseDate, the literal "2000-01-01" and an unparsable UseDate all fall
                // back to today, which makes the days used 0 or more.
                if (sysData1["UseDate"].ToString() == "")
                    firstVisitDate = DateTime.Now.Date;
                else
                {
                    if (sysData1["UseDate"].ToString() == "2000-01-01")
                        firstVisitDate = DateTime.Now.Date;
                    else
                    {
                        if (!DateTime.TryParse(sysData1["UseDate"].ToString(), out firstVisitDate))
                            firstVisitDate = DateTime.Now.Date;
                    }
                }
                verificaDateTime = tTime;
                // Only whole dates are compared, so time of day is ignored; a first use 10 days
                // before the verification date gives daysSchedule 10.
                TimeSpan dateDif = verificaDateTime.Date - firstVisitDate.Date;
                int daysSchedule = dateDif.Days;
                // Read from the sysdata database; when no matching row exists this is 0, the range
                // check below fails, and the method returns false.
                int dogLimitDay = getDogLimitDay(productName, sysdataDbConStr);
                // Example: a limit of 30 and 10 days used gives a notice with 20 days left and a
                // return of true; a negative count, or a count of 30 or more, returns false.
                if (daysSchedule >= 0 && daysSchedule < dogLimitDay)
                {
                    if (daysSchedule < dogLimitDay)
                    {
                        // Placeholder {0} is the remaining days, {1} the first-use date, {2} the
                        // verification date and {3} the days used.
                        retMsg = string.Format("【欢迎使用本软件】\n\n" +
                                                   "（1） 您使用的软件还没有被注册，如果不注册该软件将在 {0} 天后不能使用！\n\n" +
                                                   "（2） 首次使用时间为 {1} ，当前服务器时间为 {2} ，已使用 {3} 天，剩余使用时间 {0} 天；\n\n" +
                                                   "（3） 注册后将不再显示本窗口，您的注册会使您的软件更加的完善，同时您的合法权益将得到保障；\n\n" +
                                                   "（4） 电子注册功能请使用在线注册功能，谢谢您的支持！", dogLimitDay - daysSchedule, firstVisitDate.ToString("yyyy-MM-dd"), verificaDateTime.ToString("yyyy-MM-dd"), daysSchedule);
                        logFlag = 1;
                        result = true;
                    }
                    else
                    {
                        retMsg = string.Format("【欢迎使用本软件】\n\n" +
                                                   "（1） 您使用的软件还没有被注册，如果不注册该软件将在今天后不能使用！\n\n" +
                                                   "（2） 首次使用时间为 {0} ，当前服务器时间为 {1} ，已使用 {2} 天；\n\n" +
                                                   "（3） 注册后将不再显示本窗口，您的注册会使您的软件更加的完善，同时您的合法权益将得到保障；\n\n" +
                                                   "（4） 电子注册功能请使用在线注册功能，谢谢您的支持！", firstVisitDate.ToString("yyyy-MM-dd"), verificaDateTime.ToString("yyyy-MM-dd"), daysSchedule);

                        logFlag = 1;
                        result = true;
                    }

                }

            }
            return result;
        }

        /// <summary>
        /// 获取狗的加密试用天数
        /// </summary>
        /// <param name="productName">产品名</param>
        /// <param name="sysdataDbConStr">老狗数据库</param>
        /// <returns>从数据库读取到的当前狗的加密天数</returns>
        private static int getDogLimitDay(string productName, string sysdataDbConStr)
        {
            // Returned unchanged as 0 when no row matches, which getDogLimitDaysOutOfDateRange
            // treats as no trial days.
            int result = 0;
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                dbHelper.AddParameter("@productname", productName);
                // The join keeps only RensatraSysadmin rows whose dog number is non-empty and
                // whose version equals productName, then reads limitday from the matching
                // VirtualDirectoryWithAccount row.
                DataRow dr = dbHelper.ExecuteSingleRowSQL("SELECT TOP 1 v.limitday FROM dbo.VirtualDirectoryWithAccount v INNER JOIN dbo.RensatraSysadmin r ON v.DogNumber = r.dognumber WHERE ISNULL(r.dognumber,'')<>'' AND [version] = @productname");
                if (dr != null)
                {
                    // A NULL limitday would make Convert.ToInt32 throw, since DBNull cannot be
                    // converted to an integer.
                    result = Convert.ToInt32(dr["limitday"]);
                }
            }
            return result;
        }

        /// <summary>
        /// Gives callers a dictionary with the keys ZCFlag, UseDate, IfNewDog and VerificaDate,
        /// whether or not the database has rows for them.
        /// </summary>
        public static IHashObject GetSysData1Data(string productName, string currentDbConStr)
        {
            // Pre-seeding with "" means a key absent from Sys_Sysdata1 still reads as an empty
            // string instead of being missing.
            IHashObject result = new HashObject();
            result["ZCFlag"] = "";
            result["UseDate"] = "";
            result["IfNewDog"] = "";
            result["VerificaDate"] = "";

            using (DbHelper dbHelper = AppUtils.CreateDbHelper(currentDbConStr))
            {
                // Reads the subname/subvalue pairs for the four wanted keys; the stored values are
                // the raw subvalue objects, which is why callers call ToString on them.
                DataTable dt = dbHelper.ExecuteSQL("select * from Sys_Sysdata1 where subname in ('ZCFlag','UseDate','IfNewDog','VerificaDate')");

                foreach (DataRow dr in dt.Rows)
                {
                    // Matching lower-cases subname, so any casing of a key is accepted; if two
                    // rows share a key, the later row in the result overwrites the earlier one.
                    if (dr["subname"].ToString().ToLower() == "zcflag")
                    {
                        result["ZCFlag"] = dr["subvalue"];
                    }
                    if (dr["subname"].ToString().ToLower() == "usedate")
                    {
                        result["UseDate"] = dr["subvalue"];
                    }
                    if (dr["subname"].ToString().ToLower() == "ifnewdog")
                    {
                        result["IfNewDog"] = dr["subvalue"];
                    }
                    if (dr["subname"].ToString().ToLower() == "verificadate")
                    {
                        result["VerificaDate"] = dr["subvalue"];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 检查是否已经插入过当前的产品
        /// </summary>
        /// <param name="productName">产品名称</param>
        /// <param name="masterDbConStr">当前数据库连接字符串</param>
        /// <returns>1表示已插入过当前产品，0表示没有</returns>
        public static int checkDogIsExists(string productName, string masterDbConStr)
        {
            // Returns 1 when rwxsysadmin already has a row for this version with a non-empty dog
            // number, and 0 otherwise.
            int result = 0;
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(masterDbConStr))
            {
                dbHelper.AddParameter("@productname", productName);
                DataRow dr = dbHelper.ExecuteFirstRowSQL("select top 1 * from dbo.rwxsysadmin where [version] = @productname and isnull(dognumber,'')<>''");
                if (dr != null)
                {
                    result = 1;
                }
            }
            return result;
        }

        public static void createProInfo(string productName, string currentDbConStr)
        {
            // The same value is written twice: in plain form to Sys_SysData and in
            // MakeValidate-encoded form to Sys_Sysdata1.
            int proInfoValue = 4;
            // Encoded with a new Random instance created on each call, using the same argument
            // layout as the encodings in writeValidatePro.
            int encryptProInfoValue = AppUtils.MakeValidate(new Random(), 0, proInfoValue, 0);

            using (DbHelper dbHelper = AppUtils.CreateDbHelper(currentDbConStr))
            {
                dbHelper.AddParameter("@proInfoValue", proInfoValue);
                dbHelper.AddParameter("@encryptProInfoValue", encryptProInfoValue);
                dbHelper.AddParameter("@subNo", 3);
                dbHelper.AddParameter("@subNo1", 15);
                // Both UPDATEs match rows only by subno (3 and 15), so if either row is missing
                // nothing is inserted and no error is raised.
                int retValue = dbHelper.ExecuteNonQuerySQL("update Sys_SysData set subvalue = @proInfoValue where subno = @subNo;\r\n                                                update Sys_SysData1 set subvalue = @encryptProInfoValue where subno = @subNo1;");
            }

        }

        /// <summary>
        /// 向当前库写入验证数据
        /// </summary>
        /// <param name="isUseAcSystem">是否使用财务系统，0：不使用，1：使用</param>
        /// <param name="erpDogNo">资质证书编号</param>
        public static int writeValidatePro(int isUseAcSystem, string erpDogNo, string CentificateNo, string CentificateNum, string isTopDog, string CorpTel,
                                            string Mobil, string EMail, bool isSstages, string isSstagesEndDate, int accountNum, string zcInfo, string companyName,
                                            int personCount, Random rd, int ver)
        {
            // 0 means both stored procedures returned 0; -5 means at least one returned a nonzero
            // value.
            int retErrorCode = 0;
            // Connects through WebDog.descCurrentDbStr rather than a parameter, so that static
            // must already hold the current database connection string.
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(WebDog.descCurrentDbStr))
            {
                // The 0/1 flag is encoded with MakeValidate and sent as a string, not as the raw
                // number.
                dbHelper.AddParameter("@isUseAcSystem", AppUtils.MakeValidate(rd, 0, isUseAcSystem, 0).ToString());
                dbHelper.AddParameter("@erpDogNo", erpDogNo);
                dbHelper.AddParameter("@CentificateNo", CentificateNo);
                dbHelper.AddParameter("@CentificateNum", CentificateNum);
                dbHelper.AddParameter("@IsTopDog", isTopDog);
                dbHelper.AddParameter("@CorpTel", CorpTel);
                dbHelper.AddParameter("@Mobil", Mobil);
                dbHelper.AddParameter("@EMail", EMail);
                dbHelper.AddParameter("@isSstages", isSstages);
                dbHelper.AddParameter("@isSstagesEndDate", isSstagesEndDate);
                // Gp_WriteAcNum_Pro runs first; its return value is kept and checked only after
                // the second procedure has also run.
                int setAcu = dbHelper.ExecuteReturnValueProcedure("Gp_WriteAcNum_Pro");

                // Built as three encoded parts joined as "a|b@c", from ver, the constant 12 and
                // accountNum, all drawn from the caller's single Random rd.
                dbHelper.AddParameter("@chvValidateNum", AppUtils.MakeValidate(rd, 0, ver, 0).ToString() + "|" + AppUtils.MakeValidate(rd, 0, 12, 0).ToString() + "@" + AppUtils.MakeValidate(rd, 0, accountNum, 0).ToString());
                // Unlike the other encodings here, personCount is passed as the second argument
                // and the last argument is 1.
                dbHelper.AddParameter("@chvOpCounter", AppUtils.MakeValidate(rd, personCount, 0, 1).ToString());
                dbHelper.AddParameter("@chvZCInfo", zcInfo);
                dbHelper.AddParameter("@chvCompanyName", companyName);
                // gp_WriteValdateNum_Pro runs even when the first procedure reported a failure.
                int setVnum = dbHelper.ExecuteReturnValueProcedure("gp_WriteValdateNum_Pro");

                // A failure in either procedure collapses into the single code -5, so callers
                // cannot tell which one failed.
                if (setAcu != 0 || setVnum != 0)
                {
                    retErrorCode = -5;
                }
            }
            return retErrorCode;
        }

        public static IHashObject loginValidateDogDb()
        {
            // Takes the first flag=1 VirtualDirectoryWithAccount row for WebDog.ztVersion in the
            // database named by WebDog.masterDb, reached over the sysdata connection.
            IHashObject hashObj;
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(WebDog.descSysdataDbStr))
            {
                dbHelper.AddParameter("@ztVersion", WebDog.ztVersion);
                // The database name is inserted into the SQL text by string.Format, while
                // ztVersion is a bound parameter.
                hashObj = dbHelper.SelectFirstRow(string.Format(@" SELECT   VirtualDirectory,DogNumber,PollCode,UserNumber,RegisterName,FirstUseDate,EndDate,
                                                                            desUserNumber,productNo,UserCardNo,Area,desEndDate,accountNumber,regFlag,regDate,
                                                                            ztVersion,flag,posdno,desposdno,posUserCount,desposUserCount,desStr,limitday,rgDay,
                                                                            desRgDay,rgCheckDate,desRgCheckDate,certCode,safeCode
                                                                    FROM    [{0}].dbo.VirtualDirectoryWithAccount 
                                                                    WHERE   flag=1 
                                                                            AND ztVersion=@ztVersion", WebDog.masterDb));
            }
            return hashObj;
        }

        public static void updateValidateRuleDb(string ztVersion)
        {
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(WebDog.descSysdataDbStr))
            {
                dbHelper.AddParameter("@ztVersion", ztVersion);
                // Clears IsSysEdit on the flag=1 rows for the given ztVersion, which makes
                // loadConfigDb fall back to the RWXsysadmin values.
                dbHelper.ExecuteNonQuerySQL(string.Format(@"  UPDATE  [{0}].dbo.VirtualDirectoryWithAccount 
                                                                SET     IsSysEdit=0  
                                                                WHERE   flag=1 
                                                                        AND ztVersion=@ztVersion", WebDog.masterDb));
                // The static mirror is updated only after the UPDATE returns, so if the statement
                // throws, WebDog.IsSysEdit keeps its old value.
                WebDog.IsSysEdit = 0;
            }
        }

        public static IHashObject loadConfigDb()
        {
            IHashObject hashObj;
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(WebDog.descSysdataDbStr))
            {
                dbHelper.AddParameter("@ztVersion", WebDog.ztVersion);
                dbHelper.AddParameter("@Version", WebDog.productName);
                // Combines the RWXsysadmin row for WebDog.productName with the flag=1 virtual
                // directory row that has an empty directory name.
                hashObj = dbHelper.SelectFirstRow(string.Format(@"SELECT R.DogNumber,
                                                                R.registercode PollCode,
                                                                ISNULL(V.IsSysEdit,0) IsSysEdit,
                                                                CASE WHEN ISNULL(V.IsSysEdit,0)=1 THEN V.rgDay ELSE R.rgday END rgday,
                                                                CASE WHEN ISNULL(V.IsSysEdit,0)=1 THEN V.rgcheckdate ELSE R.rgcheckdate END rgcheckdate,
                                                                CASE WHEN ISNULL(V.IsSysEdit,0)=1 THEN V.desRgDay ELSE R.desRgDay END desRgDay
                                                        FROM    [{0}].dbo.RWXsysadmin R 
                                                        LEFT JOIN [{0}].dbo.VirtualDirectoryWithAccount V ON V.flag=1 AND ISNULL(V.VirtualDirectory,'')='' 
                                                                    AND V.ztVersion = @ztVersion
                                                        WHERE   R.[Version]=@Version", WebDog.masterDb));
            }
            return hashObj;
        }

        public static int checkDogIsExists(string productName, IHashObject par, string sysdataDbConStr)
        {
            // 0 means no conflict; 6 means another non-empty dog number is already recorded
            // against this version.
            int retErrorCode = 0;
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                // par must carry a "dognumber" entry; the database name comes from the connection
                // string through AppUtils.getDbName.
                dbHelper.AddParameter("@DogNumber", par.GetValue<string>("dognumber"));
                dbHelper.AddParameter("@Version", productName);

                //检查是否存在且使用其他
                int selectCount = dbHelper.ExecuteIntSQL(string.Format(@"SELECT COUNT(*) 
                                                     FROM   [{0}].dbo.RWXsysadmin 
                                                     WHERE  ISNULL(dognumber,'')<>'' 
                                                            AND Version=@Version 
                                                            AND dognumber<>@DogNumber", AppUtils.getDbName(sysdataDbConStr)));
                if (selectCount > 0)
                {
                    retErrorCode = 6;
                }

            }
            return retErrorCode;
        }

        public static void writeFindDogLog()
        {
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(WebDog.descCurrentDbStr))
            {
                // Sends the whole accumulated WebDog.logString; this method does not reset it, so
                // later calls resend earlier entries.
                dbHelper.AddParameter("@logString", WebDog.logString);
                int retValue = dbHelper.ExecuteNonQuerySQL("Gp_InsertDogLog @logString");
            }
        }

        public static void updateCacheInfo(ref Dictionary<string, object> dogData, IHashObject par, string sysdataDbConStr, string productName)
        {
            string dbName = AppUtils.getDbName(sysdataDbConStr);
            // Any exception in this method sets DogErrorCode to 2 and logs it, so callers read the
            // outcome from dogData["DogErrorCode"] rather than from a thrown exception.
            try
            {
                using (DbHelper dbHelper = AppUtils.CreateDbHelper(sysdataDbConStr))
                {
                    //确保RwxSysadmin表数据存在
                    dbHelper.AddParameter("@newVersion", productName);
                    // This makes sure an RensatraSysadmin row exists for the version. Without it, the
                    // UPDATE in the flag=1 branch below would have no row to change.
                    string newAccountString = string.Format(@"   IF NOT EXISTS(SELECT TOP 1 1 FROM [{0}].dbo.RensatraSysadmin WHERE [Version] = @newVersion)
                                                            BEGIN
                                                                INSERT INTO [{0}].dbo.RensatraSysadmin([version],endDate,rgday,rgcheckdate,isuse,wsd)
                                                                VALUES(@newVersion,'1900-01-01',0,'1900-01-01',0,'203.0.113.10')
                                                            END", dbName);
                    // This batch runs before the parameters below are added and before the main
                    // batch executes.
                    int retCreate = dbHelper.ExecuteNonQuerySQL(newAccountString);

                    // In flag 1 mode the directory name is NULL; in flag 0 mode it comes from par
                    // and also filters the rows that are replaced.
                    dbHelper.AddParameter("@VirtualDirectory", par.GetValue<int>("flag") == 1 ? null : par["virtualdirectory"]);
                    dbHelper.AddParameter("@DirectoryPath", par.GetValue<string>("directorypath", ""));
                    dbHelper.AddParameter("@DogNumber", dogData["dognumber"]);
                    // PollCode is stored encrypted with the dog number as the second argument;
                    // updateSyncParams reverses this with AppUtils.posOmDecrypt.
                    dbHelper.AddParameter("@PollCode", AppUtils.posOmEncrypt(dogData["registercode"].ToString(), dogData["dognumber"].ToString()));
                    dbHelper.AddParameter("@UserNumber", dogData["allowusercount"]);
                    dbHelper.AddParameter("@desUserNumber", dogData["desallowusercount"]);
                    dbHelper.AddParameter("@RegisterName", dogData["companyname"]);
                    // Date fields are re-parsed and written in fixed formats; an empty or
                    // unparsable value makes DateTime.Parse throw, which the catch turns into code
                    // 2.
                    dbHelper.AddParameter("@FirstUseDate", DateTime.Parse(dogData["firstusedate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    dbHelper.AddParameter("@EndDate", DateTime.Parse(dogData["enddate"].ToString()).ToString("yyyy-MM-dd"));
                    dbHelper.AddParameter("@desEndDate", dogData["desenddate"]);
                    dbHelper.AddParameter("@productNo", dogData["productno"]);
                    dbHelper.AddParameter("@area", dogData["area"]);
                    dbHelper.AddParameter("@accountNumber", dogData["accountnumber"]);
                    dbHelper.AddParameter("@regFlag", dogData["regflag"]);
                    // An empty regtime is stored as "", while any other value must parse as a
                    // date.
                    dbHelper.AddParameter("@regDate", string.IsNullOrEmpty(dogData["regtime"].ToString()) ? "" : DateTime.Parse(dogData["regtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    // Example: productName "T3" gives "4", "T6" gives "5", and any other name
                    // gives "6"; DeleteDog and updateSyncParams use the same mapping.
                    dbHelper.AddParameter("@ztVersion", productName == "T3" ? "4" : productName == "T6" ? "5" : "6");
                    dbHelper.AddParameter("@Version", productName);
                    dbHelper.AddParameter("@flag", par.GetValue<int>("flag"));
                    dbHelper.AddParameter("@posdno", dogData["posdno"]);
                    dbHelper.AddParameter("@desposdno", dogData["desposdno"]);
                    dbHelper.AddParameter("@posUserCount", dogData["posusercount"]);
                    dbHelper.AddParameter("@desposUserCount", dogData["desposusercount"]);
                    dbHelper.AddParameter("@desStr", dogData["encrptvalid"]);
                    dbHelper.AddParameter("@limitday", dogData["limitday"]);
                    dbHelper.AddParameter("@rgDay", dogData["rgday"]);
                    dbHelper.AddParameter("@desRgDay", dogData["desrgday"]);
                    dbHelper.AddParameter("@rgCheckDate", DateTime.Parse(dogData["rgcheckdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    dbHelper.AddParameter("@desRgCheckDate", dogData["desrgcheckdate"]);
                    dbHelper.AddParameter("@certCode", dogData["certificatecode"]);
                    dbHelper.AddParameter("@safeCode", dogData["randomcode"]);
                    dbHelper.AddParameter("@UserCardNo", dogData["cardnumber"]);

                    // The batch saves the matching rows' account columns in #AccountData, deletes
                    // those rows, and sums @@ERROR after each step.
                    dogData["DogErrorCode"] = dbHelper.ExecuteIntSQL(string.Format(@"DECLARE @Error INT=0
                
                        BEGIN TRAN                                               

                        --保存对应账套
                        CREATE TABLE #AccountData(DataBaseName VARCHAR(200),AccountCode VARCHAR(400),AccountName VARCHAR(400),DirectoryPath VARCHAR(1000))
                        INSERT INTO #AccountData(DataBaseName,AccountCode,AccountName,DirectoryPath)
                        SELECT DataBaseName,AccountCode,AccountName,DirectoryPath FROM [{1}].dbo.VirtualDirectoryWithAccount WHERE flag=@flag AND ztVersion=@ztVersion {0}

                        DELETE FROM [{1}].dbo.VirtualDirectoryWithAccount WHERE flag=@flag AND ztVersion=@ztVersion {0}
                        SET @Error+=@@ERROR
                        IF(@flag=1)
	                        BEGIN
		                        INSERT INTO [{1}].dbo.VirtualDirectoryWithAccount(VirtualDirectory,DirectoryPath,DogNumber,PollCode,UserNumber,RegisterName,corpName,FirstUseDate,EndDate,desUserNumber,productNo,area,desEndDate,accountNumber,regFlag,regDate,ztVersion,flag,posdno,desposdno,posUserCount,desposUserCount,desStr,limitday,rgDay,rgCheckDate,desRgDay,desRgCheckDate,certCode,safeCode,UserCardNo,IsSysEdit)
		                        VALUES(@VirtualDirectory,@DirectoryPath,@DogNumber,@PollCode,@UserNumber,@RegisterName,@RegisterName,@FirstUseDate,@EndDate,@desUserNumber,@productNo,@area,@desEndDate,@accountNumber,@regFlag,@regDate,@ztVersion,@flag,@posdno,@desposdno,@posUserCount,@desposUserCount,@desStr,@limitday,@rgDay,@rgCheckDate,@desRgDay,@desRgCheckDate,@certCode,@safeCode,@UserCardNo,1)
		                        SET @Error+=@@ERROR
		
		                        UPDATE [{1}].dbo.RWXsysadmin SET dognumber=@DogNumber,registercode=@PollCode,rgday=@rgDay,rgcheckdate=@rgCheckDate,desrgday=@desRgDay,enddate = @EndDate WHERE [Version]=@Version
		                        SET @Error+=@@ERROR

	                        END
                        ELSE 
	                        BEGIN
		                        INSERT INTO [{1}].dbo.VirtualDirectoryWithAccount(VirtualDirectory,DirectoryPath,DogNumber,PollCode,UserNumber,RegisterName,corpName,FirstUseDate,EndDate,desUserNumber,productNo,area,desEndDate,accountNumber,regFlag,regDate,ztVersion,flag,posdno,desposdno,posUserCount,desposUserCount,desStr,limitday,rgDay,rgCheckDate,desRgDay,desRgCheckDate,certCode,safeCode,UserCardNo,IsSysEdit,DataBaseName,AccountCode,AccountName)
		                        SELECT @VirtualDirectory,DirectoryPath,@DogNumber,@PollCode,@UserNumber,@RegisterName,@RegisterName,@FirstUseDate,@EndDate,@desUserNumber,@productNo,@area,@desEndDate,@accountNumber,@regFlag,@regDate,@ztVersion,@flag,@posdno,@desposdno,@posUserCount,@desposUserCount,@desStr,@limitday,@rgDay,@rgCheckDate,@desRgDay,@desRgCheckDate,@certCode,@safeCode,@UserCardNo,1,DataBaseName,AccountCode,AccountName FROM #AccountData	
		                        SET @Error+=@@ERROR
	                        END
	
                        IF(@Error=0)
	                        BEGIN
		                        COMMIT TRAN		                                                                                
		                        SELECT 0
	                        END
                        ELSE 
	                        BEGIN
		                        ROLLBACK TRAN
		                        SELECT 2
	                        END
                        DROP TABLE #AccountData", par.GetValue<int>("flag") == 0 ? " AND VirtualDirectory=@VirtualDirectory" : "", dbName));
                }
            }
            catch (Exception ex)
            {
                // Uses the same code 2 that the batch returns on rollback, so both failure paths
                // look the same to callers.
                dogData["DogErrorCode"] = 2;
                WebDog.logString += "※" + string.Format("激活保存狗信息dogNo:{0},报错原因:{1}/{2}", dogData["dognumber"].ToString(), ex.Message, AppUtils.getCurrentTime());
            }

        }

        public static bool checkDogIsBind(string dogNumber, int flag, string sysdataDbConStr)
        {
            // flag 1 looks for the dog in RWXsysadmin; any other flag looks in
            // VirtualDirectoryWithAccount.
            string dbName = AppUtils.getDbName(sysdataDbConStr);
            try
            {
                IHashObjectList newHashObjList = new HashObjectList();
                using (DbHelper dbHelper = AppUtils.CreateDbHelper(sysdataDbConStr))
                {
                    dbHelper.AddParameter("@dogNumber", dogNumber);
                    if (flag == 1)
                        newHashObjList = dbHelper.Select(string.Format("SELECT TOP 1 1 FROM [{0}].dbo.RWXsysadmin WHERE dognumber=@dogNumber", dbName));
                    else
                        newHashObjList = dbHelper.Select(string.Format("SELECT TOP 1 1 FROM [{0}].dbo.VirtualDirectoryWithAccount WHERE DogNumber=@dogNumber", dbName));
                }
                // True when at least one row matched.
                return newHashObjList.Count > 0 ? true : false;
            }
            catch (Exception ex)
            {
                WebDog.logString += "※" + string.Format("checkDogIsBind Error：{0}/{1}", ex.Message, AppUtils.getCurrentTime());
                // A failed query is logged and reported as not bound, which callers cannot tell
                // apart from a genuine absence.
                return false;
            }
        }

        public static void DeleteDog(string dogNumber, string productName, string sysdataDbConStr)
        {
            // The database name comes from the connection string and is formatted into every table
            // reference in the batch below.
            string dbName = AppUtils.getDbName(sysdataDbConStr);
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                try
                {
                    dbHelper.AddParameter("@dogNumber", dogNumber);
                    // Same productName to ztVersion mapping as updateCacheInfo, so the flag lookup
                    // sees the rows that updateCacheInfo wrote.
                    dbHelper.AddParameter("@ztVersion", productName == "T3" ? "4" : (productName == "T6" ? "5" : "6"));
                    // RWXsysadmin keeps its row with the dog number and register code cleared.
                    // Rows with an empty VirtualDirectory are deleted outright.
                    dbHelper.ExecuteNonQuerySQL(string.Format(@"
                        DECLARE @posdno VARCHAR(50)='',
	                            @flag	INT=1

                        --判断单账套还是多账套
                        IF EXISTS(SELECT TOP 1 1 FROM [{0}].dbo.VirtualDirectoryWithAccount WHERE ISNULL(dataBaseName,'')<>'' AND ztVersion=@ztVersion AND flag=0)
	                        SET @flag=0

                        SELECT TOP 1 @posdno=posdno FROM [{0}].dbo.VirtualDirectoryWithAccount WHERE DogNumber=@dogNumber AND flag=@flag AND ztVersion=@ztVersion
	
                        UPDATE  [{0}].dbo.[RWXsysadmin]  SET DogNumber='',registercode='' WHERE dognumber=@dogNumber
                        DELETE  [{0}].dbo.VirtualDirectoryWithAccount WHERE dognumber=@dogNumber AND ISNULL(VirtualDirectory,'')=''
                        --修改明细表
                        UPDATE  [{0}].dbo.VirtualDirectoryWithAccount
                        SET     DogNumber='',
                                PollCode='',
                                UserNumber=0,
                                RegisterName='',
                                FirstUseDate='',
                                EndDate='',
                                desUserNumber='',
                                productNo='',
                                area='',
                                desEndDate='',
                                accountNumber=0,
                                regDate='',
                                posdno='',
                                posUserCount=0,
                                desStr='',
                                limitday=0,
                                rgDay=0,
                                rgCheckDate='',
                                desRgDay='',
                                desRgCheckDate='',
                                desPosdno='',
                                desPosUserCount=0
                        WHERE   DogNumber=@DogNumber", dbName));
                }
                catch (Exception ex)
                {
                    // Errors are only appended to WebDog.logString, so the caller gets no signal
                    // that removal failed.
                    WebDog.logString += "※" + string.Format("DeleteDog Error={0}/{1}", ex.Message, AppUtils.getCurrentTime());
                }
            }
        }

        public static Dictionary<string, object> updateSyncParams(string sysdataDbConStr, string productName, string dogNo = "", int flag = 1)
        {
            // The database name is formatted into the queries, while the dog number and version
            // code are bound parameters.
            string dbName = AppUtils.getDbName(sysdataDbConStr);
            Dictionary<string, object> headParameters = new Dictionary<string, object>();
            string sysHardId = AppUtils.GetHardWareInfoHash();

            IHashObject syncParams;
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                dbHelper.AddParameter("@dognumber", dogNo);
                // Both branches return the columns dognumber, registercode and version: the flag 0
                // query aliases PollCode and maps ztVersion 4, 5 or other back to a version name.
                if (flag == 1)
                {
                    syncParams = dbHelper.SelectFirstRow(string.Format("SELECT dognumber,registercode,[Version] FROM [{0}].dbo.RWXsysadmin WHERE dognumber=@dognumber", dbName));
                }
                else
                {
                    dbHelper.AddParameter("@ztVersion", productName == "T3" ? "4" : (productName == "T6" ? "5" : "6"));
                    syncParams = dbHelper.SelectFirstRow(string.Format("SELECT TOP 1 DogNumber,PollCode registercode,CASE WHEN ztVersion = 4 THEN 'T3' WHEN ztVersion = 5 THEN 'T6' ELSE 'T9' END [version] FROM [{0}].dbo.VirtualDirectoryWithAccount WHERE DogNumber=@DogNumber AND flag=0 AND ztVersion=@ztVersion", dbName));
                }
            }
            // When no row is found the dictionary comes back empty, so callers must check its
            // count before using any keys.
            if (syncParams != null)
            {
                headParameters.Add("requestStamp", "");
                headParameters.Add("dogNumber", syncParams.GetValue<string>("dognumber"));
                // Reverses the posOmEncrypt applied when the code was stored, using the same dog
                // number as the second argument.
                headParameters.Add("registerCode", AppUtils.posOmDecrypt(syncParams.GetValue<string>("registercode"), syncParams.GetValue<string>("dognumber")));
                headParameters.Add("dcompname", "");
                // The flag header is the constant "1", whatever the flag argument was.
                headParameters.Add("flag", "1");
                headParameters.Add("version", productName);
                // uuid is a hash of the local hardware information from AppUtils.
                headParameters.Add("uuid", AppUtils.GetHardWareInfoHash());
            }
            return headParameters;
        }

        public static int updateFreshCacheDogData(string sysdataDbConStr, string productName, Dictionary<string, object> updateData, int flag = 1)
        {
            // 0 means the cache rows were updated; 2 means an exception occurred; any other value
            // is the DogErrorCode passed in by the caller.
            string dbName = AppUtils.getDbName(sysdataDbConStr);
            string mdogNo = string.Empty;
            try
            {
                // Only DogErrorCode "0" updates the cache; the method then returns 0 from inside
                // this block.
                if (updateData["DogErrorCode"].ToString() == "0")
                {
                    mdogNo = updateData["dognumber"].ToString();
                    using (DbHelper dbhelper = AppUtils.CreateDbHelper(sysdataDbConStr))
                    {
                        dbhelper.AddParameter("@UserNumber", updateData["allowusercount"]);
                        dbhelper.AddParameter("@RegisterName", updateData["companyname"]);
                        dbhelper.AddParameter("@FirstUseDate", DateTime.Parse(updateData["firstusedate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                        dbhelper.AddParameter("@EndDate", DateTime.Parse(updateData["enddate"].ToString()).ToString("yyyy-MM-dd"));
                        // desUserNumber is recomputed here by encrypting allowusercount with the
                        // dog number and upper-casing the result, instead of being read from
                        // updateData.
                        dbhelper.AddParameter("@desUserNumber", AppUtils.posOmEncrypt(updateData["allowusercount"] + "", mdogNo).ToUpper());
                        // isac "1" gives "06" and anything else gives "05"; a non-string isac
                        // makes the cast throw, which the catch turns into 2.
                        dbhelper.AddParameter("@productNo", ((string)updateData["isac"] == "1" ? "06" : "05"));
                        dbhelper.AddParameter("@UserCardNo", updateData["cardnumber"]);
                        dbhelper.AddParameter("@area", updateData["areano"]);
                        dbhelper.AddParameter("@desEndDate", updateData["desenddate"]);
                        dbhelper.AddParameter("@accountNumber", updateData["accountnumber"]);
                        dbhelper.AddParameter("@regDate", DateTime.Parse(updateData["regtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                        dbhelper.AddParameter("@posdno", updateData["posdno"]);
                        dbhelper.AddParameter("@desposdno", updateData["desposdno"]);
                        dbhelper.AddParameter("@posUserCount", updateData["posusercount"]);
                        dbhelper.AddParameter("@desposUserCount", updateData["desposusercount"]);
                        // The cached desStr is taken from the "encryptStr" key, while
                        // updateCacheInfo takes it from "encrptvalid".
                        dbhelper.AddParameter("@desStr", updateData["encryptStr"]);
                        dbhelper.AddParameter("@limitday", updateData["limitday"]);
                        dbhelper.AddParameter("@rgDay", updateData["rgday"]);
                        dbhelper.AddParameter("@desRgDay", updateData["desrgday"]);
                        dbhelper.AddParameter("@rgCheckDate", DateTime.Parse(updateData["rgcheckdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                        dbhelper.AddParameter("@desRgCheckDate", updateData["desrgcheckdate"]);
                        dbhelper.AddParameter("@DogNumber", mdogNo);
                        dbhelper.AddParameter("@PollCode", AppUtils.posOmEncrypt(updateData["registercode"].ToString(), mdogNo));
                        // Any flag other than 1 is normalized to 0, matching the two modes stored
                        // in VirtualDirectoryWithAccount.
                        dbhelper.AddParameter("@flag", flag == 1 ? 1 : 0);
                        dbhelper.AddParameter("@Version", productName);
                        dbhelper.AddParameter("@rwxrgcheckdate", DateTime.Parse(updateData["rgcheckdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                        // RWXsysadmin stores an MD5 of rgday as desrgday, while the
                        // VirtualDirectoryWithAccount row takes desrgday exactly as supplied.
                        dbhelper.AddParameter("@rwxdesrgday", AppUtils.GetMd5(updateData["rgday"].ToString()));

                        // The RWXsysadmin row is matched by version and the cache rows by dog
                        // number and flag; setting IsSysEdit=1 makes loadConfigDb read rgday and
                        // related values from these rows.
                        string sql = string.Format(
                        @" UPDATE   [{0}].dbo.RWXsysadmin SET rgday=@rgDay,rgcheckdate=@rwxrgcheckdate,desrgday=@rwxdesrgday WHERE Version=@Version

                            UPDATE  [{0}].dbo.VirtualDirectoryWithAccount 
                            SET     PollCode=@PollCode,
                                    UserNumber=@UserNumber,
                                    RegisterName=@RegisterName,
                                    corpName=@RegisterName,
                                    FirstUseDate=@FirstUseDate,
                                    EndDate=@EndDate,
                                    desUserNumber=@desUserNumber,
                                    productNo=@productNo,
                                    UserCardNo=@UserCardNo,
                                    area=@area,
                                    desEndDate=@desEndDate,
                                    accountNumber=@accountNumber,
                                    regDate=@regDate,
                                    posdno=@posdno,
                                    desposdno=@desposdno,
                                    posUserCount=@posUserCount,
                                    desposUserCount=@desposUserCount,
                                    desStr=@desStr,
                                    limitday=@limitday,
                                    rgDay=@rgDay,
                                    rgCheckDate=@rgCheckDate,
                                    desRgDay=@desRgDay,
                                    desRgCheckDate=@desRgCheckDate,
                                    IsSysEdit=1
                            WHERE   DogNumber=@DogNumber
	                                AND flag=@flag", dbName);
                        dbhelper.ExecuteNonQuerySQL(sql);
                        return 0;
                    }
                }
                // For code 8192, DeleteDog is called with mdogNo and productName, and then the
                // code itself is returned.
                if (updateData["DogErrorCode"].ToString() == "8192")
                {
                    DeleteDog(mdogNo, productName, sysdataDbConStr);
                }
                // The unboxing cast needs a boxed int; a string or other type throws, so the catch
                // returns 2.
                return (int)updateData["DogErrorCode"];
            }
            catch (Exception)
            {
                // Any failure, including a missing key or a bad date, reports the same code 2 that
                // updateCacheInfo uses.
                return 2;
            }
        }

        public static void writeFxMasterDbLog(string productName,string sysdataDbConStr, string logString)
        {
            using (DbHelper dbHelper = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                dbHelper.AddParameter("@productName", productName);
                dbHelper.AddParameter("@logString", logString);
                // Overwrites productLog on the RensatraSysadmin row for this version instead of
                // appending to it; if no row matches, nothing is written.
                int retValue = dbHelper.ExecuteNonQuerySQL("update RensatraSysadmin set productLog = @logString where [version] = @productName");
            }
        }
    }
}
