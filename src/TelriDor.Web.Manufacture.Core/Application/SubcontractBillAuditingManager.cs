/*
 * Runs the audit of a bill through a fixed pipeline: argument check, optional null-value handling
 * of the DTO, a license check, annotation validation bound to the audit provider's Auditing
 * method, then dispatch to the IAuditBillAppProvider<T> registered under the bill type's name.
 * Failures inside the pipeline reach the caller as a BillResultOutput rather than as an exception.
 * The IoC manager and session arrive through the constructor, while Logger and ValueHandler are
 * property-injected and may stay at their defaults.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using System;
using System.Diagnostics;
using System.Reflection;

namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// 外发单据管理器
    /// </summary>
    public class SubcontractBillAuditingManager : ISubcontractBillAuditingManager, ITransientDependency
    {
        public ITelriDorSession Session { get; private set; }

        /// <summary>
        /// Defaults to NullLogger.Instance so the catch blocks can log even when no logger is
        /// injected.
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;

        public IIocManager iocManager { get; set; }

        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public SubcontractBillAuditingManager(IIocManager ioc, ITelriDorSession session)
        {
            this.iocManager = ioc;
            this.Session = session;
        }

        /// <summary>
        /// 授权验证
        /// </summary>
        private void licenseValidation()
        {
            // The license check is optional: with no ILicenseProvider registered, or a null
            // resolved instance, it passes silently; a failed check raises a
            // BillHandleResultException carrying the provider's message, which Auditing catches
            // and returns as a handled result.
            if (!iocManager.IsRegistered<ILicenseProvider>()) { return; }
            using (var licenseWrapper = iocManager.ResolveAsDisposable<ILicenseProvider>())
            {
                var licenseProvider = licenseWrapper.Object;
                if (licenseProvider == null) { return; }
                var authorizeValidate = licenseProvider.Validate();
                if (!authorizeValidate.IsSuccess()) { BillHandleResultException.ThrowError(authorizeValidate.Msg); }
            }
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        public BillResultOutput Auditing<T>(BillObjectMapper<T> obj) where T : BillInputDto
        {
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();
                #region 参数校验
                // A null mapper or DTO is reported through the same BillHandleResultException path
                // as other handled errors.
                if (obj == null || obj.Dto == null)
                {
                    BillHandleResultException.ThrowError("单据保存参数错误");
                }

                //数据对象
                T dataObj = obj.Dto;

                //空值处理
                if (ValueHandler != null)
                {
                    // Null-value handling runs before validation, so the annotation checks see the
                    // DTO as the handler left it.
                    ValueHandler.HandleObject(dataObj);
                }

                //授权验证
                licenseValidation();

                //调用实体注释验证
                BillType billType = obj.GetBillType();

                #region 调用实体注释验证

                using (var wrapper = iocManager.ResolveAsDisposable<ParamterAnnotationValidationInvokerAdapter>())
                {
                    if (wrapper.Object != null)
                    {
                        // Binding to the provider interface's Auditing method lets the adapter
                        // validate the DTO as that method's argument; validation runs only if the
                        // container yields an adapter.
                        MethodInfo invokedMethod = typeof(IAuditBillAppProvider<T>).GetMethod("Auditing");
                        wrapper.Object.Bind(invokedMethod, obj.Dto);
                        wrapper.Object.Validate();
                    }
                }
                #endregion 
                // When the DTO reports itself invalid, its own result is returned and no audit
                // provider is resolved.
                if (!dataObj.IsValid)
                {
                    return dataObj.AsResult();
                }

                #endregion
                // Providers are keyed by the bill type's string name; a missing one raises
                // FatalException, which falls to the general catch below.
                using (var wrapper = iocManager.ResolveAsDisposable<IAuditBillAppProvider<T>>(billType.ToString()))
                {
                    if (wrapper.Object == null)
                    {
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SubcontractBillManager.Auditing"));
                    }

                    var result = wrapper.Object.Auditing(dataObj);
                    sw.Stop();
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
                // Unexpected errors are logged, and a non-empty code returned by Logger.Error is
                // appended after 异常ID so the returned message points to the log entry.
                string errorCode = Logger.Error("单据审核异常，异常来源：", ex);
                return BillResultOutput.Exception("单据审核失败！" + (!string.IsNullOrEmpty(errorCode) ? "异常ID：" + errorCode : string.Empty));
            }
            finally
            {
                sw.Stop();
            }
        }
    }

}
