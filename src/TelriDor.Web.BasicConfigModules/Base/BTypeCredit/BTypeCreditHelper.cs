/*
 * Static entry points for the credit pages to load levels, save one credit setting and copy credit
 * settings. Each call resolves IBtypeCreditService from
 * BasicConfigModuleDependencyProvider.Default, forwards a single operation and disposes the
 * wrapper before returning.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Service;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit
{
    public class BTypeCreditHelper
    {
        /// <summary>
        /// Read on each access, so every call uses whatever the provider's current default is.
        /// </summary>
        private static IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        public static IHashObjectList GetLevel()
        {
            using (var wrapper = Dependencies.GetService<IBtypeCreditService>())
            {
                return wrapper.Object.GetLevel();
            }
        }

        public static int Save(BTypeCreditDto dto)
        {
            using (var wrapper = Dependencies.GetService<IBtypeCreditService>())
            {
                return wrapper.Object.Save(dto);
            }
        }

        public static bool CopyCredit(BTypeCreditCopyDto dto)
        {
            using (var wrapper = Dependencies.GetService<IBtypeCreditService>())
            {
                return wrapper.Object.CopyCredit(dto);
            }
        }
    }
}
