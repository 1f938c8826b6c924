/*
 * Saves and loads the opening-stock bill of one product in one warehouse, keyed by PID and WID.
 * Save runs in a fixed order: attribute validation on the input, optional null-value handling,
 * mapping to the domain entity, then a stored-procedure pre-check. Only after that does it call
 * the domain service's Save. Every failure is returned as a failed BillResultOutput instead of
 * being thrown. LoadBill asks the domain service for the same PID/WID pair and maps the result to
 * the lowercase-keyed output DTO.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area.Validation;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop
{
    /// <summary>
    /// Castle's Interceptor attribute routes calls on this service through
    /// ParameterValidationInterceptor.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class IniWorkShopAppService : IIniWorkShopAppService, ITransientDependency
    {
        #region 构造函数
        /// <summary>
        /// Stored from the constructor; Save's pre-check creates its own context from the factory
        /// resolved under Constant.ERP.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;
        public TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain.IIniWorkShopDomainService IniWorkShopDomainService { get; }

        public IniWorkShopAppService(
            IIniWorkShopDomainService iniWorkShopDomainService
            , IDbContextFactory dbConnectionFacotry,ICreateMapper mapper)
        {
            _dbConnectionFacotry = dbConnectionFacotry;
            IniWorkShopDomainService = iniWorkShopDomainService;
            this.mapper = mapper;
        }
        #endregion

        public ICreateMapper mapper { get ; set ; }
        IObjectMemberNullValueHandler valueHandler;
        /// <summary>
        /// Optional; when it is left null, Save skips null-value handling and maps the input as
        /// received.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler 
        { 
            get 
            { 
                return valueHandler; 
            } 
            set 
            { 
                valueHandler = value; 
            }
        }
        /// <summary>
        /// Defaults to the container's shared log; Save uses the error ID it returns in the failure
        /// message.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(IniWorkShopInput input, decimal rate)
        {
            //数据合法性检查
            if (!input.IsValid)
            {
                // IsValid reflects the header and detail validators declared on IniWorkShopInput;
                // AsResult turns their messages into the returned result.
                return input.AsResult();
            }

            try
            {
                //处理空值
                if (ValueHandler != null)
                {
                    // Runs before mapping so that the entity is built from the handled values.
                    ValueHandler.HandleObject(new object[] { input });
                }

                // Both the header and the detail row type are registered for attribute maps, so
                // the PublicEntity rows map to detail entities along with the header.
                var entity = mapper.Map<IniWorkShopEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(IniWorkShopInput));

                    //子表行模型的自动映射
                    expression.CreateAutoAttributeMaps(typeof(IniWorkShopDetailInput));
                });

                string strMsg = "";
                #region 保存校验
                //保存校验
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
                {
                    try
                    {
                        SqlDbParameters par = new SqlDbParameters();
                        par.Add("@intPID", input.PID);
                        // KID and DealBID are sent as 0; only the product and warehouse vary per
                        // call.
                        par.Add("@intKID", 0);
                        par.Add("@intWID", input.WID);
                        par.Add("@intDealBID", 0);

                        // Both output parameters must be declared before execution so that Get can
                        // read them back afterwards.
                        par.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                        par.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                        context.ExecuteNonQueryProcedure("Web_CheckInfo", par);
                        int intReturn = par.Get<int>("@intReturn");
                        strMsg = par.Get<string>("@strMsg");

                        // Any nonzero return code blocks the save and passes on the procedure's
                        // own message.
                        if (intReturn != 0)
                        {
                            return BillResultOutput.Failed(strMsg);
                        }
                    }
                    catch (TelriDor.MessageException ex)
                    {
                        // This inner catch handles only MessageException; other errors from the
                        // check fall through to the outer catches.
                        return BillResultOutput.Failed(ex.ToString());
                    }
                }
                #endregion
                // Runs after the check's context is disposed, so the check and the save do not
                // share a context.
                var result = IniWorkShopDomainService.Save(entity, rate);

                if (result != null)
                {
                    // A null result from the domain service counts as failure.
                    return new BillResultOutput(result);
                }
                return BillResultOutput.Failed($"保存失败！");
            }
            catch (BillHandleResultException bre)
            {
                // Errors raised as BillHandleResultException keep their HandleResult, not a
                // generic message.
                return new BillResultOutput(bre.HandleResult);
            }
            catch (Exception ex)
            {
                //处理异常信息，并取得异常ID
                var errorID = this.Logger.Error("保存异常", ex);
                // The exception ID is appended only when the logger returns a non-empty one, e.g.
                // "保存失败！异常ID：abc".
                return BillResultOutput.Failed("保存失败！" + (!string.IsNullOrEmpty(errorID) ? "异常ID：" + errorID : string.Empty));
            }
        }
        /// <summary>
        /// 单据查询，返回完整表头及子表资料
        /// </summary>
        /// <param name="pid">产品id</param>
        /// <param name="wid">仓库id</param>
        /// <returns></returns>
        public IniWorkShopOutput LoadBill(int pid, int wid)
        {
            var result = IniWorkShopDomainService.LoadBill(pid, wid);
            return mapper.Map<IniWorkShopOutput>(result);
        }

    }
}
