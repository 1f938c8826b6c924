/*
 * Saves and loads initial stock bills through the domain service. Save runs in a fixed order: the
 * validation check, optional null-value handling, mapping to IniStockEntity, the Web_CheckInfo
 * procedure check, and then the domain save. Save returns any failure as a BillResultOutput
 * instead of throwing. LoadBill passes the keys to the domain service and maps its result to
 * IniStockOutput.
 */
using System;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using AutoMapper;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos;
using Galbenia.Dependency;
using Castle.Core;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock
{
    // 拦截器的目的是在输入前后做验证
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class IniStockAppService : IIniStockAppService, ITransientDependency
    {
        #region 属性
        IDbContextFactory _dbConnectionFacotry = null;
        public IIniStockDomainService IniStockDomainService { get; }
        public ICreateMapper mapper { get; set; }

        public IObjectMemberNullValueHandler ValueHandler
        {
            get; set;
        }

        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion 属性

        #region 構造函數
        public IniStockAppService(IIniStockDomainService iniStockDomainService, IDbContextFactory dbConnectionFacotry,
             ICreateMapper mapper)
        {
            this._dbConnectionFacotry = dbConnectionFacotry;
            IniStockDomainService = iniStockDomainService;
            this.mapper = mapper;
        }
        #endregion 構造函數


        #region 方法
        /// <summary>
        /// 保存方法
        /// </summary>
        /// <param name="input"> 复合实体类  </param>
        /// <param name="rate"> 比率  </param>
        /// <returns> 保存方法的实体视图数据  </returns>
        public BillResultOutput Save(IniStockInput input, decimal rate)
        {

            // An invalid input returns its own result before any mapping or database call is made.
            if (!input.IsValid)
            {
                // 此处的结果是验证后的
                return input.AsResult();
            }
            try
            {
                // ValueHandler is set through a property, not the constructor, so it can be null.
                // When it is present it adjusts the input before mapping.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // Maps are registered for the header type and all three detail row types, so rows
                // in FIFO_1_Detail, FIFO_Up_Detail and PublicEntity are covered. A mapping error
                // falls to the general catch.
                var temp = mapper.Map<IniStockEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(IniStockInput));
                    expression.CreateAutoAttributeMaps(typeof(IniStockFIFO_1DetailInput));
                    expression.CreateAutoAttributeMaps(typeof(IniStockFIFO_Up_DetailInput));
                    expression.CreateAutoAttributeMaps(typeof(IniStockDetailInput));
                });
                string state = "";//状态

                // The factory is resolved by an empty key through IocInstance. The connection is
                // disposed at the end of this block, before the domain save runs.
                using (var dbConnection = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    try
                    {
                        SqlDbParameters paramsher = new SqlDbParameters();
                        paramsher.Add("@intPID", input.PID);
                        paramsher.Add("@intKID", input.KID);
                        paramsher.Add("@intWID", 0);
                        paramsher.Add("@intDealBID", 0);

                        paramsher.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                        paramsher.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);

                        dbConnection.ExecuteNonQueryProcedure("Web_CheckInfo", paramsher);

                        int result = paramsher.Get<int>("@intReturn");
                        state = paramsher.Get<string>("@strMsg");

                        // A non-zero @intReturn stops the save and returns @strMsg as the failure
                        // text. For example, a return of 1 never reaches
                        // IniStockDomainService.Save. A return of zero continues.
                        if (result != 0)
                        {
                            return BillResultOutput.Failed(state);
                        }
                    }
                    catch (MessageException err) { return BillResultOutput.Failed(err.ToString()); }
                }

                // rate is passed through unchanged. A null result is treated as a failed save.
                var saveResult = IniStockDomainService.Save(temp, rate);
                if (saveResult != null)
                {
                    return new BillResultOutput(saveResult);
                }
                else
                {
                    return BillResultOutput.Failed("保存失败！");
                }



            }
            catch (BillHandleResultException ex)
            {
                // The exception's handle result becomes the output instead of a generic failure.
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // When the logger returns a non-empty id, it is appended to the message. For
                // example, id 42 gives 保存失败！异常ID：42.
                var logId = Logger.Error("保存异常", ex);
                return BillResultOutput.Failed("保存失败！" + (!string.IsNullOrEmpty(logId) ? "异常ID：" + logId : string.Empty));
            }
        }


        /// <summary>
        /// 加载单据方法
        /// </summary>
        /// <param name="pid"> 查询条件1  </param>
        /// <param name="kid"> 查询条件2  </param>
        /// <returns> 复合实体数据 </returns>
        public IniStockOutput LoadBill(int pid, int kid)
        {
            // No null check is made here; whatever the domain service returns goes straight to the
            // mapper.
            var result = this.IniStockDomainService.LoadBill(pid, kid);

            return mapper.Map<IniStockOutput>(result);
        }

        #endregion 方法
    }
}
