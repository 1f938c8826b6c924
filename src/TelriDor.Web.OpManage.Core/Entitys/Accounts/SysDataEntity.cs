namespace TelriDor.Web.OpManage.Core.Entitys.Accounts
{
    /// <summary>
    /// The settings SysDataDomainService writes into a tenant's own account database.
    /// </summary>
    public class SysDataEntity : IEntity
    {
        public string AccountDBName { get; set; }
        public string MasterDBName { get; set; }
        public string Password { get; set; }
    }
}
