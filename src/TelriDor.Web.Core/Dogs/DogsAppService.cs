/*
 * Decides whether the product may still be used by reading license data from the database. Each
 * check returns a ResultInfo whose Code is "SUCCESS" or "ERROR", with a user-facing message.
 * ValidateToken rebuilds the signed license fields from Sys_SysData and checks their RSA2
 * signature and expiry dates. ValidateDogInfo and TryOutValidate leave the decision to stored
 * procedures. ValidateAccount and ValidateActiveAccount compare account and online-user counts
 * with the licensed limits. ValidateWitBill runs four of these checks in a fixed order before bill
 * handling and stops at the first failure.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using GartaDor.SDK;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks.RealTime;
using System;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.Core.Dogs
{
    public class DogsAppService : IDogsAppService, ISingletonDependency
    {
        /// <summary>
        /// Source of online tenants and their users; only ValidateActiveAccount reads it.
        /// </summary>
        private readonly IOnlineUserManager userManager;
        private readonly IDbContextFactory factory;
        public DogsAppService(IDbContextFactory factory, IOnlineUserManager userManager)
        {
            this.factory = factory;
            this.userManager = userManager;
        }
        /// <summary>
        /// token验证
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public ResultInfo ValidateToken(IDbContext db)
        {
            // Fetches only the license rows, by SubName; a name missing from the table yields no
            // row, so the later reads fall back to their default values.
            var sql = "SELECT"
                                + " subname,subvalue,subcomment"
                                + " FROM"
                                + " dbo.Sys_SysData"
                                + " WHERE "
                                + " SubName IN('SysValid',"
                                + "'ServerExpiringTime',"
                                + "'ProductType', 'Validate', 'OPCounter', 'AccountNum', 'ZCFlag', 'DogNo', 'OffLine', 'ZCDate', 'WriteDate', 'Company', 'AreaName', 'EndDate') ";
            var sysValid = db.Select(sql);

            var hashObject = new HashObject();
            for (var i = 0; i < sysValid.Count; i++)
            {
                var item = sysValid[i];
                // Keys are lower-cased and trimmed so the lookups below match however SubName is
                // cased or padded in the table; rows with a blank name are skipped.
                var key = item.GetValue<string>("subname", "").ToLower().Trim();
                if (!string.IsNullOrWhiteSpace(key))
                {
                    if (key == "sysvalid")
                    {
                        // The SysValid row's comment column holds the signature checked below. It
                        // is kept under a separate key because the same row's value column is used
                        // on its own as the "2.0" switch.
                        hashObject["sysvalid_subcomment"] = item.GetValue<string>("subcomment");
                    }
                    hashObject[key] = item.GetValue<string>("subvalue");

                }
            }
            var serverExpiringTime = hashObject.GetValue<string>("serverexpiringtime", "");
            var validate = hashObject.GetValue<string>("validate", "");
            var opcounter = hashObject.GetValue<int>("opcounter", 0);
            // These fallback values become part of the signed content, so a missing AccountNum row
            // is signed as "99" and a missing OPCounter or ZCFlag as "0".
            var accountNum = hashObject.GetValue<int>("accountnum", 99);
            var zcflag = hashObject.GetValue<int>("zcflag", 0);
            var company = hashObject.GetValue<string>("company", "");
            var dogNo = hashObject.GetValue<string>("dogno", "");
            var areaName = hashObject.GetValue<string>("areaname", "");
            var zcdate = hashObject.GetValue<string>("zcdate", null);
            var offline = hashObject.GetValue<string>("offline", "");
            var writedate = hashObject.GetValue<string>("writedate", "");
            var enddate = hashObject.GetValue<string>("enddate", "");
            // The dictionary must hold exactly the signed fields in their signed string forms;
            // adding, dropping or reformatting an entry changes the sign content and makes the
            // check fail.
            var dictionary = new GartaDor.SDK.ApiDictionary();
            dictionary.Add("validate", validate);
            dictionary.Add("opcounter", opcounter.ToString());
            dictionary.Add("accountnum", accountNum.ToString());
            dictionary.Add("zcflag", zcflag.ToString());
            dictionary.Add("company", company);
            dictionary.Add("dogno", dogNo);
            dictionary.Add("areaname", areaName);
            dictionary.Add("zcdate", zcdate);
            dictionary.Add("offline", offline);
            dictionary.Add("writedate", writedate);
            dictionary.Add("enddate", enddate);
            var sysValidSubcomment = hashObject.GetValue<string>("sysvalid_subcomment", "");
            // ServerExpiringTime joins the signed fields only when SysValid is exactly "2.0". For
            // any other value it is left out of the content but is still checked for expiry below.
            if (hashObject.GetValue<string>("sysvalid", "") == "2.0")
            {
                dictionary.Add("serverexpiringtime", serverExpiringTime);
            }
            //验签
            var content = GartaDor.SDK.Util.Signature.GetSignContent(dictionary);
            // Checks the signature from the SysValid comment against the assembled content using
            // the embedded key string. A mismatch means the license rows do not match their
            // signature.
            var checkResult = GartaDor.SDK.Util.Signature.RSA2CheckContent_UTF8(content, sysValidSubcomment, "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0gV3cjcFPs+AdSiI/nMYDpE/3bNM/x29Seh1YxxMkjpCXoSSdjmTQTeRhlB7aKb0vZfpoEF20Og01j6laBjmbrCFQ+cLOOszhcIbUXQReLsF0EenfH4yTqWpZea225qOpuODlzVodYVpPB8+L13P4ib+CKxUhb5Z/0GjuTElykxZSjFkQBnBhnHo0FA4I+Rra4BDXGaQ5i6g1WiC+KI7oroCV86HJP38gVrj4R86Q2TsS9aJCfBY9o7srhh1+hKn6jETbiz9BFCaD0DZEKyqkG0cshjBzdmyVZLaIdabkdw4E3d1smDm96xSEptswruJH1EEk1awfxhdONBkriXn4wIDAQAB");

            if (!checkResult)
            {
                return new ResultInfo { Code = "ERROR", Msg = "系统检测到您绑定的加密狗信息发生异常，请重新登录软件后重试(-1000)！" };
            }
            // Expiry is checked only for non-blank dates, so a blank EndDate or ServerExpiringTime
            // enforces no limit here. Dates are compared with the local DateTime.Now, so an
            // EndDate one second in the past already fails.
            if (!string.IsNullOrWhiteSpace(enddate) && enddate.ToDateTime() < DateTime.Now)
            {
                return new ResultInfo { Code = "ERROR", Msg = "系统检测到您绑定的加密狗【产品授权】已经过期，请尽快续费(-1000)！" };
            }
            if (!string.IsNullOrWhiteSpace(serverExpiringTime) && serverExpiringTime.ToDateTime() < DateTime.Now)
            {
                return new ResultInfo { Code = "ERROR", Msg = "系统检测到您绑定的加密狗【云服务器】已经过期，请尽快进行充值续费(-1000)！" };
            }
            if (!GartaDor.SDK.Util.Signature.RSA2CheckContent_UTF8(content, sysValidSubcomment, "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0gV3cjcFPs+AdSiI/nMYDpE/3bNM/x29Seh1YxxMkjpCXoSSdjmTQTeRhlB7aKb0vZfpoEF20Og01j6laBjmbrCFQ+cLOOszhcIbUXQReLsF0EenfH4yTqWpZea225qOpuODlzVodYVpPB8+L13P4ib+CKxUhb5Z/0GjuTElykxZSjFkQBnBhnHo0FA4I+Rra4BDXGaQ5i6g1WiC+KI7oroCV86HJP38gVrj4R86Q2TsS9aJCfBY9o7srhh1+hKn6jETbiz9BFCaD0DZEKyqkG0cshjBzdmyVZLaIdabkdw4E3d1smDm96xSEptswruJH1EEk1awfxhdONBkriXn4wIDAQAB"))
            {
                return new ResultInfo { Code = "ERROR", Msg = "系统检测到您绑定的加密狗信息发生异常，请重新登录软件后重试(-1000)！" };
            }
            return new ResultInfo { Code = "SUCCESS", Msg = "" };
        }
        /// <summary>
        /// 加密狗过期时间
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public ResultInfo ValidateDogInfo(IDbContext db)
        {
            // @returnValue is sent as 0, and the procedure's verdict is read back from a column of
            // the first row it returns, not from this parameter; @enddate is an output parameter
            // filled by the procedure.
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@returnValue", 0);
            sqlParameters.Add("@enddate", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
            var result = db.QueryFirstOrDefault("Web_ValidateDogInfo", sqlParameters, commandType: CommandType.StoredProcedure);
            var returnValue = 0;
            // If the procedure returns no row, returnValue stays 0 and the method reports success.
            if (result != null)
            {
                returnValue = result.returnValue;
            }
            // -100 means the annual license has lapsed, and the output @enddate supplies the date
            // shown; -3 means the dongle data is abnormal; any other code counts as success.
            if (returnValue == -100)
            {
                var enddate = sqlParameters.Get<string>("@enddate");
                return new ResultInfo { Code = "ERROR", Msg = $"您现在正在使用的为年费版本，该软件已于 {enddate.FormatDateCN()}到期，请向示例软件公司或其当地代理商进行续费后使用！" };
            }
            if (returnValue == -3)
            {
                return new ResultInfo { Code = "ERROR", Msg = "系统检测到您绑定的加密狗信息发生异常，请确定后，重新登录软件(-1001)！" };
            }
            return new ResultInfo { Code = "SUCCESS", Msg = "" };
        }
        /// <summary>
        /// 账套数量验证
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public ResultInfo ValidateAccount(IDbContext db, string masterDBName)
        {
            var companyID = SessionManager.CompanyID;
            var preSql = new StringBuilder();
            // allowcount masks subvalue with 2^18 - 1 = 262143 and then divides by 4 using integer
            // division. A subvalue of 42 gives 42 / 4 = 10 allowed accounts, and an empty subvalue
            // gives 0.
            preSql.AppendLine(" SELECT  (CASE WHEN subvalue='' THEN 0 ELSE  (((POWER(2,18)-1)& subvalue)/4) END) as allowcount, ");
            // The master database name goes inside square brackets with any ] doubled, so it is
            // quoted as one identifier. The count covers accounts of the session company that are
            // active, displayed and not deleted.
            preSql.AppendLine($@"          (SELECT TOP 1  COUNT(1) as rcount FROM [{masterDBName?.Replace("]", "]]")}].dbo.FMD_AccountList WHERE companyID=@companyID AND  Actived = 1 AND Display = 1 AND ISDeleted = 0 ) as rcount ");
            preSql.AppendLine(" FROM dbo.Sys_SysData WHERE SubName ='AccountNum'");
            var result = db.QueryFirstOrDefault(preSql.ToString(), new { companyID = companyID });
            var allowCount = 0;
            if (result != null)
            {
                allowCount = result.allowcount;
                // Fails only when the count is strictly greater, so exactly the allowed number of
                // accounts passes. With no AccountNum row the query returns nothing and the check
                // passes.
                if (result.rcount > allowCount)
                {
                    return new ResultInfo { Code = "ERROR", Msg = "软件激活账套数超过授权账套数，单据不能保存、过账！" };
                }
            }
            return new ResultInfo { Code = "SUCCESS", Msg = "" };
        }
        /// <summary>
        /// 验证账套激活人数
        /// </summary>
        /// <param name="db"></param>
        /// <param name="accountID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public ResultInfo ValidateActiveAccount(IDbContext db, int accountID, long companyID = 0)
        {
            // Counts are split by tenant: other tenants add their users only if they are active,
            // while the tenant being activated adds all its users, giving the totals that would be
            // online after activation. For example, 3 ERP users elsewhere plus 2 on this account
            // makes 5, which fails against a licensed count of 4.
            var tenants = userManager.GetAllTenant(companyID);
            var erpOnlineUserCount = tenants.Where(pre => pre.TenantId != accountID && pre.IsActive).SelectMany(selecotr => selecotr.GetAllUser().Where(pre => pre.IsErp)).Count();//erp在线用户数

            var erpUserCount = tenants.Where(pre => pre.TenantId == accountID).SelectMany(selecotr => selecotr.GetAllUser().Where(pre => pre.IsErp)).Count();
            var dogInfo = DogSecuritySettings.DogInfoCache(companyID);
            // The APP user limit comes from the dongle module whose GoodsType is "WLT", while the
            // ERP limit comes from the dongle info itself.
            var masterModule = dogInfo.Modules?.Where(selector => selector.GoodsType == "WLT").FirstOrDefault();
            if (erpOnlineUserCount + erpUserCount > dogInfo.UserCount)
            {
                return new ResultInfo { Code = "ERROR", Msg = $"激活后的在线ERP用户数超过软件授权的【{dogInfo.UserCount}】个用户数" };
            }
            var appOnlineUserCount = tenants.Where(pre => pre.TenantId != accountID && pre.IsActive).SelectMany(selecotr => selecotr.GetAllUser().Where(pre => pre.IsApp)).Count();//其他已激活账套的在线APP用户数 
            var appUserCount = tenants.Where(pre => pre.TenantId == accountID).SelectMany(selecotr => selecotr.GetAllUser().Where(pre => pre.IsApp)).Count();//当前账套的在线用户数 
            if (appOnlineUserCount + appUserCount > masterModule.UserCount)
            {
                return new ResultInfo { Code = "ERROR", Msg = $"激活后的在线APP用户数超过软件授权的【{masterModule.UserCount}】个用户数" };
            }
            // The +1 counts the account about to be activated. GetAcitveAccount counts every
            // actived row for the company, without the Display and ISDeleted filters used in
            // ValidateAccount.
            if (GetAcitveAccount(db, companyID) + 1 > dogInfo.AccountNumber)
            {
                return new ResultInfo { Code = "ERROR", Msg = $"激活后的账套数超过软件授权的【{dogInfo.AccountNumber}】个账套" };
            }
            return new ResultInfo { Code = "SUCCESS", Msg = "" };
        }
        private int GetAcitveAccount(IDbContext dbContext, long companyID)
        {
            var preSql = new SqlDbParameters();
            preSql.Add("@companyID", companyID);
            const string sql = "SELECT count(1) as rcount FROM dbo.FMD_AccountList where actived=1 and companyId=@companyID ";
            return dbContext.ExecuteScalar<int>(sql, preSql);
        }
        /// <summary>
        /// 进销存产品使用期限验证
        /// </summary>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public ResultInfo TryOutValidate(IDbContext dbContext)
        {
            var result = new ResultInfo();
            var preSql = new SqlDbParameters();
            // Both values are output parameters of GP_Post_RoutineControl; any non-zero @intReturn
            // is an error, and @strMsg becomes the message unchanged.
            preSql.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            preSql.AddOutParams("@strMsg", "", System.Data.DbType.String);
            dbContext.Execute("GP_Post_RoutineControl", preSql, commandType: CommandType.StoredProcedure);
            var intReturn = preSql.Get<int>("@intReturn");
            var strMsg = preSql.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                result.Error(strMsg);
                return result;
            }
            result.Success("");
            return result;
        }
        public void ValidateWitBill(IDbContext dbContext)
        {
            // Checks run in this order: trial period, dongle expiry, signed license data, then
            // account count. Each result goes to BillHandleResultException.ThrowError with a
            // non-SUCCESS flag, so a later check runs only when the earlier call does not throw.
            var result = TryOutValidate(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            result = ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            result = ValidateToken(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            // The account count is checked against the master database named by
            // ConnectionUtils.GetFxMasterDBName.
            result = ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
        }
    }
}
