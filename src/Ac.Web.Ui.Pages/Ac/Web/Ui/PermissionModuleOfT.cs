namespace Ac.Web.Ui
{
    /// <summary>
    /// A module of the permission page: its id and its name.
    /// </summary>
    [System.Serializable]
    public class PermissionModule<TModuleId, TModuleName>
    {
        public PermissionModule(TModuleId moduleId, TModuleName moduleName)
        {
            this.moduleId = moduleId;
            this.moduleName = moduleName;
        }

        public TModuleId moduleId { get; set; }

        public TModuleName moduleName { get; set; }
    }
}
