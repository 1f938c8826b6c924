/*
 * Audits a whole bill by resolving an audit provider from the IoC container by a name built from
 * the bill type, then passing the bill id, type and database context to that provider. Any
 * exception raised while resolving or running the provider is turned into a failed AuditResult
 * that names the bill code.
 */
using System;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck
{
    /// <summary>
    /// 提供审核过程中共同数据接口 
    /// </summary>
    public class CommonBasInfoManger : ICommonBasInfoManger, ITransientDependency
    {
        public IIocManager iocManager { get; set; }

        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public TelriDor.ILogger Logger { get; set; } = TelriDor.NullLogger.Instance;

        public CommonBasInfoManger(IIocManager ioc)
        {
            iocManager = ioc;
        }

        /// <summary>
        /// 整单的审核操作
        /// </summary>
        public AuditResult BacthAduitBill(long BillNumberID, int billtype, string BillCode, IDbContext dbContext)
        {
            // This line and the next run outside the try block, so anything they throw reaches the
            // caller instead of becoming a failed result.
            BillType TempbillType = billtype.ToBillType();
            string classname = TempbillType.ToString() + "_AUDIT";
            try
            {
                // The provider is a disposable wrapper, so it is released when the audit call
                // returns.
                using (var checkBasInfoAppProvider = iocManager.ResolveAsDisposable<ICheckBasInfoAppProvider>(classname))
                {
                    // The FatalException thrown here is caught below, so a missing provider also
                    // ends as a failed result.
                    if (checkBasInfoAppProvider.Object == null)
                    {
                        throw new TelriDor.FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "CommonBasInfoManger.CheckBacthAduit"));
                    }
                    return checkBasInfoAppProvider.Object.CheckBacthAduit(BillNumberID, billtype, dbContext);
                }
            }
            catch (Exception)
            {
                return new AuditResult
                {
                    Issuccess = false,
                    Message = "【" + BillCode + "】：该单据不存在审核内容！"
                };
            }
        }

    }
}
