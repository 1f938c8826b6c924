/*
 * Runs a bill audit request through a fixed pipeline: an argument check, license validation,
 * parameter-annotation validation against the `IAuditBillAppProvider<T>.Auditing` signature, a
 * `dto.IsValid` gate, and then dispatch to a provider resolved by the bill type's name. Both
 * public methods share the license check, the injected container and the optional value handler,
 * and they differ only in when that handler runs. A `BillHandleResultException` is logged at debug
 * level and turned into a result from its `HandleResult`. Any other exception is logged as an
 * error and becomes a failure result.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using System;
using System.Diagnostics;
using System.Reflection;
namespace TelriDor.Web.Manufacture.Core.Application
{
    public class SelfMadeBillAuditingManager : ISelfMadeBillAuditingManager, ITransientDependency
    {

        public ITelriDorSession Session { get; private set; }
        public IIocManager iocManager { get; set; }
        /// <summary>
        /// Defaults to `NullLogger.Instance`, so `Logger` is never null and the catch blocks can
        /// log before any logger is injected.
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;
        /// <summary>
        /// Optional: when left null, both audit methods skip null-value handling of the dto
        /// entirely.
        /// </summary>
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }


        public SelfMadeBillAuditingManager(
            IIocManager ioc,
            ITelriDorSession session
            )
        {
            this.iocManager = ioc; this.Session = session;
        }
        /// <summary>
        /// Passes silently when no `ILicenseProvider` is registered or the resolved instance is
        /// null. A failed validation raises `BillHandleResultException` with the provider's
        /// message, which the calling method's first catch returns as a result.
        /// </summary>
        void licenseValidation()
        {
            if (!iocManager.IsRegistered<ILicenseProvider>())
            {
                return;
            }
            using (var objWrap = this.iocManager.ResolveAsDisposable<ILicenseProvider>())
            {
                var licenseProvider = objWrap.Object;
                if (licenseProvider == null) { return; }
                var result = licenseProvider.Validate();
                if (!result.IsSuccess())
                {
                    BillHandleResultException.ThrowError(result.Msg);
                }
            }
        }

        /// <summary>
        /// 单据审核使用
        /// </summary>
        public BillResultOutput Auditing<T>(TelriDor.Web.Core.Billings.BillObjectMapper<T> obj)
            where T : BillInputDto
        {
            Stopwatch stWatch = new Stopwatch();
            try
            {
                stWatch.Start();
                // A null mapper or dto is reported through `BillHandleResultException.ThrowError`,
                // so the caller gets a result built by the first catch instead of an exception.
                if (obj == null || obj.Dto == null)
                { BillHandleResultException.ThrowError("单据保存参数错误"); }
                var dto = obj.Dto;
                // Here the handler runs before any validation, so validators see the already
                // handled values; `AuditingWithNull` runs it only after the dto has passed.
                if (ValueHandler != null)
                { ValueHandler.HandleObject(dto); }
                var billType = obj.GetBillType();
                ///检查是否通过校验
                licenseValidation();
                // The adapter is optional: if the container yields no instance, annotation
                // validation is skipped and only `dto.IsValid` decides whether auditing goes on.
                using (var objWrap = this.iocManager.ResolveAsDisposable<TelriDor.Web.FrameWorks.Runtime.Validation.Method.ParamterAnnotationValidationInvokerAdapter>())
                {
                    if (objWrap.Object != null)
                    {
                        // Looks up the interface's `Auditing` method by name, so the adapter
                        // applies that method's parameter annotations to the dto.
                        var method = typeof(IAuditBillAppProvider<T>).GetMethod("Auditing");
                        objWrap.Object.Bind(method, obj.Dto);
                        objWrap.Object.Validate();
                    }
                }
                ///检查是否通过校验
                if (!dto.IsValid) { return dto.AsResult(); }
                // `billType.ToString()` is used as the registration name, so each bill type needs
                // its own named `IAuditBillAppProvider<T>` registration. A null resolution throws
                // `FatalException`, which the general catch turns into a failure result.
                using (var objWrap = this.iocManager.ResolveAsDisposable<TelriDor.Web.Core.Billings.IAuditBillAppProvider<T>>(billType.ToString()))
                {
                    if (objWrap.Object == null)
                    { throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SelfMadeBillManager.Auditing")); }
                    var result = objWrap.Object.Auditing(dto);
                    stWatch.Stop();
                    return result;
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Debug(ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // `Logger.Error` returns an id string; when it is non-empty, it is appended to the
                // failure message so the caller's result can be matched to the log entry.
                var errorCode = Logger.Error("单据审核异常，异常来源：", ex);
                return BillResultOutput.Exception("单据审核失败！" + (!string.IsNullOrEmpty(errorCode) ? "异常ID：" + errorCode : string.Empty));
            }
            finally
            { stWatch.Stop(); }
        }

        /// <summary>
        /// Same pipeline as `Auditing`, but the value handler runs only after validation, so
        /// validators see the dto with its original null members.
        /// </summary>
        public BillResultOutput AuditingWithNull<T>(TelriDor.Web.Core.Billings.BillObjectMapper<T> obj) where T : TelriDor.Web.Core.Billings.BillInputDto
        {
            Stopwatch stWatch = new Stopwatch();
            try
            {
                stWatch.Start();
                if (obj == null || obj.Dto == null)
                { BillHandleResultException.ThrowError("单据保存参数错误"); }
                var dto = obj.Dto;
                var billType = obj.GetBillType();
                licenseValidation();
                ///检查是否通过校验
                using (var objWrap = this.iocManager.ResolveAsDisposable<TelriDor.Web.FrameWorks.Runtime.Validation.Method.ParamterAnnotationValidationInvokerAdapter>())
                {
                    if (objWrap.Object != null)
                    {
                        var method = typeof(IAuditBillAppProvider<T>).GetMethod("Auditing");
                        objWrap.Object.Bind(method, obj.Dto);
                        objWrap.Object.Validate();
                    }
                }
                ///检查是否通过校验
                if (!dto.IsValid) { return dto.AsResult(); }
                if (ValueHandler != null)
                { ValueHandler.HandleObject(dto); }//处理Null值转0或Null
                using (var objWrap = this.iocManager.ResolveAsDisposable<TelriDor.Web.Core.Billings.IAuditBillAppProvider<T>>(billType.ToString()))
                {
                    if (objWrap.Object == null)
                    { throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SelfMadeBillManager.Auditing")); }
                    var result = objWrap.Object.Auditing(dto);
                    stWatch.Stop();
                    return result;
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Debug(ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var errorCode = Logger.Error("单据审核异常，异常来源：", ex);
                return BillResultOutput.Exception("单据审核失败！" + (!string.IsNullOrEmpty(errorCode) ? "异常ID：" + errorCode : string.Empty));
            }
            finally
            { stWatch.Stop(); }
        }
    }
}
