/*
 * Saves and loads the bill through the domain service. Save returns early if the input DTO is
 * invalid. Otherwise it fills null members through the optional ValueHandler and maps the header
 * and detail input types into an entity. It then runs the Web_CheckInfo stored procedure as a
 * pre-check, and only if that returns 0 does it pass the entity and rate to the domain save.
 * Failures come back as a BillResultOutput rather than an exception. LoadBill passes the ids to
 * the domain service and maps the result to the output DTO.
 */
using System;
using Galbenia;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial.Domain;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial
{
    /// <summary>
    /// Calls to this service also pass through ParameterValidationInterceptor, besides the IsValid
    /// check inside Save.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class IniSubcontractMaterialAppService : IIniSubcontractMaterialAppService, ITransientDependency
    {
        IDbContextFactory _dbConnectionFacotry;
        public IIniSubcontractMaterialDomainService IniSubcontractMaterialDomainService { get; }
        /// <summary>
        /// Save and LoadBill both call Map on this, so it must be non-null before either runs.
        /// </summary>
        public Galbenia.AutoMappers.ICreateMapper mapper { set; get; }

        /// <summary>
        /// 对象属性NULL值处理器
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Save's last catch uses the string this returns from Error as a log ID in the failure
        /// message.
        /// </summary>
        public ILogger Logger { set; get; } = TelriDor.Web.FrameWorks.IocInstance.Log;
        public IniSubcontractMaterialAppService(IIniSubcontractMaterialDomainService iniSubcontractMaterialDomainService, IDbContextFactory dbConnectionFacotry, ICreateMapper mapper) {
            _dbConnectionFacotry = dbConnectionFacotry;
            this.IniSubcontractMaterialDomainService = iniSubcontractMaterialDomainService;
        }

        /// <summary>
        /// rate is not read here; it is passed unchanged to the domain service's Save.
        /// </summary>
        public BillResultOutput Save(IniSubcontractMaterialInput input,decimal rate)
        {
            // Invalid input returns its own result before any null handling, mapping or database
            // work.
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                // Runs before mapping, so the entity is built from the handled values; with no
                // handler this step is skipped.
                if (this.ValueHandler != null)
                    this.ValueHandler.HandleObject(input);

                // Both type maps are registered so that the nested PublicEntity list maps into
                // detail entities along with the header.
                var Inientity = this.mapper.Map<IniSubcontractMaterialEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(IniSubcontractMaterialInput));
                    expression.CreateAutoAttributeMaps(typeof(IniSubcontractMaterialDetailInput));
                });
               
                #region 消息提示


                #region  消息提示
                string msg = "";

                // This context comes from the container, and the using block disposes it once the
                // check ends, before the domain save runs.
                using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        // PID and BID come from the header; KID and WID are always sent as 0.
                        var procParams = new SqlDbParameters();
                        procParams.Add("@intPID", input.PID);
                        procParams.Add("@intKID", 0);
                        procParams.Add("@intWID", 0);
                        procParams.Add("@intDealBID", input.BID);
                        // @intReturn and @strMsg are output parameters, read back after the
                        // procedure call.
                        procParams.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                        procParams.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);

                        db.ExecuteNonQueryProcedure("Web_CheckInfo", procParams);

                        var returnVal = procParams.Get<int>("@intReturn");
                        msg = procParams.Get<string>("@strMsg");

                        // Any nonzero return stops the save. For example, a return of 1 sends back
                        // Failed(msg), and the domain Save is never called.
                        if (returnVal != 0)
                        {
                            return BillResultOutput.Failed(msg);
                        }

                    }
                    catch (MessageException exp)
                    {
                        // Only MessageException is handled here; other exceptions reach the outer
                        // catch and are logged.
                        return BillResultOutput.Failed(exp.ToString());
                    }

                }
                #endregion
                #endregion

                // A null result means failure, and a generic message is returned.
                var result = this.IniSubcontractMaterialDomainService.Save(Inientity, rate);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                return BillResultOutput.Failed("保存失败！");
            }
            catch (BillHandleResultException bhrExp)
            {
                // The handle result carried by the exception is returned as the bill result.
                return new BillResultOutput(bhrExp.HandleResult);
            }
            catch (Exception exp)
            {
                string logId = this.Logger.Error("保存异常", exp);
                // The exception ID is appended only when the logger returned a non-empty one.
                return BillResultOutput.Failed("保存失败！" + (string.IsNullOrEmpty(logId) ? string.Empty : "异常ID：" + logId));
            }
        }

        /// <summary>
        /// The ids are not validated here; whatever the domain service returns is mapped to the
        /// output DTO.
        /// </summary>
        public IniSubcontractMaterialOutput LoadBill(int pid, int bid)
        {
            var result = this.IniSubcontractMaterialDomainService.LoadBill(pid, bid);
            return this.mapper.Map<IniSubcontractMaterialOutput>(result);
        }
    }
}
