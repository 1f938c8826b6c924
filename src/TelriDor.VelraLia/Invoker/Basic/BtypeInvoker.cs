/*
 * Routes Btype calls by method name to IBtypeAppService and wraps each reply in an ExecuteResult
 * with a message and a dictionary payload. Save treats a model without a positive BID as new.
 * After a successful save, it reads the record's typeId from dbo.Bas_BType through GetBtypeIdById.
 * Failures are caught and logged, so callers get an error result instead of an exception.
 */
namespace TelriDor.VelraLia.Invoker.Basic
{
    using global::System;
    using global::System.Collections.Generic;
    using TelriDor.VelraLia.Dto;
    using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
    using Galbenia.Dependency;
    using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
    using global::System.Data;
    using TelriDor.DbConnection;
    using Newtonsoft.Json;

    /// <summary>
    /// 业务服务路器类-Basic-客户/供货商路由类
    /// </summary>
    public class BtypeInvoker : BasicInvoker, IBasicInvoker
    {
        public BtypeInvoker(Type serviceType, string methodName, object[] param)
            : base(serviceType, methodName, param)
        {
        }

        /// <summary>
        /// 调用服务
        /// </summary>
        public ExecuteResult Invoke()
        {
            // This default stands when no case matches, so an unknown method name yields an error
            // result with an empty message.
            var executeResult = new ExecuteResult(ApiCode.Error, "");
            // Lowercasing makes the match case-insensitive, so "Save" and "SAVE" both reach Save,
            // but the case labels must stay lowercase.
            switch (MethodName.ToLower())
            {
                case "save":        //保存客户/供货商

                    executeResult = Save();
                    break;
                case "getbtypeinfo":     //获取客户/供货商信息

                    executeResult = GetBtypeInfo();
                    break;
            }
            return executeResult;
        }

        /// <summary>
        /// 保存客户/供应商
        /// </summary>
        /// <returns></returns>
        private ExecuteResult Save()
        {
            var msg = "修改";

            try
            {
                var _BtypeAppService = Manger.Resolve<IBtypeAppService>();
                // If Param[0] is not a SaveBtypeInput, the cast gives null and reading BID throws,
                // which the catch turns into the exception result.
                var inputModel = Param[0] as SaveBtypeInput;

                // A BID of zero or below is saved as a new record, so these fixed defaults, the
                // creation time and the save wording are set before the service sees the model.
                if (inputModel.BID <= 0)
                {
                    //新增客户/供货商
                    inputModel.ImportType = 1000;
                    inputModel.Createdate = DateTime.Now;
                    inputModel.ArLimit = "-1";
                    msg = "保存";
                }

                var result = _BtypeAppService.Save(inputModel);

                // Success here is decided by an exact, case-sensitive match on the Code string.
                if (result.Code == "SUCCESS")
                {
                    // The JSON round trip flattens the service result into a mutable dictionary so
                    // TypeId can be appended; Add throws if the result already has a TypeId key,
                    // which lands in the catch.
                    var dictReturn = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(result));
                    dictReturn.Add("TypeId", this.GetBtypeIdById(result.Id));
                    return new ExecuteResult(ApiCode.Success, "客户/供货商" + msg + "成功！", dictReturn);
                }
                else
                {
                    var dictReturn = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(result));
                    dictReturn.Add("TypeId", string.Empty);
                    return new ExecuteResult(ApiCode.Error, "客户/供货商" + msg + "失败！", dictReturn);
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "客户/供货商" + msg + "调用异常，请确认后重试！");

            }
        }

        /// <summary>
        /// 获取客户/供应商信息
        /// </summary>
        /// <returns></returns>
        private ExecuteResult GetBtypeInfo()
        {
            try
            {
                var _BtypeAppService = Manger.Resolve<IBtypeAppService>();
                var inputModel = Param[0] as SaveBtypeInput;
                var returnInfo = _BtypeAppService.GetBtypeInfo(inputModel);
                // If the service returns null, the round trip yields a null dictionary, yet the
                // result is still reported as success.
                var dictInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(returnInfo));
                return new ExecuteResult(ApiCode.Success, "获取客户/供货商信息成功！", dictInfo);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "获取客户/供货商信息失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 根据编号Bid获取客户/供货商Id
        /// </summary>
        /// <returns>TypeId</returns>
        private string GetBtypeIdById(int bid)
        {
            // Each lookup opens and disposes its own context, and any database exception here
            // propagates to Save's catch.
            using (IDbContext db = Manger.Resolve<IDbContextFactory>().Create())
            {
                var para = new SqlDbParameters();
                para.Add("@bid", bid);
                var temp = db.SelectFirstRow("SELECT typeId FROM dbo.Bas_BType WHERE BID=@bid", para);
                if (temp != null)
                {
                    return temp.GetValue<string>("typeid");
                }
            }
            // A BID with no matching row gives an empty TypeId rather than null.
            return string.Empty;
        }
    }
}
