/*
 * Checks a company's dog licence at login and keeps a copy of the licence server's reply in the
 * master database. Check re-verifies with the licence API at most once per UTC day, and only when
 * a stored dog record exists, is not offline and the internal-network setting is on. Execute reads
 * the stored record, decrypts it and checks its signature, and calls the API again when the scan
 * interval or a licence date has run out. It then checks the token, suspension, dates, account
 * count and user count, and caches the resulting product in DogCache.
 * DogInfoCheckDaysOutOfDateRange runs a chain of checks that produce warnings, passing one shared
 * ResultInfo through them.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using JalviTec.DogSdk;
using JalviTec.DogClient.Constants;
using JalviTec.Standard;
using JalviTec.Standard.Logs;
using JalviTec.Standard.Exceptions;
using JalviTec.Standard.Extensions;
using JalviTec.DogSdk.Dtos;
using JalviTec.DogClient.Utils;
using JalviTec.DogClient.Repositorys;

using JalviTec.DogClient.Entitys;
using JalviTec.Standard.Encrypt;
using JalviTec.Standard.Encrypt.AES;
using JalviTec.DogClient.Dtos;
namespace JalviTec.DogClient
{
    public static class DogVerify
    {
        /// <summary>
        /// Returns success in every case that gets past argument validation: missing, offline or
        /// already-verified records skip the API call, and API failures are stored rather than
        /// reported.
        /// </summary>
        public static ResultInfo Check(IAccountConfiguration account, Func<APIConfiguration, APIConfiguration> apiConfiguration = null)
        {
            if (account == null)
            {
                return ResultInfo.ToError("参数不能为空");
            }
            if (account.MasterConnectionString.IsNullOrWhiteSpace())
            {
                return ResultInfo.ToError("主数据库连接参数错误");
            }

            // With no stored dog record there is nothing to re-verify, so the call returns success
            // without contacting the API.
            FMD_RENSATRASysadminEntity dogInfo = DogService.QueryDogInfo(account);
            if (dogInfo == null)
            {
                return ResultInfo.ToSuccess();
            }
            if (dogInfo.IsOffline == 1)
            {
                return ResultInfo.ToSuccess();
            }
            // CreateTime is set to UtcNow on every write by WriteDogDatabase and UpdateDate, so
            // this limits the remote call to once per UTC calendar day.
            if (dogInfo.CreateTime.Date == DateTime.UtcNow.Date )
            {
                return ResultInfo.ToSuccess();
            }

            //异地部署的时候，可以改成false
            if (Launcher.Configuration.IsNetworkInternel == false)
            {
                return ResultInfo.ToSuccess();
            }


           // The API reply is persisted whether it succeeded or not, so that CreateTime moves
           // forward either way.
           var apiModel= VerifyApi(dogInfo, account, apiConfiguration);

            WriteDogDatabase(account, apiModel,dogInfo);

            return ResultInfo.ToSuccess();
        }
        /// <summary>
        /// 更新数据到服务器
        /// </summary>
        /// <param name="apiModel"></param>
        static void WriteDogDatabase(IAccountConfiguration account, ApiModel<DogResponse> apiModel, FMD_RENSATRASysadminEntity dogInfo)
        {
            // A successful reply with content replaces the record through UpdateDate. Any other
            // reply falls through and is written onto the existing record, together with the error
            // body.
            if (apiModel.IsSuccess())
            {
                if (apiModel?.Content != null)
                {
                    dogInfo=UpdateDate(account, apiModel);
                    return;
                }
            }

            //防止狗验证API全部挂掉的情况下，查询不出最新的狗信息
            string desKey = "YOUR_AES_KEY";
            string desIV = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0gV3cjcFPs+AdSiI/nMYDpE/3bNM/x29Seh1YxxMkjpCXoSSdjmTQTeRhlB7aKb0vZfpoEF20Og01j6laBjmbrCFQ+cLOOszhcIbUXQReLsF0EenfH4yTqWpZea225qOpuODlzVodYVpPB8+L13P4ib+CKxUhb5Z/0GjuTElykxZSjFkQBnBhnHo0FA4I+Rra4BDXGaQ5i6g1WiC+KI7oroCV86HJP38gVrj4R86Q2TsS9aJCfBY9o7srhh1+hKn6jETbiz9BFCaD0DZEKyqkG0cshjBzdmyVZLaIdabkdw4E3d1smDm96xSEptswruJH1EEk1awfxhdONBkriXn4wIDAQAB";
            // The fixed key is RSA-encrypted with the fixed string and stored in the Aes column,
            // the same way UpdateDate does it.
            string aes = RSAUtils.RSAEncrypt(desKey, desIV, "utf-8");

            // Sign and Data come from the failed reply, and CreateTime is refreshed. As a result
            // Check will not call the API again until the next UTC day.
            dogInfo.Body = apiModel.ToJsonString();
            dogInfo.Sign = apiModel.Sign;
            dogInfo.Aes = aes;
            dogInfo.Content = apiModel.Data;
            dogInfo.CreateTime = DateTime.UtcNow;

            using (ISqlSugarClient db = SqlSugerDatabase.Db(account.MasterConnectionString))
            {
                var repository = new FMD_RensatraSysAdminRepository(db);
                repository.AddOrUpdate(dogInfo);

            }

        }

        /// <summary>
        /// 操作员登录加密狗日期检查
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static ResultInfo DogInfoCheckDaysOutOfDateRange(IAccountConfiguration account)
        {
            // Unlike Check, missing arguments throw instead of returning an error result.
            Ex.Throw(account == null, "参数不能为空");
            Ex.Throw(account.AccountConnectionString.IsNullOrWhiteSpace(), "账套数据库连接参数错误");
            Ex.Throw(account.MasterConnectionString.IsNullOrWhiteSpace(), "主数据库连接参数错误");

            FMD_RENSATRASysadminEntity entity = null;
            using (ISqlSugarClient masterDb = SqlSugerDatabase.Db(account.MasterConnectionString))
            {
                // The record is read from the master database by CompanyID. With no record, the
                // method returns success without running any check.
                entity = masterDb.GetRensatraSysAdmin(account.CompanyID);
            }
            if (entity == null)
            {
                return ResultInfo.ToSuccess();
            }
            DogResponse dogModel = entity.DescryptContent();
            // The same result object is passed by ref through four checks in a fixed order:
            // signature, registration period, licence expiry, server expiry. Each check returns at
            // once if the result is no longer a success.
            ResultInfo result = ResultInfo.ToSuccess();
            CheckSignContent(account, ref result);
            CheckIsRegsiterExpiringTime(dogModel, ref result);
            CheckExpiringDateOfRegDog(dogModel, ref result);
            CheckServerExpiringDateOfRegDog(account, dogModel, ref result);
            return result;
        }

        /// <summary>
        /// Yields null for a null response. Otherwise it deserializes the Limit member into a
        /// DogLimit.
        /// </summary>
        static DogLimit Convert(DogResponse dogResponse)
        {
            if (dogResponse == null)
            {
                return null;
            }
            return dogResponse.Limit.ToObject<DogLimit>();
        }
        /// <summary>
        /// SaaS accounts (IsSaas 999) are skipped here. Other accounts get a renewal warning when
        /// the server expiry falls within the next 0 to 30 days.
        /// </summary>
        private static ResultInfo CheckServerExpiringDateOfRegDog(IAccountConfiguration account, DogResponse dogModel, ref ResultInfo previousResult)
        {
            if (!previousResult.IsSuccess())
            {
                return previousResult;
            }
            if (account.IsSaas == 999)
            {
                return previousResult;
            }
            DateTime now = DateTime.Now;
            // The difference is taken in whole days from local midnight. For example, an expiry
            // date five days ahead gives 5, which falls in the warning range.
            var totalDays = (dogModel.ServerExpiringTime.ToDate() - now.Date).Days;

            if (totalDays >= 0 && totalDays <= 30)
            {
                previousResult.ToError($"【感谢选择本软件】\n\n您的云服务器将于 " + dogModel.ServerExpiringTime.FormatCN() + $" 过期！剩余使用时间 {totalDays}天。\n\n为保障您的软件正常使用，请尽快进行续费！");
            }
            else
            {
                return previousResult;
            }
            return previousResult;

        }
        /// <summary>
        /// Accounts with BuyAll 1 never expire and are skipped.
        /// </summary>
        private static ResultInfo CheckExpiringDateOfRegDog(DogResponse dogModel, ref ResultInfo previousResult)
        {
            if (!previousResult.IsSuccess())
            {
                return previousResult;
            }
            if (dogModel.BuyAll == 1)
            {
                return previousResult;
            }
            var days = 0;
            var expiringTime = dogModel.ExpiringTime.ToDate();
            days = (expiringTime - DateTime.Now.Date).Days;
            // When 1 to 14 days remain, the result is an "expiring" warning. A negative count
            // gives an "expired" message. Any other count leaves the result unchanged.
            if (days > 0 && days < 15)
            {
                return previousResult.ToError($"【感谢选择本软件】\n\n您的软件将于 " + expiringTime.FormatCN() + $" 过期！剩余使用时间 {days}天。\n\n为保障您的软件正常使用，请尽快进行续费！");
            }
            else if (days < 0)
            {
                return previousResult.ToError($"【感谢选择本软件】\n\n您的软件已于 " + expiringTime.FormatCN() + "过期！\n\n为保障您的软件正常使用，请尽快进行续费！");
            }
            else
            {
                return previousResult;
            }
        }

        /// <summary>
        /// Rebuilds the signed content from the Sys_SysData rows in the account database and checks
        /// it against the signature stored in the SysValid row's comment.
        /// </summary>
        private static ResultInfo CheckSignContent(IAccountConfiguration account, ref ResultInfo previousResult)
        {
            if (!previousResult.IsSuccess())
            {
                return previousResult;
            }
            string db = account.AccountConnectionString;
            string sql = @"SELECT subname,subvalue,subcomment FROM dbo.Sys_SysData
                                WHERE SubName IN('ServerExpiringTime','ProductType','Validate','OPCounter','AccountNum','ZCFlag','DogNo','OffLine','SysValid','ZCDate','WriteDate','Company','AreaName','EndDate') ";
            List<dynamic> sourcelist = new List<dynamic>();
            using (ISqlSugarClient sugarDb = SqlSugerDatabase.Db(db))
            {
                // Each row is read as a dynamic object with subname, subvalue and subcomment
                // members. A null list leaves the result unchanged.
                sourcelist = sugarDb.Ado.SqlQuery<object>(sql);
                if (sourcelist == null)
                {
                    return previousResult;
                }
            }
            IDictionary<string, object> dic = new Dictionary<string, object>();

            for (int i = 0; i < sourcelist.Count; i++)
            {
                // Names are lower-cased and trimmed, so the lookups below use lower-case keys.
                string str = sourcelist[i].subname.ToLower().Trim();
                if (!string.IsNullOrWhiteSpace(str))
                {
                    if (str.ToLower().Trim().Equals("sysvalid"))
                    {
                        // For the SysValid row, both the comment (which holds the signature) and
                        // the value (which holds the signing version) are kept.
                        dic["sysvalid_subcomment"] = sourcelist[i].subcomment;
                        dic["sysvalid"] = sourcelist[i].subvalue;
                    }
                    else
                    {
                        dic[str] = sourcelist[i].subvalue;
                    }
                }
            }
            // Missing rows fall back to defaults, for example accountnum 99 and opcounter 0. The
            // defaults become part of the signed content, so they must match whatever was signed.
            var validate = dic.GetDirValue<string>("validate", "");
            var opcounter = dic.GetDirValue<int>("opcounter", 0);
            var accountnum = dic.GetDirValue<int>("accountnum", 99);
            var zcflag = dic.GetDirValue<int>("zcflag", 0);
            var company = dic.GetDirValue<string>("company", "");
            var dogno = dic.GetDirValue<string>("dogno", "");
            var areaname = dic.GetDirValue<string>("areaname", "");
            var zcdate = dic.GetDirValue<string>("zcdate", null);
            var offline = dic.GetDirValue<string>("offline", "");
            var writedate = dic.GetDirValue<string>("writedate", "");
            var enddate = dic.GetDirValue<string>("enddate", "");
            var serverexpiringtime = dic.GetDirValue<string>("serverexpiringtime", "");
            // Without a dog number the signature check is skipped entirely.
            if (string.IsNullOrWhiteSpace(dogno))
            {
                return previousResult;
            }
            var apiDictionary = new ApiDictionary();
            apiDictionary.Add("validate", validate);
            apiDictionary.Add("opcounter", opcounter);
            apiDictionary.Add("accountnum", accountnum);
            apiDictionary.Add("zcflag", zcflag);
            apiDictionary.Add("company", company);
            apiDictionary.Add("dogno", dogno);
            apiDictionary.Add("areaname", areaname);
            apiDictionary.Add("zcdate", zcdate);
            apiDictionary.Add("offline", offline);
            apiDictionary.Add("writedate", writedate);
            apiDictionary.Add("enddate", enddate);
            var sysvalid_subcomment = dic.GetDirValue<string>("sysvalid_subcomment", "");
            // The server expiry time is included in the signed content only when the SysValid
            // value is exactly "2.0". Any other value signs the shorter set of fields.
            if (dic.GetDirValue<string>("sysvalid", "") == "2.0")
            {
                apiDictionary.Add("serverexpiringtime", serverexpiringtime);
            }
            // SignUtils builds a single string from the dictionary, and that string is then
            // verified below.
            var signContent = SignUtils.GetSignContent(apiDictionary, "");
            var representing = CheckSign(signContent, sysvalid_subcomment);
            if (!representing.IsSuccess())
            {
                // A failed verification passes its message on to the shared result.
                previousResult.ToError(representing.Msg);
                return previousResult;
            }
            return previousResult;
        }
        private static ResultInfo CheckSign(string signContent, string sysvalid_subcomment)
        {
            try
            {
                var desIV = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0gV3cjcFPs+AdSiI/nMYDpE/3bNM/x29Seh1YxxMkjpCXoSSdjmTQTeRhlB7aKb0vZfpoEF20Og01j6laBjmbrCFQ+cLOOszhcIbUXQReLsF0EenfH4yTqWpZea225qOpuODlzVodYVpPB8+L13P4ib+CKxUhb5Z/0GjuTElykxZSjFkQBnBhnHo0FA4I+Rra4BDXGaQ5i6g1WiC+KI7oroCV86HJP38gVrj4R86Q2TsS9aJCfBY9o7srhh1+hKn6jETbiz9BFCaD0DZEKyqkG0cshjBzdmyVZLaIdabkdw4E3d1smDm96xSEptswruJH1EEk1awfxhdONBkriXn4wIDAQAB";
                // The content is checked against the stored signature with RSA2 over UTF-8, using
                // the fixed string as the key.
                var verifyRes = SignUtils.RSACheckContent(signContent, sysvalid_subcomment, desIV, "utf-8","RSA2");
                if (!verifyRes)
                {
                    return ResultInfo.ToError("软狗验签发生异常，请重新激活后重试");
                }
                return ResultInfo.ToSuccess();
            }
            catch (Exception ex)
            {
                // Any exception thrown during verification is logged and turned into an error
                // result, so this method never throws.
                LogFactory.Instance.Error($"狗：执行DogInfoCheckDaysOutOfDateRange时异常", ex);
                return ResultInfo.ToError("软狗验证时异常，请重新激活后重试");
            }
        }
        /// <summary>
        /// Registered dogs (RegFlag 1) skip this check. Unregistered ones get a warning while they
        /// are inside the free period.
        /// </summary>
        private static ResultInfo CheckIsRegsiterExpiringTime(DogResponse dogModel, ref ResultInfo previousResult)
        {
            if (!previousResult.IsSuccess())
            {
                return previousResult;
            }

            DateTime now = DateTime.Now;
            if (dogModel.RegFlag == 1)
            {
                return previousResult;
            }
            DateTime saleTime = dogModel.SaleTime.ToDate();
            // The free period ends LimitDay days after SaleTime. For example, with a sale 10 days
            // ago and LimitDay 30, totalDays is 20 and the message says 20天. When totalDays is 0,
            // it says 今天.
            var totalDays = (saleTime.AddDays(dogModel.LimitDay) - now.Date).Days;
            var days = totalDays == 0 ? "今天" : $"{totalDays}天";
            if (totalDays >= 0 && totalDays <= dogModel.LimitDay)
            {
                return previousResult.ToError($"【欢迎使用本软件】\n\n（1）您使用的软件还没有被注册，如果不注册该软件将在 {days} 后不能使用！\n\n（2）当前服务器时间为 {now.FormatCN()}，购买时间为 {saleTime.FormatCN()}，免注册时长为 {dogModel.LimitDay} 天，剩余使用时间 {days} ；\n\n（3） 注册后将不再显示本窗口，您的注册会使您的软件更加的完善，同时您的合法权益将得到保障；\n\n（4） 电子注册功能请使用在线注册功能(http://register.example)，谢谢您的支持！");
            }
            return previousResult;
        }
        /// <summary>
        /// 登录账套加密狗日期检查账套合法性
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static ResultInfo Execute(IAccountConfiguration account, OperatorInfo oper, Func<APIConfiguration, APIConfiguration> apiConfiguration = null)
        {
            // Both kinds of exception clear DogCache. A MessageException keeps its own code and
            // message, while any other exception is logged and its message returned.
            try
            {
                Ex.Throw(account == null, "参数不能为空");
                Ex.Throw(account.AccountConnectionString.IsNullOrWhiteSpace(), "账套数据库连接参数错误");
                Ex.Throw(account.MasterConnectionString.IsNullOrWhiteSpace(), "主数据库连接参数错误");

                // Combines the account settings with the operator's identity flags. IsSys later
                // decides whether the user-count check runs.
                DogArgsInfo dogArgs = new DogArgsInfo()
                {
                    AccountConnectionString = account.AccountConnectionString,
                    CompanyID = account.CompanyID,
                    Data = account.Data,
                    IsLoginOpManage = oper.IsLoginOpManage,
                    IsSaas = account.IsSaas,
                    IsSys = oper.IsSys,
                    MasterConnectionString = account.MasterConnectionString,
                    ProductTag =account.ProductTag,
                    ReleaseDate = account.ReleaseDate,
                    UserID = oper.UserID,
                    Version = account.Version
                };

              

                return invokerExecute(dogArgs, apiConfiguration);
            }
            catch (MessageException ex)
            {
                DogCache.Clear();
                return new ResultInfo(ex.Code, ex.Msg);
            }
            catch (Exception ex)
            {
                DogCache.Clear();
                LogFactory.Instance.Error($"DogVerify.Execute", ex);
                return ResultInfo.ToError(ex.Message);
            }

        }

        /// <summary>
        /// Runs the full login check and throws on any failure. Execute turns those exceptions into
        /// a result.
        /// </summary>
        static ResultInfo invokerExecute(DogArgsInfo dogArgs, Func<APIConfiguration, APIConfiguration> apiConfiguration = null)
        {
            var dogsysAdmin = DogService.QueryDogInfo(dogArgs);
            if (dogsysAdmin == null)
            {
                // A company with no stored dog record goes through the not-registered path, which
                // checks limits against default trial data.
                return notRegisterInvoker(dogArgs);
            }

            //依据查询出来的数据库狗信息，尝试取出请求api服务端的Aes密钥
            var content = dogsysAdmin.Content.ToAesDescrypt("YOUR_AES_KEY", "", AESUtils.AesKey_Size.Size_128);

            //数据库未取出 但body字段数据存在的情况下
            if (string.IsNullOrWhiteSpace(content) && dogsysAdmin.Body.IsNotNullOrWhiteSpace())
            {
                var httpResponse = dogsysAdmin.Body.ToObject<ApiModel<DogResponse>>();
                Ext.ThrowMsg(httpResponse?.Code != "SUCCESS",  httpResponse.Code, httpResponse.Msg);
            }
            //判断是否Aes密钥不存在

            Ext.Throw(content.IsNullOrWhiteSpace(), ErrorCodes.Content_AES_Null);

            //检验签名认证
            DogExtensions.VerifyData(dogsysAdmin.Content, dogsysAdmin.Sign);

            var dog = content.ToObject<DogResponse>();

            // When a refresh is due, the API reply replaces both the parsed dog and the stored
            // record, so the later checks use fresh data.
            if (isRequestServiceData(dog))
            {
                var apiModel= VerifyApi(dogsysAdmin, dogArgs, apiConfiguration);
                dog = apiModel.Content;
                //更新到数据库主库狗信息
                dogsysAdmin= UpdateDate(dogArgs, apiModel);

               

            }

            var idInfo = AppIDentity.GetInfo(dogArgs);
            //验证一下Token是否与当前信息一致
            var tokenRes = SignContent.Validate(dog, idInfo.UUID, idInfo.DBGuid);
            Ext.Throw(!tokenRes, ErrorCodes.Token_Check_Error);

            var dogProdudct = DogExtensions.DogResponseConvert(dog);

            // A suspended dog fails when its suspension expiry has passed, or when it has a reason
            // text, or when it has no expiry at all. A suspension with a future expiry and no
            // reason lets the login continue.
            if (dog.IsStop == 1)
            {
                var expire = dog.StopReason ?? string.Empty;
                //账户暂停 
                if (dog.StopExpireTime != null)
                {
                    //检查暂停过期时间
                    Ext.Throw((dog.StopExpireTime ?? DateTime.MinValue) <= DateTime.Now, ErrorCodes.Dog_Stop_ExpiringTime);
                }
                //提示暂停原因
                Ext.ThrowMsg(!string.IsNullOrWhiteSpace(expire), "ERROR", expire);

                Ext.Throw(dog.StopExpireTime == null, ErrorCodes.Dog_Stop, expire);

            }

            // The account limits are checked against the master database, before the account
            // database is opened.
            using (ISqlSugarClient masterDb = SqlSugerDatabase.Db(dogArgs.MasterConnectionString))
            {
                Check_AccountNumber(masterDb, dogArgs, dogProdudct);
            }

            using (ISqlSugarClient db = SqlSugerDatabase.Db(dogArgs.AccountConnectionString))
            {
                CheckExpireDate(dogArgs, dogProdudct);
                // System operators skip the user-count check.
                if (!dogArgs.IsSys)
                {
                    CheckUserCount(dogArgs, dogProdudct);
                }
                var repository = new AccountRepository(db);
                repository.WriteAccountInfo(dogArgs.ProductTag, dogsysAdmin, dog);
            }
            // The product is cached only after every check has passed.
            DogCache.AddOrUpdate(dogArgs.CompanyID, dogProdudct);
            return ResultInfo.ToSuccess();
        }
        /// <summary>
        /// Decides whether the stored dog data must be refreshed from the API.
        /// </summary>
        static bool isRequestServiceData(DogResponse dog)
        {
            // A ScanDay of 0 or less is treated as 3. A ScanDay of 999 or more marks offline use,
            // which is never refreshed. UpdateDate sets IsOffline from the same threshold.
            var serverScan = dog.ScanDay <= 0 ? 3 : dog.ScanDay;
            if (serverScan >= 999)
            {
                return false;
            }
            // Refreshes once the last scan is at least serverScan days old. For example, a scan 3
            // days ago with ScanDay 0 triggers a refresh.
            if (dog.ScanCheckUtcDate.FormatCN().AddDays(serverScan) <= DateTime.UtcNow)
            {
                return true;
            }
            //买断不检查
            if (dog.BuyAll == 0 && dog.ExpiringTime.FormatCN() < DateTime.Now)
            {
                return true;
            }
            //saas过期
            if (dog.ServerExpiringTime.FormatCN() < DateTime.Now)
            {
                return true;
            }
            // An unregistered dog whose free period, SaleTime plus LimitDay, has ended also
            // triggers a refresh.
            if (dog.RegFlag == 0 && dog.SaleTime.FormatCN("yyyy-MM-dd HH:mm:ss.fff", DateTime.MinValue).AddDays(dog.LimitDay) < DateTime.Now)
            {
                return true;
            }
            return false;

        }

        static ApiModel<DogResponse> VerifyApi(FMD_RENSATRASysadminEntity sysAdmin, IAccountConfiguration dogArgs, Func<APIConfiguration, APIConfiguration> apiConfiguration = null)
        {
            // The callback receives the default configuration and may return a changed one. A null
            // callback or a null return both fall back to the default.
            var sdkConfig = apiConfiguration?.Invoke(DogClientConstants.DefaultApiConfig);
            sdkConfig ??= DogClientConstants.DefaultApiConfig;
            var dogApi = new DogRequestApi(sdkConfig);

            var identity = AppIDentity.GetInfo(dogArgs);
            // The stored encrypted register code fills both register-code fields. ProductInfo is
            // the version and release date joined by a hyphen.
            var verify = new VerifyDto()
            {
                DogNo = sysAdmin.DogNumber,
                RegisterCode = sysAdmin.EncryRegisterCode,
                EncryptRegisterCode = sysAdmin.EncryRegisterCode,

                UUID = identity.UUID,

                ProductInfo = $"{dogArgs.Version}-{dogArgs.ReleaseDate}",
                ProductTag = dogArgs.ProductTag,
                DBGuid = identity.DBGuid,
                IsSaas = dogArgs.IsSaas,
                
            };
            var dogResponse = dogApi.Verify(verify);
            return dogResponse;
        }
        /// <summary>
        /// 修改信息到服务器
        /// </summary>
        /// <param name="rqData"></param>
        static FMD_RENSATRASysadminEntity UpdateDate(IAccountConfiguration account, ApiModel<DogResponse> rqData)
        {
            //防止狗验证API全部挂掉的情况下，查询不出最新的狗信息
            string desKey = "YOUR_AES_KEY";
            string desIV = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0gV3cjcFPs+AdSiI/nMYDpE/3bNM/x29Seh1YxxMkjpCXoSSdjmTQTeRhlB7aKb0vZfpoEF20Og01j6laBjmbrCFQ+cLOOszhcIbUXQReLsF0EenfH4yTqWpZea225qOpuODlzVodYVpPB8+L13P4ib+CKxUhb5Z/0GjuTElykxZSjFkQBnBhnHo0FA4I+Rra4BDXGaQ5i6g1WiC+KI7oroCV86HJP38gVrj4R86Q2TsS9aJCfBY9o7srhh1+hKn6jETbiz9BFCaD0DZEKyqkG0cshjBzdmyVZLaIdabkdw4E3d1smDm96xSEptswruJH1EEk1awfxhdONBkriXn4wIDAQAB";
            string aes = RSAUtils.RSAEncrypt(desKey, desIV, "utf-8");
            // The reply Content must not be null here, because DogNo and EncryptRegisterCode are
            // read from it without a null check.
            var t = rqData.Content;
            var model = new FMD_RENSATRASysadminEntity()
            {
                Aes = aes,
                Body = rqData.ToJsonString(),
                ClientVersion = "7.3",
                CompanyID = account.CompanyID,
                Content = rqData.Data,
                CreateTime = DateTime.UtcNow,
                DogNumber = t.DogNo,
                EncryRegisterCode = t.EncryptRegisterCode,
                LicenseType = t?.LicenseType,
                Token = t?.Token,
                ProductTag = t?.ProductTag,
                ApiVersion = rqData.Version,
                IsOffline = t?.ScanDay >= 999 ? 1 : 0,
                IsTryOut = 0,
                Sign = rqData.Sign
            };
            using (ISqlSugarClient masterDb = SqlSugerDatabase.Db(account.MasterConnectionString))
            {
                var repository = new FMD_RensatraSysAdminRepository(masterDb);
                repository.AddOrUpdate(model);
            }
            return model;
        }

        /// <summary>
        /// Takes the cached product for the company, or builds the default not-registered data and
        /// caches it.
        /// </summary>
        static ResultInfo notRegisterInvoker(DogArgsInfo dogArgs)
        {
            var dogProduct = DogCache.Get(dogArgs.CompanyID, () =>
            {
                return DogExtensions.NotRegisterInitData(dogArgs);
            });
            using (ISqlSugarClient masterDb = SqlSugerDatabase.Db(dogArgs.MasterConnectionString))
            {
                //验证主库账套数量
                Check_AccountNumber(masterDb, dogArgs, dogProduct);
            }

            using (ISqlSugarClient db = SqlSugerDatabase.Db(dogArgs.AccountConnectionString))
            {
                // The user count and the account info write share one account-database connection.
                Check_UserCount(db, dogArgs, dogProduct);
                WriteAccountInfo_NotRegister(db, dogArgs, dogProduct);
            }
            return ResultInfo.ToSuccess();
        }

        static void WriteAccountInfo_NotRegister(ISqlSugarClient db, DogArgsInfo dogArgs, DogInfoWithProduct dogProduct)
        {
            var repository = new AccountRepository(db);
            repository.WriteAccountInfo_NotRegister(dogArgs, dogProduct);
        }

        /// <summary>
        /// LicenseType 0 and system operators skip the check. The message adds the 试用版 prefix when
        /// the product has no dog number.
        /// </summary>
        static void Check_UserCount(ISqlSugarClient db, DogArgsInfo account, DogInfoWithProduct dogProduct)
        {
            if (dogProduct.LicenseType == 0)
            {
                return;
            }
            if (account.IsSys)
            {
                return;
            }
            var isSaas = account.IsSaas == 999 ? 1 : 0;

            var repository = new AccountRepository(db);
            var count = repository.ErpUserCount(isSaas);
            // The check fails only when the count is strictly greater than the limit. For example,
            // with UserCount 5, five users pass and six fail.
            var isOpo = count > dogProduct.UserCount;
            Ex.Throw(isOpo, $"{(dogProduct.DogNo.IsNullOrWhiteSpace() ? "试用版：" : "")}超出授权的{dogProduct.UserCount}用户,请使用管理员账号登录系统后删除多余操作员");
        }

        /// <summary>
        /// Fails when the number of active accounts exceeds ActiveNum, or when the total number of
        /// accounts exceeds MaxAccountNum. Being equal to either limit passes.
        /// </summary>
        static void Check_AccountNumber(ISqlSugarClient db, DogArgsInfo dogArgs, DogInfoWithProduct dogProduct)
        {
            var sql = new FMD_AccountListRepository(db);

            var accountCount = sql.GetAccountCount(dogArgs.CompanyID);
            Ex.Throw(accountCount.ActiveCount > dogProduct.ActiveNum, "软件激活账套数超过授权许可");
            Ex.Throw(accountCount.SumCount > dogProduct.MaxAccountNum, "软件总的账套数量超过授权许可");
        }

        static void CheckExpireDate(IAccountConfiguration account, DogInfoWithProduct dogResponse)
        {
            DateTime now = DateTime.Now;
            //过期提示
            Ext.Throw(
                dogResponse.RegFlag == 0 && dogResponse.SaleTime.FormatCN("yyyy-MM-dd HH:mm:ss.fff", DateTime.MinValue).AddDays(dogResponse.LimitDay) < DateTime.Now,
                ErrorCodes.No_Registration_Period
                );

            //判断订制软件过期时间
            Ext.Throw(dogResponse.BuyAll != 1 && dogResponse.ExpiringTime < now, ErrorCodes.Dog_ExpiringTime);
            // The server expiry is enforced here only for SaaS accounts (IsSaas 999).
            Ext.Throw(account.IsSaas == 999 && dogResponse.ServerExpiringTime < now, ErrorCodes.Dog_Server_ExpiringTime);
            //检查更新过期时间
            var scanUtcDate = dogResponse.ScanCheckUtcDate.AddDays(dogResponse.ScanDay + 2);
            // Allows two days of grace after the scan interval. For example, with ScanDay 7 and a
            // scan on day X, the check fails after X+9 days in UTC.
            Ext.Throw(scanUtcDate < DateTime.UtcNow, ErrorCodes.Dog_Scan_TimeExpir, scanUtcDate.FormatCN());
        }

        static void CheckUserCount(IAccountConfiguration account, DogInfoWithProduct dog)
        {
            if (dog.LicenseType == 0)
            {
                return;
            }
            // Admins are counted as users for SaaS accounts or when the limit flag IsAdminAsUser
            // is 1. The check then opens its own connection to the account database.
            var includeAdmin = account.IsSaas == 999 || dog.Limit?.IsAdminAsUser == 1 ? 1 : 0;
            using (ISqlSugarClient db = SqlSugerDatabase.Db(account.AccountConnectionString))
            {
                var repository = new AccountRepository(db);
                var count = repository.ErpUserCount(includeAdmin);
                var isOpo = count > dog.UserCount;
                Ext.Throw(isOpo, ErrorCodes.Dog_AllowUserCount_Error);

            }
        }
    }

}
