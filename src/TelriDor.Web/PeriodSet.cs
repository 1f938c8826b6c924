/*
 * Builds and saves an account set's setup page. It covers fiscal years and their accounting
 * periods, company details, base currency, product classification and decimal precision settings.
 * On load, Initialize calls BindInitialData, which opens one account connection and fills Context
 * with the year list, the current settings from AccountInfo, the periods of the configured year
 * and the periods grouped by year. In SaaS mode it then overlays account code, name and company
 * name from the master database. Save runs its write steps in one transaction on the account
 * connection, in a fixed order ending with ActiveAccount. It then clears four caches and marks the
 * account active in the master database, outside that transaction.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TelriDor.Web
{
    /// <summary>
    /// 会计期间
    /// </summary>
    [NeedLogin]
    public class PeriodSet : ParamsPagerController
    {
        /// <summary>
        /// Calls the base initialization first, then loads every value the page reads from Context.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.BindInitialData();
        }

        public void BindInitialData()
        {
            // Declared outside the using block because the SaaS branch below reads it after the
            // account connection is closed.
            AccountSettingDto data = null;

            using (IDbContext db = this.CreateConn())
            {
                // 年份
                var fyearDatas = db.Select("select CAST(FYear as int) as id,FYear as text from Ac_Period group by FYear order by FYear");
                // When no year rows come back, one entry for the current calendar year is added so
                // the year list shown is never empty.
                if (fyearDatas == null || fyearDatas.Count <= 0)
                {
                    fyearDatas.Add(new HashObject() { { "id", DateTime.Now.Year }, { "text", DateTime.Now.Year.ToString() } });
                }
                this.Context["fyearlist"] = fyearDatas;
                // AccountInfo must run before GetPeriodList, because the year passed to it is the
                // FYear setting AccountInfo reads, or today's year when that is missing.
                data = this.AccountInfo(db);

                this.Context["fperiodlist"] = this.GetPeriodList(data.FYear, db);
                // periodgroup holds the periods keyed by year text, while fperiodlist holds only
                // the configured year.
                this.Context["periodgroup"] = GetAllPeriodList(db);
            }

            // In SaaS mode, account code, name and company name come from the master database and
            // replace the values AccountInfo read; AccountInfo skips ACode and AName in this mode.
            if (MasterConfigSettings.IsSaas)
            {
                using (IDbContext masterDb = this.CreateMasterCon())
                {
                    UpdateData(masterDb, data);
                }
            }

            this.Context["data"] = data;
        }
        /// <summary>
        /// Overlays master database values onto data in place. Account code and name come from the
        /// account list row for the session's account id and stay unchanged when no row is found. A
        /// non-empty company full name is written to both FullName and UserCode, so UserCode ends
        /// up equal to the full name.
        /// </summary>
        public void UpdateData(IDbContext db, AccountSettingDto data)
        {
            var parmas = new SqlDbParameters();
            parmas.Add("@accountid", SessionManager.AccountId());
            IHashObject account = db.SelectFirstRow("select ACode,AName,DBName from FMD_AccountList where id=@accountid", parmas);

            if (account != null)
            {
                data.ACode = account.GetValue<string>("acode");
                data.AName = account.GetValue<string>("aname");
            }

            //查询公司信息
            var parmas2 = new SqlDbParameters();
            parmas2.Add("@companyid", SessionManager.CompanyID);
            IHashObject company = db.SelectFirstRow("select top 1 FullName,Tel from FMD_Company where id=@companyid", parmas2);

            if (company != null)
            {
                string FullName = company.GetValue<string>("fullname");
                if (!string.IsNullOrEmpty(FullName))
                {
                    data.FullName = FullName;
                    data.UserCode = FullName;
                }
            }
        }
        /// <summary>
        /// Returns the stored periods of one fiscal year. fday is the inclusive day count: a period
        /// from the 1st to the 31st gives datediff 30, plus 1 is 31; a missing begin or end gives 0
        /// + 1 = 1. stypeinicanmodify is 1 on every row when any user config row holds '1' for that
        /// setting, whatever its SID.
        /// </summary>
        public List<Ac_Period_Model> GetPeriodList(string year, IDbContext db)
        {
            var pars = new SqlDbParameters();
            pars.Add("@year", year);
            List<Ac_Period_Model> data = db.Query<Ac_Period_Model>("select *,isnull(datediff(day,fbegin,fend),0)+1  as fday,(SELECT (CASE WHEN  count(1)>=1 THEN 1 ELSE 0 END )\r\n\r\n    FROM dbo.Sys_SType_UserConfig c WHERE ConfigNo = (SELECT ConfigNo FROM Sys_SType_Config WHERE  ConfigName = 'stypeinicanmodify') AND value = '1') as stypeinicanmodify  from Ac_Period where FYear=@year", pars).ToList();
            // With no stored periods, twelve generated calendar months are returned for the
            // current calendar year, not for the year that was asked for.
            if (data == null || data.Count <= 0)
            {
                return this.GenerateDetails(DateTime.Now.Year);
            }
            return data;
        }
        /// <summary>
        /// Builds twelve calendar-month periods numbered 1 to 12 for the given year. Each end date
        /// is the first of the next month minus one day, so a leap-year February ends on the 29th
        /// and gets fday 29.
        /// </summary>
        public List<Ac_Period_Model> GenerateDetails(int nowfyear)
        {
            List<Ac_Period_Model> model = new List<Ac_Period_Model>();
            for (int item = 1; item < 13; item++)
            {
                var nd = new Ac_Period_Model();
                DateTime begin = new DateTime(nowfyear, item, 1);
                DateTime end = new DateTime(nowfyear, item, 1).AddMonths(1).AddDays(-1);
                // Subtract counts the whole days between the dates, and adding 1 counts both ends,
                // which matches the fday that GetPeriodList computes in SQL.
                int day = end.Subtract(begin).Days + 1;
                nd.fyear = nowfyear;
                nd.fperiod = item;
                nd.fbegin = begin;
                nd.fend = end;
                nd.fday = day;
                model.Add(nd);
            }
            return model;
        }

        /// <summary>
        /// True when Ac_Period has any row, for any year. It opens its own connection instead of
        /// taking one from the caller.
        /// </summary>
        private bool ExistsYearsData()
        {
            using (IDbContext db = this.CreateConn())
            {
                var sql = "SELECT COUNT(1) FROM Ac_Period ";
                int count = db.ExecuteScalar<int>(sql);
                return count > 0;
            }
        }

        public Dictionary<string, List<Ac_Period_Model>> GetAllPeriodList(IDbContext db)
        {
            Dictionary<string, List<Ac_Period_Model>> dict = new Dictionary<string, List<Ac_Period_Model>>();
            var pars = new SqlDbParameters();
            pars.Add("@year", 0);
            List<Ac_Period_Model> dataAll = db.Query<Ac_Period_Model>("Web_GetAcPeriodList", pars, null, true, null, CommandType.StoredProcedure).AsList();
            if (dataAll == null || dataAll.Count <= 0)
            {
                var year = DateTime.Now.Year;
                dict.Add(year.ToString(), GenerateDetails(year));
            }
            else
            {
                // GroupBy yields each year once, so Add cannot meet a duplicate key here.
                foreach (var list in dataAll.GroupBy(item => item.fyear))
                {
                    dict.Add(list.Key.ToString(), list.ToList());
                }
            }
            return dict;
        }
        /// <summary>
        /// Reads the current settings into a new DTO. Company fields come from the bas_BType row
        /// with the fixed TypeID, left-joined to Bas_BType_Assist, so the assist fields are null
        /// when that row is missing. Account code and name, product classification, selected user
        /// config values and the decimal precision columns are added after that.
        /// </summary>
        public AccountSettingDto AccountInfo(IDbContext db)
        {
            var dto = new AccountSettingDto();

            IHashObject settlement = db.SelectFirstRow("SELECT TOP 1 usercode,fullname,name, telandaddress,postcode,taxnumber,bankandacount,comment,tel1,bank FROM bas_BType b left join Bas_BType_Assist a on b.bid=a.bid WHERE TypeID ='00000' ");
            dto.Name = settlement.GetValue<string>("name");
            dto.FullName = settlement.GetValue<string>("fullname");
            dto.UserCode = settlement.GetValue<string>("usercode");
            // Only TelAndAddress is turned into an empty string when null; the other company
            // fields may stay null.
            dto.TelAndAddress = settlement.GetValue<string>("telandaddress") == null ? "" : settlement.GetValue<string>("telandaddress");
            dto.PostCode = settlement.GetValue<string>("postcode");
            dto.TaxNumber = settlement.GetValue<string>("taxnumber");
            dto.BankAndAcount = settlement.GetValue<string>("bankandacount");
            dto.Comment = settlement.GetValue<string>("comment");
            dto.Tel1 = settlement.GetValue<string>("tel1");
            dto.Bank = settlement.GetValue<string>("bank");

            //如果是SAAS账套，使用帐套管理对这些信息进行了调整
            if (!MasterConfigSettings.IsSaas)
            {
                dto.ACode = db.QueryFirstOrDefault<string>("select SubValue from Sys_SysData where SubName='ACode'");
                dto.AName = db.QueryFirstOrDefault<string>("select SubValue from Sys_SysData where SubName='AName'");
            }
            // Read in both modes, unlike ACode and AName; the SubValue text is read as an int.
            dto.prodcutClassify= db.QueryFirstOrDefault<int>("select SubValue from Sys_SysData where SubName='ProdcutClassify'");

            // Returns name/value pairs: the listed sys_Userconfig settings, one isHavePeriod row
            // holding the Ac_Period row count as text, and the FYear and Period settings.
            List<CalculationParamsDto> cali = db.Query<CalculationParamsDto>(
            @"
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
SELECT  ConfigName,Value FROM dbo.sys_Userconfig WHERE ConfigName in	('FYear'	,'Period')"
            ).ToList();

            // Names are compared lower-cased, so the mixed-case isHavePeriod, FYear and Period
            // rows match. A name that appears twice keeps its last value. Rows for
            // stypeindependentopen and assets are read but not copied to the DTO.
            for (int i = 0; i < cali.Count; i++)
            {
                var row = cali[i];
                if (row.ConfigName.ToLower() == "ishaveperiod")
                {
                    dto.IsHavePeriod = row.Value;
                }
                if (row.ConfigName.ToLower() == "doubleunit")
                {
                    dto.DoubleUnit = row.Value;
                }
                if (row.ConfigName.ToLower() == "fyear")
                {
                    dto.FYear = row.Value;
                }
                if (row.ConfigName.ToLower() == "period")
                {
                    dto.Period = row.Value;
                }
                if (row.ConfigName.ToLower() == "bwbcode")
                {
                    dto.BwbCode = row.Value;
                }
                if (row.ConfigName.ToLower() == "bwbcodefullname")
                {
                    dto.BwbCodeFullName = row.Value;
                }
                if (row.ConfigName.ToLower() == "aloneusebsys")
                {
                    dto.Aloneusebsys = row.Value;
                }
                if (row.ConfigName.ToLower() == "isfreeitem")
                {
                    dto.IsFreeItem = row.Value;
                }
                if (row.ConfigName.ToLower() == "isforeigncurrency")
                {
                    dto.IsForeignCurrency = row.Value;
                }
            }

            #region 加载精度配置
            // The stored year and period are kept only when Ac_Period has rows and the values are
            // non-empty. Otherwise they fall back to today's year and month, so with an empty
            // table in month 3, Period becomes "3". IsHavePeriod is a count as text, so "0" means
            // no periods.
            dto.FYear = cali == null || dto.IsHavePeriod == "0" || string.IsNullOrEmpty(dto.FYear) ? DateTime.Now.Year.ToString() : dto.FYear;
            dto.Period = cali == null || dto.IsHavePeriod == "0" || string.IsNullOrEmpty(dto.Period) ? DateTime.Now.Month.ToString() : dto.Period;

            // ColumnName is matched case-sensitively here, unlike the config names above. These
            // names must match the ones UpdateDigitConfiguration writes back.
            var digitConfigList = db.Query<DigitColumDto>("select * from sys_DigitConfiguration").ToList();

            for (int i = 0; i < digitConfigList.Count; i++)
            {
                if (digitConfigList[i].ColumnName == "qty")
                {
                    dto.Qty = digitConfigList[i].DecimalDigit;
                    dto.QtyNumberFormat = digitConfigList[i].NumberFormat;
                }

                if (digitConfigList[i].ColumnName == "price")
                {
                    dto.Price = digitConfigList[i].DecimalDigit;
                    dto.PriceNumberFormat = digitConfigList[i].NumberFormat;
                }

                if (digitConfigList[i].ColumnName == "total")
                {
                    dto.Total = digitConfigList[i].DecimalDigit;
                    dto.TotalNumberFormat = digitConfigList[i].NumberFormat;
                }

                if (digitConfigList[i].ColumnName == "discount")
                {
                    dto.Discount = digitConfigList[i].DecimalDigit;
                    dto.DiscountNumberFormat = digitConfigList[i].NumberFormat;
                }

                if (digitConfigList[i].ColumnName == "tax")
                {
                    dto.Tax = digitConfigList[i].DecimalDigit;
                    dto.TaxNumberFormat = digitConfigList[i].NumberFormat;
                }

                if (digitConfigList[i].ColumnName == "exchangeRate")
                {
                    dto.ExchangeRate = digitConfigList[i].DecimalDigit;
                    dto.ExchangeRateNumberFormat = digitConfigList[i].NumberFormat;
                }

                if (digitConfigList[i].ColumnName == "percentage")
                {
                    dto.Percentage = digitConfigList[i].DecimalDigit;
                    dto.PercentageNumberFormat = digitConfigList[i].NumberFormat;
                }

                if (digitConfigList[i].ColumnName == "translateRate")
                {
                    dto.TranslateRate = digitConfigList[i].DecimalDigit;
                    dto.TranslateRateNumberFormat = digitConfigList[i].NumberFormat;
                }
            }
            #endregion

            return dto;
        }

        /// <summary>
        /// Connection to the master database, which holds the account list and company table that
        /// UpdateData queries.
        /// </summary>
        IDbContext CreateMasterCon()
        {
            return IocInstance.Resolve<IDbContextFactory>().CreateFxMaster();
        }

        /// <summary>
        /// Connection from the factory's default Create; every account-level query and write in
        /// this class goes through it.
        /// </summary>
        IDbContext CreateConn()
        {
            return IocInstance.Resolve<IDbContextFactory>().Create();
        }


        /// <summary>
        /// 打开账套时校验产品类型是否允许
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string CheckProductClassify(int value)
        {
            // Runs the check procedure for the requested classification and returns "" when it
            // completes. Any exception is logged and turned into a fixed message chosen by value:
            // 1 gets the message about cost methods, and every other value gets the one about
            // draft and posted documents.
            var pars = new SqlDbParameters();
            pars.Add("@productClassify", value);
            try
            {
                using (IDbContext db = this.CreateConn())
                {
                    db.Execute("Gp_AccountProductClassify", pars, db.Transaction, null, CommandType.StoredProcedure);
                    return "";
                }
            }
            catch (Exception e)
            {
                this.Log.Log(LogLevel.Error, e.Message, e);
                return value == 1 ? "生产制造版本必须使用移动加权 或 全月平均成本算法，当前账套不符合规则不能切换" : "要切换为基础版，不能有生成相关的草稿单据和过账单据，当前账套不符合规则不能切换";
            }
        }

        [WebMethod]
        public string Save(AccountSettingDto pdata, Dictionary<string, IList<Ac_Period_Model>> data)
        {
            // Returns "" on success, "-1" when CanModify reports the flag set, or the exception
            // message after a rollback. The steps run in this order: system data, company, base
            // currency, config, book period, precision, period table and then activation. A throw
            // at any step rolls all of them back.
            using (IDbContext db = this.CreateConn())
            {
                // When CanModify returns true, nothing is written and no transaction is started.
                if (this.CanModify(db))
                {
                    return "-1";
                }

                // Every later step passes db.Transaction, so they commit or roll back together.
                db.BeginTransaction();

                try
                {
                    this.SaveSys(db, pdata);
                    //保存公司信息
                    this.SaveCompany(db, pdata);
                    //保存本位币
                    this.SaveBWB(db, pdata);
                    //保存账套信息
                    this.SaveSysData(db, pdata);
                    //保存账本启用的会计期间
                    this.SaveSType(pdata, db);
                    //精度设置
                    this.UpdateDigitConfiguration(pdata, db);
                    // CreateTable validates the submitted periods. A validation exception lands in
                    // the catch, which undoes the updates already made above, and its message goes
                    // back to the caller.
                    DataTable datatable = this.CreateTable(data);
                    this.SavePeriod(pdata, db, datatable);
                    // ActiveAccount runs last inside the transaction and throws when activation
                    // does not report success, which undoes every earlier step.
                    this.ActiveAccount(db);
                    db.Commit();

                    //清除用户缓存，最新的账套信息才能返回
                    UserInfoSetting.InvalidateUserCache(SessionManager.EID, SessionManager.AccountId(), SessionManager.CompanyID);
                    // Caches are cleared only after a successful commit; the rollback path returns
                    // before reaching them.
                    SysDataSetting.InvalidateCache(SessionManager.AccountId(), SessionManager.CompanyID);
                    UserConfigSetting.InvalidateCache(SessionManager.AccountId(), SessionManager.CompanyID);
                    MasterConfigSettings.InvalidateCache();

                }
                catch (Exception ex)
                {
                    db.Rollback();
                    return ex.Message;
                }

            }

            // This master update runs after the commit and outside the account transaction. If it
            // fails, the account-level changes stay saved and this method does not catch the
            // error.
            using (var masterDb = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                var parms = new SqlDbParameters();
                parms.Add("@accountid", SessionManager.AccountId());
                masterDb.Execute("update fmd_accountlist set Actived=1 where id=@accountid", parms, masterDb.Transaction);
            }

            IocInstance.Resolve<TelriDor.ILogger>().Error("账套ID：" + SessionManager.AccountId().ToString());

            return "";
        }
        /// <summary>
        /// Returns the value read as bool from the first stypeinicanmodify row with value '1' for
        /// the session's SID, or false when no such row exists. Unlike the flag in GetPeriodList,
        /// this check is limited to one SID.
        /// </summary>
        public bool CanModify(IDbContext db)
        {
            string sql = "SELECT top 1 U.Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1'  AND U.SID =@sid";
            var param = new SqlDbParameters();
            param.Add("@sid", UserInfoSetting.SID);
            var item = db.SelectFirstRow(sql, param);
            if (item == null)
            {
                return false;
            }
            return item.GetValue<bool>("value");
        }
        /// <summary>
        /// Passes base currency code, full name and the aloneusebsys value as an anonymous object
        /// to the update procedure, inside the caller's transaction.
        /// </summary>
        private void SaveBWB(IDbContext db, AccountSettingDto pdata)
        {
            var param = new { BwbCode = pdata.BwbCode, BwbCodeFullName = pdata.BwbCodeFullName, Aloneusebsys = pdata.Aloneusebsys };

            db.ExecuteNonQueryProcedure("Gp_UpdateModflyAccount", param, db.Transaction);
        }
        /// <summary>
        /// Updates the bas_btype row with the fixed TypeID and writes its assist row in one batched
        /// statement, inserting the assist row when none exists and updating it otherwise. Throws
        /// when the bas_btype row is missing, which aborts Save. Null optional fields are stored as
        /// empty strings; UserCode, FullName and Name are passed as given.
        /// </summary>
        private void SaveCompany(IDbContext db, AccountSettingDto pdata)
        {
            string sql = "select count(*) as num from bas_btype where typeid='00000'";
            int count = db.ExecuteScalar<int>(sql, null, db.Transaction);
            if (count <= 0)
            {
                throw new Exception("不存在该公司信息！");
            }
            else
            {
                string updateSql = @"update bas_btype set usercode=@usercode,
                                        fullname=@fullname,
                                        Name  = @Name where typeid='00000';
                                       ";
                var pars = new SqlDbParameters();
                pars.Add("@usercode", pdata.UserCode);
                pars.Add("@fullname", pdata.FullName);
                pars.Add("@Name", pdata.Name);
                IHashObject select1 = db.SelectFirstRow("select bid from bas_btype where typeid='00000'", null, db.Transaction);
                // A null bid becomes "" so the @bid parameter always has a value.
                string bid = select1["bid"] == null ? "" : select1["bid"].ToString();

                DataTable select2 = db.QueryDataTable("select bid from Bas_BType_Assist where bid=(select bid from bas_btype where typeid='00000') ", null, db.Transaction);

                // Insert or update is chosen from the row count read before the batch runs, in the
                // same transaction.
                if (select2.Rows.Count <= 0)
                {
                    updateSql += " insert into Bas_BType_Assist (bid ,telandaddress,postcode,tel1,taxnumber,bank,bankandacount,comment) values(@bid,@telandaddress,@postcode,@tel1,@taxnumber,@bank,@bankandacount,@comment)";
                }
                else
                {
                    updateSql += " update Bas_BType_Assist set telandaddress=@telandaddress,postcode=@postcode,tel1=@tel1,taxnumber=@taxnumber,bank=@bank,bankandacount=@bankandacount,comment=@comment where bid= @bid;";

                }
                // Added after the SQL text is chosen, because both branches use the same parameter
                // names.
                pars.Add("@bid", bid);
                pars.Add("@telandaddress", pdata.TelAndAddress.AsEmptyIfNull());
                pars.Add("@postcode", pdata.PostCode.AsEmptyIfNull());
                pars.Add("@tel1", pdata.Tel1.AsEmptyIfNull());
                pars.Add("@taxnumber", pdata.TaxNumber.AsEmptyIfNull());
                pars.Add("@bank", pdata.Bank.AsEmptyIfNull());
                pars.Add("@bankandacount", pdata.BankAndAcount.AsEmptyIfNull());
                pars.Add("@comment", pdata.Comment.AsEmptyIfNull());
                db.Execute(updateSql, pars, db.Transaction);
            }
        }
        /// <summary>
        /// Updates four Sys_SysData rows in one statement with a CASE on SubName. The WHERE list
        /// names exactly the four CASE branches, so no other row is reached with an unmatched CASE.
        /// ProductType takes VersionInfo.ProductTag, not a value from pdata.
        /// </summary>
        private void SaveSys(IDbContext db, AccountSettingDto pdata)
        {

            var sql = @"UPDATE Sys_SysData SET SubValue= CASE SubName WHEN 'ACode' THEN @Acode WHEN 'ProdcutClassify' THEN @Productclass WHEN 'AName' THEN @AName WHEN 'ProductType' ";
            sql += @"THEN @ProductTag END WHERE SubName IN ('ACode','AName','ProductType','ProdcutClassify')";
            var parms = new SqlDbParameters();
            parms.Add("@Acode", pdata.ACode);
            parms.Add("@AName", pdata.AName);
            parms.Add("@Productclass", pdata.prodcutClassify.ToString());
            parms.Add("@ProductTag", VersionInfo.ProductTag.ToString());
            db.Execute(sql, parms, db.Transaction);
        }
        /// <summary>
        /// Saves the two base currency settings one at a time through Web_SaveConfig; a null value
        /// is stored as an empty string.
        /// </summary>
        private void SaveSysData(IDbContext db, AccountSettingDto pdata)
        {
            var dict = new HashObject();
            dict["bwbcode"] = pdata.BwbCode;
            dict["bwbcodefullname"] = pdata.BwbCodeFullName;

            foreach (var items in dict)
            {
                var oldValue = items.Value == null ? "" : items.Value.ToString();
                var parms = new SqlDbParameters();
                parms.Add("@ConfigName", items.Key);
                parms.Add("@value", oldValue ?? String.Empty);
                db.ExecuteNonQueryProcedure("Web_SaveConfig", parms, db.Transaction);


            }
        }

        /// <summary>
        /// Inserts the fiscal year and period as two Sys_SType_UserConfig rows for the SID of the
        /// default book, selected from a VALUES table. Returns without writing when no SID above 0
        /// is found. Config numbers, SID and EID are formatted into the SQL text, while year and
        /// period go in as parameters.
        /// </summary>
        private void SaveSType(AccountSettingDto dto, IDbContext db)
        {
            var strSql = "SELECT top 1 [sid] FROM bas_stype  where typeid IN(SELECT value FROM sys_UserConfig where configName='defaultstypeid')";
            int sid = db.ExecuteSingle<int>(0, strSql, null, db.Transaction);
            if (sid <= 0)
            {
                return;
            }
            //更新账套启用的会计期间，仅针对单账套账套
            string fields = "ConfigNo,SID,Value,EID";

            StringBuilder builder = new StringBuilder();

            builder.Append(string.Format("INSERT INTO [Sys_SType_UserConfig]( {0} )", fields));

            builder.Append(string.Format("SELECT  {0}  FROM ( ", fields));
            builder.AppendFormat(" VALUES({0},{1},@fyear,{2} )", Sys_SType_Config_Enum.FYear, sid, SessionManager.EID);
            builder.AppendFormat(",({0},{1},@period,{2} )", Sys_SType_Config_Enum.Period, sid, SessionManager.EID);

            builder.Append(string.Format(" )tb( {0} )", fields));

            var parms = new SqlDbParameters();
            parms.Add("@fyear", dto.FYear);
            parms.Add("@period", dto.Period);
            db.Execute(builder.ToString(), parms, db.Transaction);
        }
        /// <summary>
        /// Writes the eight precision settings back by ColumnName, one UPDATE each. A name with no
        /// row in sys_DigitConfiguration updates nothing and is not inserted. The names must match
        /// the ones AccountInfo reads.
        /// </summary>
        public void UpdateDigitConfiguration(AccountSettingDto dto, IDbContext db)
        {
            List<DigitColumDto> list = new List<DigitColumDto>()
            {
                new DigitColumDto(){ColumnName = "qty",DecimalDigit = dto.Qty,NumberFormat = dto.QtyNumberFormat},
                new DigitColumDto(){ColumnName = "price",DecimalDigit = dto.Price,NumberFormat = dto.PriceNumberFormat},
                new DigitColumDto(){ColumnName = "total",DecimalDigit = dto.Total,NumberFormat = dto.TotalNumberFormat},
                new DigitColumDto(){ColumnName = "discount",DecimalDigit = dto.Discount,NumberFormat = dto.DiscountNumberFormat},
                new DigitColumDto(){ColumnName = "tax",DecimalDigit = dto.Tax,NumberFormat = dto.TaxNumberFormat},
                new DigitColumDto(){ColumnName = "exchangeRate",DecimalDigit = dto.ExchangeRate,NumberFormat = dto.ExchangeRateNumberFormat},
                new DigitColumDto(){ColumnName = "percentage",DecimalDigit = dto.Percentage,NumberFormat = dto.PercentageNumberFormat},
                new DigitColumDto(){ColumnName = "translateRate",DecimalDigit = dto.TranslateRate,NumberFormat = dto.TranslateRateNumberFormat},

            };

            foreach (var items in list)
            {
                var parms = new SqlDbParameters();
                parms.Add("@itemName", items.ColumnName);
                parms.Add("@DecimalDigit", items.DecimalDigit);
                parms.Add("@NumberFormat", items.NumberFormat);

                db.Execute("UPDATE sys_DigitConfiguration SET DecimalDigit=@DecimalDigit,NumberFormat=@NumberFormat WHERE ColumnName=@itemName", parms, db.Transaction);
            }
        }
        /// <summary>
        /// Passes year, period and the validated period table to GP_SaveAcPeriodInitail with fixed
        /// values: natural months, 12 periods, not dynamic and type 1. data is null when no periods
        /// were submitted. The month cache is cleared here, inside Save's transaction and before it
        /// commits.
        /// </summary>
        public void SavePeriod(AccountSettingDto dto, IDbContext db, System.Data.DataTable data)
        {
            var parms = new SqlDbParameters();
            parms.Add("@Fyear", dto.FYear);
            parms.Add("@Period", dto.Period);
            parms.Add("@IsNature", 1);
            parms.Add("@Naturecount", 12);
            parms.Add("@isdynamic", 0);
            parms.Add("@Eid", SessionManager.EID);
            parms.Add("@Type", 1); // 仅仅自然月，与其他版本功能重叠
            parms.Add("@Grid", data);
            db.ExecuteReturnValueProcedure("GP_SaveAcPeriodInitail", parms, db.Transaction);
            StypeMonthProcSetting.InvalidateCache(SessionManager.AccountId(), SessionManager.CompanyID);
        }
        /// <summary>
        /// Validates the submitted periods and copies them into a four-column table for the stored
        /// procedure. Within each year, fperiod must equal the row's 1-based position, fday must be
        /// at least 1, both dates must be set, and each begin must fall one day after the previous
        /// end. The first failure throws with the year key and row number. fday is checked but not
        /// copied.
        /// </summary>
        private DataTable CreateTable(IDictionary<string, IList<Ac_Period_Model>> list)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("fyear", typeof(int));
            dt.Columns.Add("fperiod", typeof(int));
            dt.Columns.Add("fbegin", typeof(DateTime));
            dt.Columns.Add("fend", typeof(DateTime));
            // Columns are added first, but a null or empty dictionary still returns null instead
            // of the empty table.
            if (list == null || list.Count <= 0)
            {
                return null;
            }
            foreach (var mlist in list)
            {
                var v = mlist.Value;
                // Years whose list is null or empty are skipped without error.
                if (v != null && v.Count > 0)
                {
                    int index = 0;
                    DateTime? lastdate = null;
                    foreach (var item in v)
                    {
                        index++;
                        if (item.fday <= 0)
                        {
                            throw new Exception(string.Format(@"【{0}】年的第{1}行的期间天数为【{2}】天，设置的期间天数必须大于等于1天！", mlist.Key, index, item.fday));
                        }
                        if (item.fperiod <= 0)
                        {
                            throw new Exception(string.Format(@"【{0}】年的第{1}行没有填写会计期间，请填写！", mlist.Key, index));
                        }
                        if (item.fperiod != index)
                        {
                            throw new Exception(string.Format(@"【{0}】年的第{1}行行会计期间不正确，应为{2}！", mlist.Key, index, index));
                        }
                        if (item.fbegin == null)
                        {
                            throw new Exception(string.Format(@"【{0}】年的第{1}行没有选择开始时间！", mlist.Key, index));
                        }
                        if (item.fend == null)
                        {
                            throw new Exception(string.Format(@"【{0}】年的第{1}行没有选择结束时间！", mlist.Key, index));
                        }
                        //检验日期，是否是连续的，当lastdate不为空时表示不是第个期间
                        if (lastdate != null && !lastdate.Value.AddDays(1).ToShortDateString().Equals((item.fbegin ?? DateTime.Now).ToShortDateString()))
                        {
                            throw new Exception(string.Format(@"【 {0}】年的第{1}行的开始时间与上一条日期不连续，请确认！", mlist.Key, index));
                        }
                        var dr = dt.NewRow();
                        dr["fyear"] = item.fyear;
                        dr["fperiod"] = item.fperiod;
                        dr["fbegin"] = item.fbegin;
                        dr["fend"] = item.fend;
                        dt.Rows.Add(dr);
                        // Holds the end of the row just added, for the next row's continuity
                        // check.
                        lastdate = item.fend;
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Runs the activation procedure and requires its scalar result to be the string "1"; any
        /// other result, including null, throws and rolls back Save. On success, the
        /// ifvalidateaccount row is set to '1' in the same transaction.
        /// </summary>
        private void ActiveAccount(IDbContext db)
        {
            //创建表结构
            var sql = "Gp_DoInvocationAccountManage";
            if (db.ExecuteScalar<string>(sql, null, db.Transaction, null, CommandType.StoredProcedure) != "1")
            {
                throw new System.Exception("账套没有启用成功");
            }
            else
            {
                var sql2 = "UPDATE Sys_SysData SET SubValue='1' WHERE SubName='ifvalidateaccount'";
                db.Execute(sql2, null, db.Transaction);
            }
        }
    }
}
