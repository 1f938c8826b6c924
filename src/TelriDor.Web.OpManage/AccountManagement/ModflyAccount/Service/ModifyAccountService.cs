/*
 * Loads one account set's settings from its own database and from the master database into an
 * AccountSettingDto, and writes an edited DTO back. The readers each call Open on the context they
 * are given and read one group of settings. MapToAccount merges their results with the account
 * list row. doModifyAccount checks the code and name first, then begins a transaction and runs the
 * classify check and the update steps on one shared context. Every step calls ChangeDatabase
 * itself before running SQL, so a step never depends on which database the previous step left
 * selected.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto;
using TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Service
{
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class  ModifyAccountService  : Galbenia.Dependency.ITransientDependency
    {
        #region 成员属性

        /// <summary>
        /// Factory that doModifyAccount uses to open its master-database context; only the
        /// constructor sets it.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Logger that CheckProductClassify uses to record a failed procedure call; it starts as
        /// IocInstance.Log and can be replaced through the setter.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;


        #endregion

        #region DI注入方式构造函数

        public ModifyAccountService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        #endregion

        #region 获取需要的字段
        /// <summary>
        /// Opens db and reads the bas_BType row whose TypeID is '00000', joined to its
        /// Bas_BType_Assist details. Because of the left join the row still comes back when no
        /// assist row exists, with the assist columns null. TOP 1 with SingleOrDefault yields null
        /// when no such row exists.
        /// </summary>
        public Bas_BtypeDto get_BtypeInfo(IDbContext db)
        {
          
            db.Open();
            Bas_BtypeDto result = new Bas_BtypeDto();
            string sql = @" SELECT TOP 1 usercode,fullname,name, telandaddress,postcode,taxnumber,bankandacount,comment,tel1,bank FROM bas_BType b left join Bas_BType_Assist a on b.bid=a.bid WHERE TypeID ='00000'  ";
            return  db.Query<Bas_BtypeDto>(sql).SingleOrDefault();
        }

        /// <summary>
        /// Reads the company name and phone from FMD_Company in the master context, for the company
        /// id held in the session. Unlike the other readers it does not call Open. The returned DTO
        /// is never null: when no row matches, its fields keep their defaults. UserCode is filled
        /// from FullName, so both carry the company name.
        /// </summary>
        public Bas_BtypeDto get_SaasBtypeInfo(IDbContext dbMaster)
        {
            Bas_BtypeDto result = new Bas_BtypeDto();
            string sql = @"select top 1 FullName,Tel Tel1 from FMD_Company where id=@companyid";
            var saasinfo =  dbMaster.Query<Bas_BtypeDto>(sql, new { companyid = SessionManager.CompanyID }).SingleOrDefault();
            if (saasinfo != null)
            {
                result.FullName = saasinfo.FullName;
                result.UserCode = saasinfo.FullName;
                result.Tel1 = saasinfo.Tel1;
            }

            return result;
        }

        /// <summary>
        /// COUNT always produces exactly one row, so isOpenBill arrives even when no row matches
        /// the filter; in that case it holds 0 rather than the DTO being null.
        /// </summary>
        public SysSTypeConfigDTO get_OpenBill(IDbContext db)
        {
            db.Open();
            SysSTypeConfigDTO result = new SysSTypeConfigDTO();
           
            string sql = @" SELECT COUNT(*) isOpenBill  FROM Sys_SType_UserConfig where  configno=1 and value='1' ";
            return db.Query<SysSTypeConfigDTO>(sql).SingleOrDefault();
        }

        /// <summary>
        /// When no 'inicanmodify' row exists, a blank DTO is returned instead of null, so
        /// MapToAccount can read it without a check. If several rows carry that name,
        /// SingleOrDefault throws.
        /// </summary>
        public SysUserConfigDto get_SysUserConfig(IDbContext db)
        {
            db.Open();
            SysUserConfigDto result = new SysUserConfigDto();
            string sql = @" SELECT value as [inicanmodify]  FROM sys_userconfig where configname='inicanmodify' ";
            result =db.Query<SysUserConfigDto>(sql).SingleOrDefault();
            return result ?? new SysUserConfigDto();
        }

        /// <summary>
        /// Same pattern as get_SysUserConfig, for the 'ifValidateAccount' row of Sys_SysData: a
        /// missing row gives a blank DTO, and duplicate rows make SingleOrDefault throw.
        /// </summary>
        public SysSysdataDTO get_SysData(IDbContext db)
        {
            db.Open();
            SysSysdataDTO result = new SysSysdataDTO();
            string sql = @" SELECT subvalue as ifValidateAccount  FROM  dbo.Sys_SysData WHERE SubName = 'ifValidateAccount' ";
            result = db.Query<SysSysdataDTO>(sql).SingleOrDefault();
            return result ?? new SysSysdataDTO();
        }

        /// <summary>
        /// Fetches the calculation parameters in one query. It reads the named sys_Userconfig
        /// entries, adds a computed 'isHavePeriod' row holding the Ac_Period row count as text, and
        /// reads the FYear and Period entries. Each row's value is then copied onto the DTO
        /// property whose name matches, ignoring case.
        /// </summary>
        public CalculationParamsDto GetDefaultValue(IDbContext db)
        {
            db.Open();
            CalculationParamsDto result = new CalculationParamsDto();
            var data = db.Query<CalculationParamsDto>(@"
                SELECT  	ConfigName, Value
                FROM dbo.sys_Userconfig
                WHERE ConfigName in
	                (
		                'bwbcode',
		                'bwbcodefullname',
		                'isfreeitem',
		                'isforeigncurrency',
                        'aloneusebsys',
                        'stypeindependentopen',
                        'assets',
                        'doubleunit'
	                )
                UNION ALL
                SELECT 'isHavePeriod' ,CONVERT(VARCHAR(5),(SELECT COUNT(1) FROM Ac_Period))
                UNION ALL
                SELECT  ConfigName,Value FROM dbo.sys_Userconfig WHERE ConfigName in	('FYear'	,'Period')").ToList();
            // Every row is tested against every name, so if a name appears twice the later row's
            // value wins.
            foreach (var item in data)
            {
                if (item.ConfigName.ToLower() == "ishaveperiod")
                {
                    result.IsHavePeriod = item.Value;
                }

                if (item.ConfigName.ToLower() == "doubleunit")
                {
                    result.DoubleUnit = item.Value;
                }

                if (item.ConfigName.ToLower() == "fyear")
                {
                    result.FYear = item.Value;
                }

                if (item.ConfigName.ToLower() == "period")
                {
                    result.Period = item.Value;
                }

                if (item.ConfigName.ToLower() == "bwbcode")
                {
                    result.BwbCode = item.Value;
                }

                if (item.ConfigName.ToLower() == "bwbcodefullname")
                {
                    result.BwbCodeFullName = item.Value;
                }

                if (item.ConfigName.ToLower() == "aloneusebsys")
                {
                    result.Aloneusebsys = item.Value;
                }
                if (item.ConfigName.ToLower() == "isfreeitem")
                {
                    result.IsFreeItem = item.Value;
                }
                if (item.ConfigName.ToLower() == "isforeigncurrency")
                {
                    result.IsForeignCurrency = item.Value;
                }
            }

            // When Ac_Period is empty the computed row reads '0', so FYear and Period become empty
            // strings even if sys_Userconfig stores values for them.
            result.FYear = data == null || result.IsHavePeriod == "0" ? "" : result.FYear;
            result.Period = data == null || result.IsHavePeriod == "0" ? "" : result.Period;
            return result;
        }

        /// <summary>
        /// Reads every sys_DigitConfiguration row and copies DecimalDigit and NumberFormat for the
        /// eight known column names into the matching pair of DTO properties. Names match
        /// case-sensitively, so a row named 'Qty' instead of 'qty' is ignored. A column with no row
        /// keeps its default values. UpdateDigitConfiguration writes these same eight names back.
        /// </summary>
        public DigitConfigrationDto BildDigitConfiguration(IDbContext db)
        {

            db.Open();
            DigitConfigrationDto result = new DigitConfigrationDto();
            var digitletcontrol = db.Query<DigitColumDto>(@"select * from sys_DigitConfiguration").ToList();
            for (int i = 0; i < digitletcontrol.Count; i++)
            {
                if (digitletcontrol[i].ColumnName == "qty")
                {
                    result.Qty = digitletcontrol[i].DecimalDigit;
                    result.QtyNumberFormat= digitletcontrol[i].NumberFormat;
                }

                if (digitletcontrol[i].ColumnName == "price")
                {
                    result.Price = digitletcontrol[i].DecimalDigit;
                    result.PriceNumberFormat = digitletcontrol[i].NumberFormat;
                }

                if (digitletcontrol[i].ColumnName == "total")
                {
                    result.Total = digitletcontrol[i].DecimalDigit;
                    result.TotalNumberFormat = digitletcontrol[i].NumberFormat;
                }
                if (digitletcontrol[i].ColumnName == "discount")
                {
                    result.Discount = digitletcontrol[i].DecimalDigit;
                    result.DiscountNumberFormat = digitletcontrol[i].NumberFormat;
                }
                if (digitletcontrol[i].ColumnName == "tax")
                {
                    result.Tax = digitletcontrol[i].DecimalDigit;
                    result.TaxNumberFormat = digitletcontrol[i].NumberFormat;
                }
                if (digitletcontrol[i].ColumnName == "exchangeRate")
                {
                    result.ExchangeRate = digitletcontrol[i].DecimalDigit;
                    result.ExchangeRateNumberFormat = digitletcontrol[i].NumberFormat;
                }
                if (digitletcontrol[i].ColumnName == "percentage")
                {
                    result.Percentage = digitletcontrol[i].DecimalDigit;
                    result.PercentageNumberFormat = digitletcontrol[i].NumberFormat;
                }
                if (digitletcontrol[i].ColumnName == "translateRate")
                {
                    result.TranslateRate = digitletcontrol[i].DecimalDigit;
                    result.TranslateRateNumberFormat = digitletcontrol[i].NumberFormat;
                }
            }
          
            return result;
        }

        #endregion

        #region 映射修改后的账套
        /// <summary>
        /// Fills result in place from the readers' outputs and also returns it. Every argument is
        /// read without a null check, so none of them may be null.
        /// </summary>
        public AccountSettingDto MapToAccount(AccountSettingDto result, AccountManageDto accountinfo, Bas_BtypeDto btype, CalculationParamsDto calcula, DigitConfigrationDto digit, SysSTypeConfigDTO openbill, SysUserConfigDto userconfig, SysSysdataDTO sysdata)
        {
            result.ID = accountinfo.ID;
            result.DbName = accountinfo.DbName;   
            result.ACode = accountinfo.ACode;
            result.AName = accountinfo.AName;
            result.Display = accountinfo.Display;
            result.Actived = accountinfo.Actived;
            result.CreateTime = accountinfo.CreateTime;
            result.DisplayOrder = accountinfo.DisplayOrder;
            result.Ver = accountinfo.Ver;
            result.Pro = accountinfo.Pro;

            result.UserCode = btype.UserCode;
            result.FullName = btype.FullName;
            result.Name = btype.Name;
            result.TelAndAddress = btype.TelAndAddress;
            result.Tel1 = btype.Tel1;
            result.PostCode = btype.PostCode;
            result.TaxNumber = btype.TaxNumber;
            result.Bank = btype.Bank;
            result.BankAndAcount = btype.BankAndAcount;
            result.Comment = btype.Comment;

            result.ConfigName = calcula.ConfigName;
            result.Value = calcula.Value;
            result.FYear = calcula.FYear;
            result.Period = calcula.Period;
            result.DoubleUnit = calcula.DoubleUnit;
            result.IsHavePeriod = calcula.IsHavePeriod;
            result.BwbCode = calcula.BwbCode;
            result.BwbCodeFullName = calcula.BwbCodeFullName;
            result.Aloneusebsys = calcula.Aloneusebsys;
            result.IsFreeItem = calcula.IsFreeItem;
            result.IsForeignCurrency = calcula.IsForeignCurrency;

            result.Qty = digit.Qty;
            result.Price = digit.Price;
            result.Total = digit.Total;
            result.Discount = digit.Discount;
            result.Tax = digit.Tax;
            result.ExchangeRate = digit.ExchangeRate;
            result.Percentage = digit.Percentage;
            result.TranslateRate = digit.TranslateRate;

            result.QtyNumberFormat = digit.QtyNumberFormat;
            result.PriceNumberFormat = digit.PriceNumberFormat;
            result.TotalNumberFormat = digit.TotalNumberFormat;
            result.DiscountNumberFormat = digit.DiscountNumberFormat;
            result.TaxNumberFormat = digit.TaxNumberFormat;
            result.ExchangeRateNumberFormat = digit.ExchangeRateNumberFormat;
            result.PercentageNumberFormat = digit.PercentageNumberFormat;
            result.TranslateRateNumberFormat = digit.TranslateRateNumberFormat;

            result.inicanmodify = userconfig.inicanmodify;
            result.ifValidateAccount = sysdata.ifValidateAccount;
            result.prodcutClassify = accountinfo.ProdcutClassify;
            // Both properties start equal here; UpdateSysDataClassify writes only when the edited
            // prodcutClassify no longer matches oldproductClassify.
            result.oldproductClassify = accountinfo.ProdcutClassify;
            result.isOpenBill = openbill.isOpenBill;

            return result;
        }

        /// <summary>
        ///  账套编号与账套名称不能重复
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="conn"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool CheckAccountReplay(AccountSettingDto dto, IDbContext conn, ref ResultInfo result)
        {

            // A null code or name is treated as empty and surrounding spaces are ignored, so ' A1'
            // and 'A1 ' are rejected as equal, and so are two nulls.
            if ((dto.ACode ?? "").Trim() == (dto.AName ?? "").Trim())
            {
                //账套编号与账套名称不能相同
                result.Code = "ACCOUNT_REPLAY";
                result.Msg = "账套编号与账套名称不能完全相同";
                return false;

            }
            // A clash needs both the code and the name to match another row, and the row being
            // edited is excluded by id. For example, keeping code A1 with a new name passes even
            // if another row already uses A1 with a different name, and saving an unchanged
            // account also passes.
            string sql = "SELECT COUNT(1)  as rowcount FROM fmd_accountlist WHERE (ACode=@acode AND AName=@aname)  AND id<>@id";

            var parameters = new SqlDbParameters();
            parameters.Add("@acode", dto.ACode);
            parameters.Add("@aname", dto.AName);
            parameters.Add("@id", dto.ID);

            var num = conn.ExecuteSingle<int>(sql, parameters);
            if (num > 0)
            {
                result.Code = "ACCOUNT_ROWCOUNT_1";
                result.Msg = "列表中已经存在相同的账套编号与账套名称";
                return false;
            }

            return true;
        }

       
        /// <summary>
        /// Switches db to the account database and runs Gp_AccountProductClassify with the
        /// requested classify. Any exception is logged and turned into false, with code
        /// ACCOUNT_CLASSIFY. The message is chosen by the requested value: 1 gets the first text,
        /// every other value the second. Because the exception is caught here, callers roll back
        /// themselves.
        /// </summary>
        private bool CheckProductClassify(IDbContext db, AccountSettingDto dto, string dbName, ref ResultInfo result)
        {
            db.ChangeDatabase(dbName);
           var parameters = new SqlDbParameters();
            parameters.Add("@productClassify", dto.prodcutClassify);
            try
            {
                db.Execute("Gp_AccountProductClassify", parameters, commandType: System.Data.CommandType.StoredProcedure);
                return true;
            }catch(Exception ex)
            {
                Logger.Log(LogLevel.Error, ex.Message, ex);
                result.Msg = (dto.prodcutClassify == 1) ? "生产制造版本必须使用移动加权 或 全月平均成本算法，当前账套不符合规则不能切换" : "要切换为基础版，不能有生成相关的草稿单据和过账单据，当前账套不符合规则不能切换";
                result.Code = "ACCOUNT_CLASSIFY";
                return false; 
            }
        }
        /// <summary>
        /// Saves an edited account on one master context. It returns an error if no FMD_AccountList
        /// row has dto.ID, then runs the code and name check before any transaction begins. Those
        /// two early returns therefore need no rollback and skip the cache invalidation in the
        /// finally block. On success it returns a fresh ResultInfo.
        /// </summary>
        public ResultInfo doModifyAccount(AccountSettingDto dto)
        {
            using (IDbContext db = DbContextFacotry.CreateFxMaster())
            {
                // The companyid read here is used later as the key for cache invalidation.
                var fxmasterCompanyInfo = db.Query("SELECT TOP 1 id,companyid FROM dbo.FMD_AccountList where id=@accountID", new { accountID = dto.ID }).FirstOrDefault();
                if (fxmasterCompanyInfo == null)
                {
                    return new ResultInfo().ToError("账套信息不存在");
                }
                //判断账套ID、绑定的编码是否已经存在记录
                string FxMasterDbName = ConnectionUtils.GetFxMasterDBName;
                ResultInfo result = new ResultInfo();
                // This check runs while db is still on the master database, where fmd_accountlist
                // lives.
                if (!CheckAccountReplay(dto, db, ref result))
                {
                    return result;
                }

                db.BeginTransaction();
                try
                {
                    // 检验切换生产制造版本与状态
                    if (!CheckProductClassify(db, dto, dto.DbName, ref result))
                    {
                        // CheckProductClassify catches its own exception, so the rollback has to
                        // be explicit here.
                        db.Rollback();
                        return result;
                    }

                    // UpdateAccountlist is given the master database name, while the remaining
                    // steps target dto.DbName.
                    UpdateAccountlist(dto, db, FxMasterDbName);
                    UpdateSysData(dto, db, dto.DbName);
                    // SaveCorp throws when the company row is missing; the catch below then rolls
                    // back the updates already made.
                    SaveCorp(dto, db, dto.DbName);
                    doSaveModify(dto, db, dto.DbName);
                    SaveSysData(dto, db, dto.DbName);
                    SaveSys_SType_UserConfig(dto, db, dto.DbName);
                    UpdateDigitConfiguration(dto, db, dto.DbName);
                    UpdateSysDataClassify(dto, db, dto.DbName);

                    db.Commit();

                    return new ResultInfo();
                }
                catch (System.Exception ex)
                {
                    // Any failing step lands here: everything is rolled back and the caller gets
                    // code ERROR.
                    db.Rollback();
                    ResultInfo resultinfo = new ResultInfo();
                    // Only the log key reaches the caller, as Msg 'LogID=' followed by the key;
                    // the exception itself stays in the log.
                    var errorkey = IocInstance.Log.Error(ex);
                    resultinfo.Msg = $"LogID={errorkey}";
                    resultinfo.Code = "ERROR";

                    return resultinfo;
                }
                finally
                {
                    // Runs after a commit, a rollback or an error return alike. It drops the
                    // cached digit, user config, master and system data settings so the next read
                    // sees the database. The entries are keyed by the account id and the company
                    // id read at the start.
                    DigitConfigSetting.InvalidateCache(dto.ID, fxmasterCompanyInfo.companyid);

                    UserConfigSetting.InvalidateCache(dto.ID, fxmasterCompanyInfo.companyid);

                    //清除masterdb服务属性
                    MasterConfigSettings.InvalidateCache();

                    SysDataSetting.InvalidateCache(dto.ID, fxmasterCompanyInfo.companyid);
                }
            }
        }

        /// <summary>
        /// 修改切换生产制造版本的状态
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="db"></param>
        /// <param name="dbName"></param>
        private void UpdateSysDataClassify(AccountSettingDto dto, IDbContext db, string dbName)
        {
            // The database switch comes before the unchanged check, so even a skipped call leaves
            // db on dbName.
            db.ChangeDatabase(dbName);
            if (dto.prodcutClassify == dto.oldproductClassify)
            {
                return;
            }

            // Stores the new classify as the SubValue of the 'prodcutclassify' row.
            var sqlClassify = "update sys_sysdata set SubValue=@productClassify where subname='prodcutclassify'";

            var parameters = new SqlDbParameters();
            parameters.Add("@productClassify", dto.prodcutClassify);

            db.Execute(sqlClassify, parameters);
        }

        /// <summary>
        /// 修改账套数据库编码和名称
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="db"></param>
        /// <param name="dbName"></param>
        private void UpdateAccountlist(AccountSettingDto dto, IDbContext db, string dbName)
        {
            // Callers pass the master database name here, so the account list row with this id
            // gets the new code and name.
            db.ChangeDatabase(dbName);
            var sqlToB = "update fmd_accountlist set acode=@acode,aname=@aname where id=@id";

            var parameters = new SqlDbParameters();
            parameters.Add("@acode", dto.ACode);
            parameters.Add("@aname", dto.AName);
            parameters.Add("@id", dto.ID);

            db.Execute(sqlToB, parameters);
        }//UpdateAccountlist 

        /// <summary>
        /// 更新财务档账套编号和账套名称
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="db"></param>
        /// <param name="dbName"></param>
        private void UpdateSysData(AccountSettingDto dto, IDbContext db, string dbName)
        {
            db.ChangeDatabase(dbName);
            // One UPDATE sets three rows chosen by SubName. The IN list limits it to those rows,
            // since any other row would match no CASE branch and receive NULL.
            string source = "UPDATE Sys_SysData SET SubValue= CASE SubName WHEN 'ACode' THEN @Acode WHEN 'AName' THEN @AName WHEN 'ProductType' ";
            source += "THEN @ProductTag END WHERE SubName IN ('ACode','AName','ProductType')";
            var parameters = new SqlDbParameters();
            parameters.Add("@Acode", dto.ACode);
            parameters.Add("@AName", dto.AName);
            // ProductType comes from VersionInfo, not from the DTO, so every save stamps the
            // running product tag.
            parameters.Add("@ProductTag", VersionInfo.ProductTag.ToString());

            db.Execute(source, parameters);
        }

        private void SaveSys_SType_UserConfig(AccountSettingDto dto, IDbContext db, string dbname)
        {
            db.ChangeDatabase(dbname);
            // Looks up the SID of the bas_stype whose typeid is named by the 'defaultstypeid' user
            // config entry; when no positive SID comes back, nothing is written.
            var getDCSID = @"SELECT top 1 [sid] FROM bas_stype  where typeid IN(SELECT value FROM sys_UserConfig where configName='defaultstypeid')";
            int defaultSID = db.ExecuteSingle<int>(getDCSID, null);
            if (defaultSID <= 0)
            {
                return;
            }
            string valuesParam = "ConfigNo,SID,Value,EID";
            StringBuilder sqlsb = new StringBuilder();
            // The FYear and Period rows for that SID are deleted and then both reinserted from a
            // VALUES list, so rows that did not exist yet are created as well. The SID, the enum
            // numbers and the session EID are formatted into the text, while FYear and Period are
            // passed as parameters.
            sqlsb.AppendFormat("DELETE FROM [Sys_SType_UserConfig] WHERE SID={0} AND ConfigNo IN({1},{2}); ", defaultSID, (int)Sys_SType_Config_Enum.FYear, (int)Sys_SType_Config_Enum.Period);
            sqlsb.Append($"INSERT INTO [Sys_SType_UserConfig]( {valuesParam} )");
            sqlsb.Append($"SELECT  {valuesParam}  FROM ( ");
            sqlsb.AppendFormat(" VALUES({0},{1},@FYear,{2} )", (int)Sys_SType_Config_Enum.FYear, defaultSID, SessionManager.EID);
            sqlsb.AppendFormat(",({0},{1},@Period,{2} )", (int)Sys_SType_Config_Enum.Period, defaultSID, SessionManager.EID);
            sqlsb.Append($" )tb( {valuesParam} )");
            var parameters = new SqlDbParameters();
            parameters.Add("@FYear", dto.FYear);
            parameters.Add("@Period", dto.Period);
            db.Execute(sqlsb.ToString(), parameters);
        }

        /// <summary>
        /// 修改账套--原TelriDor8.0-dll
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="db"></param>
        /// <param name="dbname"></param>
        public void doSaveModify(AccountSettingDto dto, IDbContext db, string dbname)
        {
            // Passes BwbCode, BwbCodeFullName and Aloneusebsys to the Gp_UpdateModflyAccount
            // procedure in the account database.
            db.ChangeDatabase(dbname);
            var proc = new
            {
                BwbCode = dto.BwbCode,
                BwbCodeFullName = dto.BwbCodeFullName,
                Aloneusebsys = dto.Aloneusebsys
            };

            db.ExecuteNonQueryProcedure("Gp_UpdateModflyAccount", proc);
        }

    
        /// <summary>
        /// 更新服务器株套的公司信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="db"></param>
        public void SaveCorp(AccountSettingDto data, IDbContext db, string dbname)
        {
            db.ChangeDatabase(dbname);
            // The bas_btype row with TypeID '00000' must exist; otherwise EnCodeException aborts
            // the save.
            bool flag = IsExistComInfo(data, db, dbname);
            if (!flag)
            {
                throw new EnCodeException("ComInfoNotExists", "不存在该公司信息！");
            }
            try
            {
                // Builds one batch. It always updates the name fields of that bas_btype row, then
                // appends an insert or an update of Bas_BType_Assist, and runs everything in a
                // single Execute.
                string sqltext = @"update bas_btype set usercode=@usercode,
                                        fullname=@fullname,
                                        Name  = @Name where typeid='00000';
                                       ";

                var param = new SqlDbParameters();
                param.Add("@usercode", data.UserCode);
                param.Add("@fullname", data.FullName);
                param.Add("@Name", data.Name);

                //must判断是否存在公司信息
                IHashObject currow = db.SelectFirstRow("select bid from bas_btype where typeid='00000'");
                // The bid becomes text, or an empty string when the column is null.
                string currid = currow["bid"] ==null?"": currow["bid"].ToString();

                DataTable dt = db.QueryDataTable("select bid from Bas_BType_Assist where bid=(select bid from bas_btype where typeid='00000') ");

                // With no assist row yet, one is inserted keyed by the company bid; otherwise the
                // existing row is updated in place.
                if (dt.Rows.Count <= 0)//insert
                {
                    sqltext += @" insert into Bas_BType_Assist (bid ,telandaddress,postcode,tel1,taxnumber,bank,bankandacount,comment) values(@bid,@telandaddress,@postcode,@tel1,@taxnumber,@bank,@bankandacount,@comment)";

                }
                else //update
                {
                    sqltext += @" update Bas_BType_Assist set telandaddress=@telandaddress,postcode=@postcode,tel1=@tel1,taxnumber=@taxnumber,bank=@bank,bankandacount=@bankandacount,comment=@comment where bid= @bid;";
                }

                // @bid and the assist fields are added in both branches, because the insert and
                // the update read the same parameters.
                param.Add("@bid", currid);
                param.Add("@telandaddress", data.TelAndAddress);
                param.Add("@postcode", data.PostCode);
                param.Add("@tel1", data.Tel1);
                param.Add("@taxnumber", data.TaxNumber);
                param.Add("@bank", data.Bank);
                param.Add("@bankandacount", data.BankAndAcount);
                param.Add("@comment", data.Comment);

                db.Execute(sqltext, param);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 检查是否存在公司信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private bool IsExistComInfo(AccountSettingDto data, IDbContext db, string dbname)
        {


            // data and dbname are not read, so the count runs on whatever database db has
            // selected, which SaveCorp sets just before calling. Any count above zero means the
            // row exists.
            string sql = "select count(*) as num from bas_btype where typeid='00000'";

            var param = new SqlDbParameters();


            int num = db.ExecuteScalar<int>(sql, param);
            if (num <= 0)
            {
                return false;
            }
            return true;
        }


        public void SaveSysData(AccountSettingDto data, IDbContext db, string dbname)
        {
            // Saves the two Bwb settings through Web_SaveConfig, one procedure call per config
            // name, sending null values as empty strings.
            Galbenia.Web.Script.HashObject paramsAll = new Galbenia.Web.Script.HashObject();

            paramsAll["bwbcode"] = data.BwbCode;
            paramsAll["bwbcodefullname"] = data.BwbCodeFullName;

            db.ChangeDatabase(dbname);
            foreach (var item in paramsAll)
            {
                string itemvalue = item.Value == null ? "" : item.Value.ToString();
                //构造调用存储参数
                var proc = new SqlDbParameters();
                proc.Add("@ConfigName", item.Key);
                proc.Add("@value", itemvalue == null ? string.Empty : itemvalue);

                db.ExecuteNonQueryProcedure("Web_SaveConfig", proc, null);
            }//foreach
        }

        public void UpdateDigitConfiguration(AccountSettingDto dto, IDbContext db, string dbname)
        {
            db.ChangeDatabase(dbname);
            

            // Writes the eight digit settings back with one UPDATE per ColumnName, using the names
            // BildDigitConfiguration reads. A name with no matching row updates nothing and is not
            // inserted.
            foreach (var item in new List<DigitColumDto>() {
                   new DigitColumDto()
                   {
                       ColumnName = "qty",
                       DecimalDigit = dto.Qty,
                       NumberFormat = dto.QtyNumberFormat,
                   },
                   new DigitColumDto()
                   {
                       ColumnName = "price",
                       DecimalDigit = dto.Price,
                       NumberFormat = dto.PriceNumberFormat,
                   }
                ,
                   new DigitColumDto()
                   {
                       ColumnName = "total",
                       DecimalDigit = dto.Total,
                       NumberFormat = dto.TotalNumberFormat,
                   },
                   new DigitColumDto()
                   {
                       ColumnName = "discount",
                       DecimalDigit = dto.Discount,
                       NumberFormat = dto.DiscountNumberFormat,
                   }
                ,
                   new DigitColumDto()
                   {
                       ColumnName = "tax",
                       DecimalDigit = dto.Tax,
                       NumberFormat = dto.TaxNumberFormat,
                   }
                ,
                   new DigitColumDto()
                   {
                       ColumnName = "exchangeRate",
                       DecimalDigit = dto.ExchangeRate,
                       NumberFormat = dto.ExchangeRateNumberFormat,
                   }
                ,
                   new DigitColumDto()
                   {
                       ColumnName = "percentage",
                       DecimalDigit = dto.Percentage,
                       NumberFormat = dto.PercentageNumberFormat,
                   }
                ,
                   new DigitColumDto()
                   {
                       ColumnName = "translateRate",
                       DecimalDigit = dto.TranslateRate,
                       NumberFormat = dto.TranslateRateNumberFormat,
                   }
                })
            {
                var param = new SqlDbParameters();
                param.Add("@itemName", item.ColumnName);
                param.Add("@DecimalDigit", item.DecimalDigit);
                param.Add("@NumberFormat", item.NumberFormat);
                db.Execute("UPDATE sys_DigitConfiguration SET DecimalDigit=@DecimalDigit,NumberFormat=@NumberFormat WHERE ColumnName=@itemName", param, null);
            }
          
        }
        #endregion

        #region 修改生产制造版本
        /// <summary>
        /// Runs the classify check and the account list, system data and classify updates on a
        /// context the caller supplies. It does not begin or commit a transaction and does not
        /// invalidate caches. It saves neither the company fields nor the digits. When the check
        /// fails it rolls db back itself.
        /// </summary>
        public ResultInfo DoModifyProdcutClassify(AccountSettingDto dto, string fxMasterDbName, IDbContext db)
        {
            ResultInfo result = new ResultInfo();
           
            // 检验切换生产制造版本与状态
            if (!CheckProductClassify(db, dto, dto.DbName, ref result))
            {
                db.Rollback();
                return result;
            }

            // fxMasterDbName sends the account list update to the master database.
            UpdateAccountlist(dto, db, fxMasterDbName);
            UpdateSysData(dto, db, dto.DbName);
            UpdateSysDataClassify(dto, db, dto.DbName);

            return result;
        }


        #endregion
    }

}
