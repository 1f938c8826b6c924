/*
 * Static helper that resolves the category service from the module's dependency provider for each
 * call and turns its result into a simple value for page code. DoSave returns the string "1" on
 * success and the exception message on failure. DoDelete passes the service's boolean through and
 * rethrows any failure as a plain Exception that keeps only the message. The service wrapper is
 * disposed when each call ends.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Service;

using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory
{
    using TelriDor.Repository;
    public class PtypeCategoryHelper
    {
        /// <summary>
        /// 依赖注入获取实例
        /// </summary>
        private static IDependencyProvider Dependencies
        {
            get
            {
                return BasicConfigModuleDependencyProvider.Default;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public static string DoSave(PtypeCategoryDto dto)
        {
            using (var wrapper = Dependencies.GetService<IPtypeCategoryService>())
            {
                try
                {
                    wrapper.Object.DoSave(dto);
                }
                catch (Exception ex)
                {
                    return ex.Message.ToString();
                }
                // Callers must compare against "1", because any other string is an error message
                // from the service.
                return "1";
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public static bool DoDelete(PtypeCategoryDto dto)
        {
            using (var wrapper = Dependencies.GetService<IPtypeCategoryService>())
            {
                try
                {
                    return wrapper.Object.DoDelete(dto);
                }
                catch (Exception ex)
                {

                    // The new exception carries only the original message, so the original
                    // exception type and inner details do not reach the caller.
                    throw new Exception(ex.Message.ToString());
                }

            }
        }
    }
}
