/*
 * Activates a dog license for one company, and unbinds a dog from a company, through calls to the
 * remote dog API made by DogRequestApi. Both methods first count the company's accounts in the
 * master database. They then send those counts with the app identity from AppIDentity.GetInfo and
 * the account's product fields. Activation verifies the signed response and hands it to
 * DogService.UpdateLinceseInfo, which rewrites the stored license. Unbinding deletes the local dog
 * rows when it succeeds. An optional callback receives DogClientConstants.DefaultApiConfig and may
 * return adjusted API settings.
 */
using System;
using JalviTec.DogClient.Constants;
using JalviTec.DogClient.Dtos;
using JalviTec.DogClient.Repositorys;
using JalviTec.DogClient.Utils;
using JalviTec.DogSdk;
using JalviTec.DogSdk.Dtos;
using JalviTec.Standard;
using JalviTec.Standard.Exceptions;
using JalviTec.Standard.Extensions;
 

namespace JalviTec.DogClient
{
    public static class DogActive
    {
        /// <summary>
        /// 激活
        /// </summary>
        /// <param name="account"></param>
        /// <param name="activeDto"></param>
        /// <param name="apiConfiguration"></param>
        /// <returns></returns>
        public static ResultInfo Execute(IAccountConfiguration account, DogModel activeDto, Func<APIConfiguration, APIConfiguration>? apiConfiguration = null)
        {
            // These checks run before the try block, so their exceptions reach the caller instead
            // of becoming a ResultInfo.
            Ex.Throw(account == null, "参数不能为空");
            Ex.Throw(account.MasterConnectionString.IsNullOrWhiteSpace(), "主库连接参数错误");
            try
            {
                AccountSummary accountSummary = new AccountSummary();
                using (var MasterDB = SqlSugerDatabase.Db(account.MasterConnectionString))
                {
                    // SumCount and ActiveCount go to the server as AccountNum and ActiveNum. The
                    // connection is disposed before the remote call starts.
                    accountSummary = DBInfo.GetAccountCount(MasterDB, account.CompanyID);
                }

                // If the callback is null or returns null, the default configuration is used.
                var dog = new DogRequestApi(apiConfiguration?.Invoke(DogClientConstants.DefaultApiConfig) ?? DogClientConstants.DefaultApiConfig);
                var identifier = AppIDentity.GetInfo(account);
                // ProductInfo joins version and release date with a hyphen, so Version "A" and
                // ReleaseDate "B" give "A-B".
                ActiveDto dto = new ActiveDto
                {
                    UUID = identifier.UUID,
                    DBGuid = identifier.DBGuid,
                    DogNo = activeDto.DogNo,
                    IsSaas = account.IsSaas,
                    RegisterCode = activeDto.RegisterCode,
                    ProductInfo = $"{account.Version}-{account.ReleaseDate}",
                    ProductTag = account.ProductTag,
                    AccountNum = accountSummary.SumCount,
                    ActiveNum = accountSummary.ActiveCount
                };
                var res = dog.Active(dto);
                Ext.Throw(res == null, ErrorCodes.Request_Error);
                // An unsuccessful response returns the server's code and message without verifying
                // the signature or touching the database.
                if (!res.IsSuccess())
                {
                    return new ResultInfo(res.Code, res.Msg);
                }
                // The signed Data is checked against Sign before anything is stored. Content must
                // also be present, because UpdateLinceseInfo builds the saved row from it.
                res.Data.VerifyData(res.Sign);
                Ext.Throw(res?.Content == null, ErrorCodes.Content_IS_ERROR);
                DogService.UpdateLinceseInfo(account, res!);
                return new ResultInfo().ToSuccess();
            }
            catch (MessageException ex)
            {
                // Failures raised with a code inside the try come back as a result carrying that
                // code.
                return new ResultInfo(ex.Code, ex.Message);
            }
            catch (Exception ex)
            {
                // The tick-based id appears both in the log entry and in the returned message, so
                // the two can be matched.
                var errorId = DateTime.Now.Ticks.ToString();
                JalviTec.Standard.Logs.LogFactory.Instance.Error("狗:激活异常时生成未知异常。errorid:" + errorId, ex);
                return new ResultInfo().ToError($"狗激活时发生未知异常(errorid:{errorId})");
            }
            finally
            {
                // The cache is cleared whether activation succeeded or failed, so the next
                // DogCache read reloads from the master database.
                DogCache.Clear();
            }
        }

        /// <summary>
        /// 解绑狗。
        /// </summary>
        /// <param name="account"></param>
        /// <param name="dogModel"></param>
        /// <param name="apiConfiguration"></param>
        /// <returns></returns>
        public static ResultInfo Unbind(IAccountConfiguration account, UnbindDogModel dogModel, Func<APIConfiguration, APIConfiguration>? apiConfiguration = null)
        {
            Ex.Throw(account == null, "参数不能为空");
            Ex.Throw(account.MasterConnectionString.IsNullOrWhiteSpace(), "主库连接参数错误");
            Ex.Throw(string.IsNullOrWhiteSpace(dogModel?.DogNo), "狗号不能为空");

            AccountSummary accountSummary = new AccountSummary();
            using (var MasterDB = SqlSugerDatabase.Db(account.MasterConnectionString))
            {
                accountSummary = DBInfo.GetAccountCount(MasterDB, account.CompanyID);
            }

            var dog = new DogRequestApi(apiConfiguration?.Invoke(DogClientConstants.DefaultApiConfig) ?? DogClientConstants.DefaultApiConfig);
            var identifier = AppIDentity.GetInfo(account);
            var dto = new ClearDto
            {
                UUID = identifier.UUID,
                DBGuid = identifier.DBGuid,
                DogNo = dogModel.DogNo,
                IsSaas = account.IsSaas,
                RegisterCode = dogModel.RegisterCode,
                ProductInfo = $"{account.Version}-{account.ReleaseDate}",
                ProductTag = account.ProductTag,
                AccountNum = accountSummary.SumCount,
                ActiveNum = accountSummary.ActiveCount
            };
            var rqData = dog.Clear(dto);
            Ext.Throw(rqData == null, ErrorCodes.Request_Error);
            // Here the signature is verified before the success check, unlike in Execute.
            rqData.Data.VerifyData(rqData.Sign);
            if (rqData.IsSuccess())
            {
                // Only a successful unbind removes the local records for that dog number, using a
                // fresh connection.
                using (var db = SqlSugerDatabase.Db(account.MasterConnectionString))
                {
                    var rwxsysAdminRepository = new FMD_RensatraSysAdminRepository(db);
                    rwxsysAdminRepository.DeleteWithDog(dogModel.DogNo);
                }
            }
            // The server's code and message are returned in both cases. With no try block here,
            // request and database exceptions propagate to the caller.
            return new Standard.ResultInfo(rqData.Code, rqData.Msg);
        }

    }
}
