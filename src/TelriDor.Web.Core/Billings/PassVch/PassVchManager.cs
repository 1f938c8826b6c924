/*
 * Entry points for posting (过账) bills. Each public method checks its input, runs the license
 * check, resolves the IPassBillAppProvider registered under the bill type's name and delegates to
 * it. Exceptions raised inside the try blocks are turned into a BillResultOutput instead of
 * escaping. SavePass and SavePassWithNull also run annotation validation bound to
 * IPassBillAppProvider.SavePass, and they stop early with the DTO's own errors when it reports
 * itself invalid. Pass skips that validation and forwards the caller's database context. The three
 * methods differ in where the null-value handler runs: before validation, after it, or not at all.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using System;
using System.Diagnostics;
using System.Reflection;

namespace TelriDor.Web.Core.Billings.PassVch
{
    /// <summary>
    /// 过账单管理
    /// </summary>
    public class PassVchManager : IPassVchManager, ITransientDependency
    {
        /// <summary>
        /// iocManager
        /// </summary>
        public IIocManager iocManager
        {
            get;
            set;
        }

        /// <summary>
        /// 对象值处理器
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler
        {
            // Optional: when no handler is assigned, the null-value pass is skipped in both save
            // methods.
            get;
            set;
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// constructor
        /// </summary>
        public PassVchManager(IIocManager ioc)
        {
            this.iocManager = ioc;
        }

        /// <summary>
        /// 单据简单过账
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput SavePass<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // This check sits before the try, so the exception from ThrowError is not converted by
            // the handlers below and reaches the caller; the finally logging does not run on this
            // path either.
            if (obj == null || obj.Dto == null)
            {
                BillHandleResultException.ThrowError("单据保存参数错误");
            }

            var billType = obj.GetBillType();
            var dto = obj.Dto;
            try
            {
                //参数验证，验证绑定的GridId是否存在
                if (this.ValueHandler != null)
                {
                    // Runs before validation, so the validators see the DTO after its null members
                    // have been handled.
                    this.ValueHandler.HandleObject(dto);
                }

                // A rejected license throws BillHandleResultException; inside the try it is caught
                // below and returned as a result.
                licenseValidation();

                using (var validator = iocManager.ResolveAsDisposable<ParamterAnnotationValidationInvokerAdapter>())
                {
                    if (validator.Object != null)
                    {
                        // The validator is bound to IPassBillAppProvider's SavePass method
                        // together with the DTO and then run; if the resolved validator is null,
                        // this step is skipped.
                        var savePassBill = typeof(IPassBillAppProvider).GetMethod("SavePass");
                        validator.Object.Bind(savePassBill, obj.Dto);
                        validator.Object.Validate();
                    }
                }

                // The outcome is read from the DTO itself; when it is invalid, its collected
                // errors become the result through AsResult and no provider is called.
                if (dto.IsValid == false)
                {
                    return dto.AsResult();
                }

                // Providers are looked up by name using billType.ToString(), so each bill type
                // needs a registration under that string. A missing one raises FatalException,
                // which a handler below turns into a result; the using disposes the provider after
                // the call.
                using (var provider = iocManager.ResolveAsDisposable<IPassBillAppProvider>(billType.ToString()))
                {
                    if (provider.Object == null)
                    {
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SelfMadeBillManager.Pass"));
                    }
                    var passResults = provider.Object.SavePass(dto);
                    // Stopping here and again in finally does no harm, because Stop on a stopped
                    // Stopwatch has no effect.
                    stopwatch.Stop();
                    return passResults;
                }
            }
            catch (BillHandleResultException hex)
            {
                // BillHandleResultException already carries a HandleResult, so that result is
                // returned as is and logged only at debug level.
                Logger.Debug(hex);
                return new BillResultOutput(hex.HandleResult);
            }
            catch (CustomRootException ex)
            {
                // The exception itself decides whether it deserves an error log; its Msg fills the
                // {0} placeholder of the message.
                if (ex.IfWriteLog)
                {
                    Logger.Error(ex);
                }
                return BillResultOutput.Exception("单据过账失败！失败原因：{0}", ex.Msg);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a string; when it is non-empty, it is appended after 异常ID
                // in the returned message.
                var msg = Logger.Error("单据过账过程中产生异常，异常来源：", ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(msg) ? "异常ID：" + msg : string.Empty));
            }
            finally
            {
                stopwatch.Stop();
                // Runs after every return or caught exception from inside the try; GetBillName
                // supplies the bill's display name for the timing line.
                Logger.Debug($"{DateTime.Now}，单据{BillTypeOfTable.GetBillName(billType)}过账花费时间共计耗费{stopwatch.ElapsedMilliseconds}毫秒");
            }
        }

        /// <summary>
        /// 简单过账 并序列化null对象,保存网络传输中的对象
        /// </summary>
        /// <typeparam name="TDto"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput SavePassWithNull<TDto>(BillObjectMapper<TDto> obj) where TDto : BillInputDto
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            if (obj == null || obj.Dto == null)
            {
                BillHandleResultException.ThrowError("单据保存参数错误");
            }

            var billType = obj.GetBillType();
            var dto = obj.Dto;
            try
            {
                // Unlike SavePass, the license check runs first here, and the null-value handler
                // runs only after validation has passed.
                licenseValidation();

                using (var validator = iocManager.ResolveAsDisposable<ParamterAnnotationValidationInvokerAdapter>())
                {
                    if (validator.Object != null)
                    {
                        var passMethod = typeof(IPassBillAppProvider).GetMethod("SavePass");
                        validator.Object.Bind(passMethod, obj.Dto);
                        validator.Object.Validate();
                    }
                }

                if (dto.IsValid == false)
                {
                    return dto.AsResult();
                }

                //参数验证，验证绑定的GridId是否存在 放在验证后 不会无谓估计表格注入
                if (this.ValueHandler != null)
                {
                    // Invalid DTOs never reach this point, because the return above has already
                    // left the method.
                    this.ValueHandler.HandleObject(dto);
                }

                using (var provider = iocManager.ResolveAsDisposable<IPassBillAppProvider>(billType.ToString()))
                {
                    if (provider.Object == null)
                    {
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SelfMadeBillManager.Pass"));
                    }
                    var passResults = provider.Object.SavePass(dto);
                    stopwatch.Stop();
                    return passResults;
                }
            }
            catch (BillHandleResultException hex)
            {
                Logger.Debug(hex);
                return new BillResultOutput(hex.HandleResult);
            }
            catch (CustomRootException ex)
            {
                if (ex.IfWriteLog)
                {
                    Logger.Error(ex);
                }
                return BillResultOutput.Exception("单据过账失败！失败原因：{0}", ex.Msg);
            }
            catch (Exception ex)
            {
                var msg = Logger.Error("单据过账过程中产生异常，异常来源：", ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(msg) ? "异常ID：" + msg : string.Empty));
            }
            finally
            {
                stopwatch.Stop();
                Logger.Debug($"{DateTime.Now}，单据{BillTypeOfTable.GetBillName(billType)}过账花费时间共计耗费{stopwatch.ElapsedMilliseconds}毫秒");
            }
        }

        /// <summary>
        /// 过账 过账不进行参数验证，仅用于Web常规过账
        /// </summary>
        /// <returns></returns>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Both this null check and the license check below sit outside the try, so their
            // exceptions reach the caller without being converted.
            if (obj == null)
            {
                BillHandleResultException.ThrowError($"单据过账失败！失败原因：{string.Format("{0}不能为null", nameof(ApiPassBillInput))}");
            }

            licenseValidation();

            var billType = obj.BillType;
            try
            {
                // The bill type comes straight from the input rather than from a mapper, and no
                // annotation validation or null-value handling runs before the provider's Pass.
                using (var provider = iocManager.ResolveAsDisposable<IPassBillAppProvider>(billType.ToString()))
                {
                    if (provider.Object == null)
                    {
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SelfMadeBillManager.Pass"));
                    }
                    // The caller's dbContext is passed to the provider unchanged.
                    var passResults = provider.Object.Pass(dbContext, obj);
                    stopwatch.Stop();
                    return passResults;
                }
            }
            catch (BillHandleResultException hex)
            {
                Logger.Debug(hex);
                return new BillResultOutput(hex.HandleResult);
            }
            catch (CustomRootException ex)
            {
                if (ex.IfWriteLog)
                {
                    Logger.Error(ex);
                }
                return BillResultOutput.Exception("单据过账失败！失败原因：{0}", ex.Msg);
            }
            catch (Exception ex)
            {
                var msg = Logger.Error("单据过账异常，异常来源：", ex);
                return BillResultOutput.Exception($"单据过账失败！失败原因：{(!string.IsNullOrEmpty(msg) ? "异常ID：" + msg : string.Empty)}");
            }
            finally
            {
                stopwatch.Stop();
                Logger.Debug($"{DateTime.Now}，单据{BillTypeOfTable.GetBillName(billType)}过账花费时间共计耗费{stopwatch.ElapsedMilliseconds}毫秒");
            }
        }

        /// <summary>
        ///  授权校验
        /// </summary>
        private void licenseValidation()
        {
            // Licensing is optional here: with no ILicenseProvider registered, or with one that
            // resolves to null, the post goes ahead. Only a failed Validate result stops it,
            // through a BillHandleResultException carrying that result's message.
            if (!iocManager.IsRegistered<ILicenseProvider>())
            {
                return;
            }

            using (var provider = iocManager.ResolveAsDisposable<ILicenseProvider>())
            {
                var licenseProvider = provider.Object;
                if (licenseProvider == null)
                {
                    return;
                }

                var result = licenseProvider.Validate();
                if (!result.IsSuccess())
                {
                    BillHandleResultException.ThrowError(result.Msg);
                }
            }
        }
    }
}
