/*
 * Saves, creates and loads bills by handing each request to a provider resolved from the IoC
 * container under the bill type's name. The three save variants share one path: check the
 * argument, fill empty values if a handler is set, check the licence, and optionally run
 * annotation validation against the Save method of the provider interface before the provider
 * saves. They differ only in whether validation runs and whether empty values are filled before or
 * after it. Every save turns a BillHandleResultException into an ordinary result and any other
 * exception into a failure result with the logger's error ID. NewBill and LoadBill skip both the
 * licence check and the exception handling.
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
    /// 自制单据管理器
    /// </summary>
    public class SelfMadeBillManager : ISelfMadeBillManager, ITransientDependency
    {
        /// <summary>
        /// Assigned only in the constructor; the methods below read user details from
        /// SessionManager and UserInfoSetting instead.
        /// </summary>
        public ITelriDorSession Session { get; private set; }

        /// <summary>
        /// Defaults to NullLogger, so the Debug and Error calls in the catch blocks work even when
        /// no logger is injected.
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// Every collaborator is resolved through this container: the licence provider, the
        /// annotation validator and each bill type's providers.
        /// </summary>
        public IIocManager iocManager { get; set; }

        /// <summary>
        /// Optional property; when it is null, all three save variants skip empty-value filling and
        /// pass the Dto on as received.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public SelfMadeBillManager(IIocManager ioc, ITelriDorSession session)
        {
            this.iocManager = ioc;
            this.Session = session;
        }

        /// <summary>
        /// 授权验证
        /// </summary>
        private void licenseValidation()
        {
            // An unregistered or null licence provider means no licence is enforced.
            if (!iocManager.IsRegistered<ILicenseProvider>()) { return; }
            // The disposable wrapper releases the resolved provider when the using block ends.
            using (var licenseWrapper = iocManager.ResolveAsDisposable<ILicenseProvider>())
            {
                var licenseProvider = licenseWrapper.Object;
                if (licenseProvider == null) { return; }
                var authorizeValidate = licenseProvider.Validate();
                // The exception this throws is caught by the caller's first catch block, so a
                // licence failure comes back as a bill result carrying the licence message.
                if (!authorizeValidate.IsSuccess()) { BillHandleResultException.ThrowError(authorizeValidate.Msg); }
            }
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        public BillResultOutput Save<T>(BillObjectMapper<T> obj) where T : BillInputDto
        {
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();
                #region 参数校验
                // The missing argument is reported through BillHandleResultException, so the
                // caller gets an ordinary bill result, not a logged error.
                if (obj == null || obj.Dto == null)
                {
                    BillHandleResultException.ThrowError("单据保存参数错误");
                }

                //数据对象
                T dataObj = obj.Dto;

                //空值处理
                if (ValueHandler != null)
                {
                    // Empty values are filled before validation, so annotation rules see the
                    // defaulted values.
                    ValueHandler.HandleObject(dataObj);
                }

                //调用实体注释验证
                BillType billType = obj.GetBillType();

                // Here the licence is checked after the bill type is read, which differs from the
                // subcontract manager; neither step depends on the other.
                licenseValidation();
                #region 调用实体注释验证

                // If the adapter resolves to null, annotation validation is skipped and only the
                // Dto's own IsValid state decides whether the save continues.
                using (var wrapper = iocManager.ResolveAsDisposable<ParamterAnnotationValidationInvokerAdapter>())
                {
                    if (wrapper.Object != null)
                    {
                        // Annotations come from the Save method of the save provider interface for
                        // T.
                        MethodInfo invokedMethod = typeof(ISaveBillAppProvider<T>).GetMethod("Save");
                        // Bind must come before Validate, because it supplies both the method
                        // whose attributes apply and the Dto they are checked against.
                        wrapper.Object.Bind(invokedMethod, obj.Dto);
                        wrapper.Object.Validate();
                    }
                }
                #endregion 
                // Validators record failures on the Dto, and an invalid Dto returns its own result
                // without saving.
                if (!dataObj.IsValid)
                {
                    // AsResult builds the response from the failures recorded on the Dto.
                    return dataObj.AsResult();
                }

                #endregion
                // The provider is resolved by the bill type's name and disposed with the wrapper
                // after the save.
                using (var wrapper = iocManager.ResolveAsDisposable<ISaveBillAppProvider<T>>(billType.ToString()))
                {
                    // If no provider is registered under the bill type's name, the save cannot
                    // continue.
                    if (wrapper.Object == null)
                    {
                        // FatalException is not a BillHandleResultException, so the general catch
                        // handles it and logs it with an error ID.
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SelfMadeBillManager.Save"));
                    }

                    // Whatever the provider returns goes back unchanged.
                    var result = wrapper.Object.Save(dataObj);
                    sw.Stop();
                    return result;
                }
            }
            catch (BillHandleResultException ex)
            {
                // Business rejections are logged only at debug level, and their HandleResult
                // becomes the returned bill result.
                Logger.Debug(ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error ID; when the ID is null or empty, the message ends
                // without the ID suffix.
                string errorCode = Logger.Error("单据保存异常，异常来源：", ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorCode) ? "异常ID：" + errorCode : string.Empty));
            }
            finally
            {
                sw.Stop();
            }
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        public BillResultOutput SaveWithNoValidate<T>(BillObjectMapper<T> obj) where T : BillInputDto
        {
            // Follows the same path as Save but drops annotation validation and the IsValid check,
            // so any Dto that passes the argument and licence checks reaches the provider.
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();
                #region 参数校验
                if (obj == null || obj.Dto == null)
                {
                    BillHandleResultException.ThrowError("单据保存参数错误");
                }

                //数据对象
                T dataObj = obj.Dto;

                //空值处理
                if (ValueHandler != null)
                {
                    // Empty values are still filled here, even though no validation follows.
                    ValueHandler.HandleObject(dataObj);
                }

                //调用实体注释验证
                BillType billType = obj.GetBillType();

                // The licence is still enforced, so skipping validation does not skip licensing.
                licenseValidation();
                #endregion
                // Since nothing was validated, the provider receives the Dto as it is, apart from
                // filled-in empty values.
                using (var wrapper = iocManager.ResolveAsDisposable<ISaveBillAppProvider<T>>(billType.ToString()))
                {
                    if (wrapper.Object == null)
                    {
                        // The message names Save as its source even though this is
                        // SaveWithNoValidate.
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SelfMadeBillManager.Save"));
                    }

                    var result = wrapper.Object.Save(dataObj);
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
                string errorCode = Logger.Error("单据保存异常，异常来源：", ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorCode) ? "异常ID：" + errorCode : string.Empty));
            }
            finally
            {
                sw.Stop();
            }
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        public BillResultOutput SaveWithNull<T>(BillObjectMapper<T> obj) where T : BillInputDto
        {
            // Validates the Dto exactly as sent and fills empty values only afterwards, so
            // required-field rules catch nulls that Save would already have filled.
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();
                #region 参数校验
                if (obj == null || obj.Dto == null)
                {
                    BillHandleResultException.ThrowError("单据保存参数错误");
                }

                //数据对象
                T dataObj = obj.Dto;
                //调用实体注释验证
                BillType billType = obj.GetBillType();
                #region 调用实体注释验证
                // Runs before validation, so a licence failure comes back before any annotation is
                // checked.
                licenseValidation();
                using (var wrapper = iocManager.ResolveAsDisposable<ParamterAnnotationValidationInvokerAdapter>())
                {
                    if (wrapper.Object != null)
                    {
                        // Uses the same Save method as Save, so both variants check the same
                        // annotations and differ only in when filling happens.
                        MethodInfo invokedMethod = typeof(ISaveBillAppProvider<T>).GetMethod("Save");
                        wrapper.Object.Bind(invokedMethod, obj.Dto);
                        wrapper.Object.Validate();
                    }
                }
                #endregion 
                if (!dataObj.IsValid)
                {
                    // Returning here means an invalid bill is never null-filled or saved.
                    return dataObj.AsResult();
                }

                //空值处理
                if (ValueHandler != null)
                {
                    // Only a Dto that passed validation reaches this point.
                    ValueHandler.HandleObject(dataObj);
                }

                #endregion
                // The provider receives the validated Dto with its empty values now filled.
                using (var wrapper = iocManager.ResolveAsDisposable<ISaveBillAppProvider<T>>(billType.ToString()))
                {
                    if (wrapper.Object == null)
                    {
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SelfMadeBillManager.Save"));
                    }

                    var result = wrapper.Object.Save(dataObj);
                    sw.Stop();
                    return result;
                }
            }
            catch (BillHandleResultException ex)
            {
                (this.Logger).Debug(ex);
                // This catch handles the same two sources as in Save: a bad argument and a licence
                // failure.
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Any provider exception ends here and comes back as a failure result rather than
                // being thrown on.
                string errorCode = Logger.Error("单据保存异常，异常来源：", ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorCode) ? "异常ID：" + errorCode : string.Empty));
            }
            finally
            {
                sw.Stop();
            }
        }

        /// <summary>
        /// 新建单据
        /// </summary>
        public TResult NewBill<TResult, Tinput>(LoadBillObjectMapper<Tinput> obj)
            where TResult : class, INewBillResponse
            where Tinput : LoadBillInputDto
        {
            // The bill type comes straight from the mapper here, not from GetBillType as in the
            // save methods.
            BillType billType = obj.BillType;
            // The bill type's new-bill provider builds the draft from the query parameters.
            TResult result = this.iocManager.Resolve<INewBillAppProvider<TResult, Tinput>>(billType.ToString()).NewBill(obj.QueryParams);
            // Overwrites whatever bill type the provider set, so the response always matches the
            // requested type.
            result.BillType = billType;
            // -1 marks a new bill that has not been saved.
            result.BillNumberID = -1;

            // Without permission to edit the employee, non-admins get the handler fields forced to
            // their own session and user settings.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                // These values come from SessionManager and the user settings, not from the
                // injected Session.
                result.EID = SessionManager.EID;
                result.EFullName = SessionManager.UserName;
                result.DID = UserInfoSetting.DID;
                result.DFullName = UserInfoSetting.DepartmentName;
                result.SID = UserInfoSetting.SID;
                result.SFullName = UserInfoSetting.SFullName;
            }
            // Admins, and every user when BillEditEmployee is on, keep the handler fields the
            // provider returned.
            return result;
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="obj"></param>
        public TResult LoadBill<TResult, Tinput>(LoadBillObjectMapper<Tinput> obj)
            where TResult : class, IDto
            where Tinput : LoadBillInputDto
        {
            // Resolved the same way as NewBill, but the loaded result is returned without changes.
            BillType billType = obj.BillType;
            // No licence check or exception handling; errors propagate to the caller.
            return iocManager.Resolve<ILoadBillAppProvider<TResult, Tinput>>(billType.ToString()).LoadBill(obj.QueryParams);
        }
    }
}
