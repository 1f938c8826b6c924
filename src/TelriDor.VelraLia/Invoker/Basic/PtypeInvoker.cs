/*
 * Routes Ptype calls by method name to IPTypeAppService and wraps each reply in an ExecuteResult
 * with a message and a dictionary payload. SavePtype treats an mType of 1 as a new record. When
 * the service returns a positive Id, it reads that record's typeId from dbo.Bas_PType through
 * GetPtypeIdById. Failures are caught and logged, so callers get an error result instead of an
 * exception.
 */
namespace TelriDor.VelraLia.Invoker.Basic
{
    using global::System;
    using global::System.Collections.Generic;
    using Galbenia.Dependency;
    using TelriDor.VelraLia.Dto;
    using Newtonsoft.Json;
    using TelriDor.Web.BasicConfigModules.Domain.Model;
    using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
    using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
    using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
    using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
    using global::System.Data;
    using TelriDor.DbConnection;
    using Galbenia.Web.Script;

    /// <summary>
    /// 业务服务路器类-Basic-商品路由类
    /// </summary>
    public class PtypeInvoker : BasicInvoker, IBasicInvoker
    {
        public PtypeInvoker(Type serviceType, string methodName, object[] param)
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
            // Matching is case-insensitive, and the labels here are "saveptype" and
            // "getptypeinfo", not the shorter names the Btype router accepts.
            switch (MethodName.ToLower())
            {
                case "saveptype":        //保存商品

                    executeResult = SavePtype();
                    break;
                case "getptypeinfo":     //获取商品信息

                    executeResult = GetPtypeInfo();
                    break;
            }
            return executeResult;
        }

        /// <summary>
        /// 保存商品
        /// </summary>
        /// <returns></returns>
        private ExecuteResult SavePtype()
        {
            // This starts as the edit wording and switches to the save wording only for new
            // records, so every message below names the operation attempted.
            var msg = "修改";

            try
            {
                var _PTypeAppService = Manger.Resolve<IPTypeAppService>();
                // A Param[0] of another type casts to null, and the mType read then throws into
                // the catch.
                var inputModel = Param[0] as SavePtypeInput;

                // Newness comes from mType, not from the id: mType 1 gets the fixed ImportType and
                // ITID defaults, while mType 0 or 2 is saved unchanged with the edit wording.
                if (inputModel.mType == 1)
                {
                    //新增商品信息
                    inputModel.ImportType = 1000;
                    inputModel.ITID = 2;
                    msg = "保存";
                }

                var result = _PTypeAppService.SavePtype(inputModel);

                // Success is judged by a positive returned Id rather than a status code, so an Id
                // of 0 gives the failure result whatever else the result holds.
                if (result.Id > 0)
                {
                    // The round trip turns the result into a dictionary so TypeId can be added; a
                    // TypeId key already present makes Add throw into the catch.
                    var dictReturn = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(result));
                    dictReturn.Add("TypeId", this.GetPtypeIdById(result.Id));
                    return new ExecuteResult(ApiCode.Success, "商品" + msg + "成功！", dictReturn);
                }
                else
                {
                    var dictReturn = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(result));
                    dictReturn.Add("TypeId", string.Empty);
                    return new ExecuteResult(ApiCode.Error, "商品" + msg + "失败！", dictReturn);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller receives a fixed text.
                this.Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "商品" + msg + "调用异常，请确认后重试！");

            }
        }

        /// <summary>
        /// 获取商品信息
        /// </summary>
        /// <returns></returns>
        private ExecuteResult GetPtypeInfo()
        {
            try
            {
                var _BtypeAppService = Manger.Resolve<IPTypeAppService>();
                var inputModel = Param[0] as SavePtypeInput;
                var returnInfo = _BtypeAppService.GetPtypeInfo(inputModel);
                // A null service reply becomes a null dictionary, still reported as success.
                var dictInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(returnInfo));
                return new ExecuteResult(ApiCode.Success, "获取商品信息成功！", dictInfo);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "获取商品信息失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 根据商品编号pid获取商品TypeId
        /// </summary>
        /// <returns>TypeId</returns>
        private string GetPtypeIdById(int pid)
        {
            // Each lookup opens and disposes its own context, and database exceptions propagate to
            // SavePtype's catch.
            using (IDbContext db = Manger.Resolve<IDbContextFactory>().Create())
            {
                var para = new SqlDbParameters();
                para.Add("@pid", pid);
                var temp = db.SelectFirstRow("SELECT typeId FROM dbo.Bas_PType WHERE PID=@pid", para);
                if (temp != null)
                {
                    return temp.GetValue<string>("typeid");
                }
            }
            // A pid with no matching row gives an empty TypeId rather than null.
            return string.Empty;
        }
    }
}
