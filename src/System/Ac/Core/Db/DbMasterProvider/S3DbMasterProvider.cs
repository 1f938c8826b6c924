/*
 * Reads the master-database connection from the AcConfig:MasterDb configuration section. It throws
 * when the section is absent or has no Server, so startup fails early instead of connecting with
 * empty values.
 */
using Ac.Model.System;
using Ac.Core.Db;
using Microsoft.Extensions.Configuration;
using System;

namespace Ac.Core.Db.DbMasterProvider
{
    /// <summary>
    /// 从内容根目录 appsettings.json 的 AcConfig:MasterDb 节（Server、UserName、Password、Name）读取母库连接
    /// </summary>
    public class S3DbMasterProvider : IDbMasterProvider
    {
        public virtual DbConnectionModel GetDbConnectionInfo()
        {
            // Get returns null when the section does not exist. AppSettings also loads environment
            // variables, so they can override these values.
            var model = AppSettings.Configuration.GetSection("AcConfig:MasterDb").Get<DbConnectionModel>();
            if (model == null || string.IsNullOrEmpty(model.Server))
                throw new InvalidOperationException("未配置母库连接 AcConfig:MasterDb");
            return model;
        }
    }
}
