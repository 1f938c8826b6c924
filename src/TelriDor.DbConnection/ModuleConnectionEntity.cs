/*
 * Serializable tenant, module and component triple; CreateModuleConn builds one from enum names
 * and passes it to the factory's CreateModuleConn.
 */
namespace TelriDor.DbConnection
{
    /// <summary>
    /// 模块连接，仅用于文件定义
    /// </summary>
    [System.Serializable]
    public class ModuleConnectionEntity : IEntity, IModel
    {
        public ModuleConnectionEntity(int tenantId, string moduleName, string componentName)
        {
            this.TenantId = tenantId;
            this.ModuleName = moduleName;
            this.ComponentName = componentName;
        }

        public int TenantId { get; set; }

        public string ModuleName { get; set; }

        public string ComponentName { get; set; }
    }
}
