/*
 * Handles subcontract bills: saving, creating, loading and save-and-post, each dispatched to an
 * application provider resolved from the IoC container under the bill type's string name. Save and
 * SaveWithNull share one pipeline of argument check, license check, annotation validation against
 * ISaveBillAppProvider<T>.Save and an IsValid gate, differing in whether null-value handling runs
 * before or after validation. Pass skips null handling and validation and goes straight to the
 * pass provider. The write operations convert handled and unexpected exceptions into a
 * BillResultOutput, whereas NewBill and LoadBill have no catch and let exceptions from resolution
 * or the provider reach the caller.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using System;
using System.Diagnostics;
using System.Reflection;
using TelriDor.Web.Core.Billings.ValueHandlers;

namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// 外发单据管理器
    /// </summary>
    public class SubcontractBillManager : ISubcontractBillManager, ITransientDependency
    {
        public ITelriDorSession Session { get; private set; }

        public ILogger Logger { get; set; } = NullLogger.Instance;

        public IIocManager iocManager { get; set; }

        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public SubcontractBillManager(IIocManager ioc, ITelriDorSession session)
        {
            this.iocManager = ioc;
            this.Session = session;
        }

        /// <summary>
        /// 授权验证
        /// </summary>
        private void licenseValidation()
        {
            // Shared by Save, SaveWithNull and Pass; it does nothing when no ILicenseProvider is
            // registered or the resolved one is null, and a failed check becomes a
            // BillHandleResultException with the provider's message.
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
        /// 单据保存
        /// </summary>
        public BillResultOutput Save<T>(BillObjectMapper<T> obj) where T : BillInputDto
        {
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
                    // In Save the handler runs before the license check and before validation, so
                    // validation sees the DTO after its null members have been handled.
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
                        // Binding to ISaveBillAppProvider<T>.Save lets the adapter validate the
                        // DTO as that method's argument; Validate runs only if the container
                        // yields an adapter.
                        MethodInfo invokedMethod = typeof(ISaveBillAppProvider<T>).GetMethod("Save");
                        wrapper.Object.Bind(invokedMethod, obj.Dto);
                        wrapper.Object.Validate();
                    }
                }
                #endregion 
                // An invalid DTO short-circuits with its own result, and no save provider is
                // resolved.
                if (!dataObj.IsValid)
                {
                    return dataObj.AsResult();
                }

                #endregion
                // The provider is resolved under billType.ToString(); if none is returned,
                // FatalException is thrown and reported by the general catch as a save failure.
                using (var wrapper = iocManager.ResolveAsDisposable<ISaveBillAppProvider<T>>(billType.ToString()))
                {
                    if (wrapper.Object == null)
                    {
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SubcontractBillManager.Save"));
                    }

                    var result = wrapper.Object.Save(dataObj);
                    sw.Stop();
                    return result;
                }
            }
            catch (BillHandleResultException ex)
            {
                // Handled errors, such as bad arguments or a failed license check, are logged at
                // debug level and returned with their HandleResult.
                Logger.Debug(ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // A non-empty code from Logger.Error is appended after 异常ID so the returned
                // message points to the log entry.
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
                //授权验证
                licenseValidation();
                // Unlike Save, the license check and annotation validation here run on the DTO
                // before any null-value handling.
                using (var wrapper = iocManager.ResolveAsDisposable<ParamterAnnotationValidationInvokerAdapter>())
                {
                    if (wrapper.Object != null)
                    {
                        MethodInfo invokedMethod = typeof(ISaveBillAppProvider<T>).GetMethod("Save");
                        wrapper.Object.Bind(invokedMethod, obj.Dto);
                        wrapper.Object.Validate();
                    }
                }
                #endregion 
                if (!dataObj.IsValid)
                {
                    return dataObj.AsResult();
                }

                //空值处理
                if (ValueHandler != null)
                {
                    // Null-value handling happens only after the DTO has passed validation, so
                    // annotation rules see members that are still null, while the provider saves
                    // the handled object.
                    ValueHandler.HandleObject(dataObj);
                }

                #endregion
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
        /// 新建单据
        /// </summary>
        public TResult NewBill<TResult, Tinput>(LoadBillObjectMapper<Tinput> obj)
            where TResult : class, INewBillResponse
            where Tinput : LoadBillInputDto
        {
            // obj must not be null; its bill type both selects the provider and is copied onto the
            // result.
            BillType billType = obj.BillType;
            TResult result = this.iocManager.Resolve<INewBillAppProvider<TResult, Tinput>>(billType.ToString()).NewBill(obj.QueryParams);
            result.BillType = billType;
            // BillNumberID is set to -1 on every new bill, whatever the provider returned.
            result.BillNumberID = -1;

            // When the user setting forbids editing the bill's employee and the user is not an
            // admin, the employee, department, SID and SFullName fields are filled from the
            // session and user settings, overwriting provider values; admins, or setups that allow
            // employee edits, keep the provider's values.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                result.EID = SessionManager.EID;
                result.EFullName = SessionManager.UserName;
                result.DID = UserInfoSetting.DID;
                result.DFullName = UserInfoSetting.DepartmentName;
                result.SID = UserInfoSetting.SID;
                result.SFullName = UserInfoSetting.SFullName;
            }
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
            BillType billType = obj.BillType;
            // Resolve is used without a null check or catch, so a missing provider or a load
            // failure reaches the caller as an exception.
            return iocManager.Resolve<ILoadBillAppProvider<TResult, Tinput>>(billType.ToString()).LoadBill(obj.QueryParams);
        }

        /// <summary>
        /// 保存审核: the bill type's pass provider saves and posts the bill
        /// </summary>
        public BillResultOutput Pass<T>(BillObjectMapper<T> obj) where T : BillInputDto
        {
            try
            {
                if (obj == null || obj.Dto == null)
                {
                    BillHandleResultException.ThrowError("单据保存参数错误");
                }
                licenseValidation();
                // The pass provider is non-generic and keyed by bill type; SavePass receives the
                // DTO with no null-value handling, annotation validation or IsValid check
                // beforehand.
                using (var wrapper = iocManager.ResolveAsDisposable<IPassBillAppProvider>(obj.GetBillType().ToString()))
                {
                    if (wrapper.Object == null)
                    {
                        throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "SubcontractBillManager.Pass"));
                    }
                    return wrapper.Object.SavePass(obj.Dto);
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Debug(ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Unexpected errors here are labelled as posting (过账) failures rather than save
                // failures, with the logged error code appended when present.
                string errorCode = Logger.Error("单据过账异常，异常来源：", ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(errorCode) ? "异常ID：" + errorCode : string.Empty));
            }
        }
    }
}
