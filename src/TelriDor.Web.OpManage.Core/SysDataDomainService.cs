/*
 * Writes into another database named by the entity. One batch sets the MasterDBName value in that
 * database's sys_sysdata and the password of its IsSys=1 users in sys_loginuser.
 */
using TelriDor.DbConnection;
using TelriDor.Web.OpManage.Core.Entitys.Accounts;

namespace TelriDor.Web.OpManage.Core
{
    public class SysDataDomainService
    {
        public int UpdateAccount(DomainEntityContext<SysDataEntity> domainContext)
        {
            var entity = domainContext.Entity;
            var dbContext = domainContext.dbContext;
            // Both names are required; if either is null or blank, the method returns -1 without
            // touching the database.
            if (string.IsNullOrWhiteSpace(entity.AccountDBName) || string.IsNullOrWhiteSpace(entity.MasterDBName))
            {
                return -1;
            }
            // A database name cannot be passed as a parameter, so it is placed inside brackets
            // with each ] doubled; for example, Acc]1 becomes [Acc]]1].
            var accountDBName = entity.AccountDBName.Replace("]", "]]");
            var spSql = string.Format(" UPDATE [{0}].dbo.sys_sysdata SET subvalue=@masterdbname WHERE SubName='MasterDBName';", accountDBName);
            spSql += string.Format(" UPDATE [{0}].dbo.sys_loginuser SET [password]=@password WHERE IsSys=1;", accountDBName);
            return dbContext.Execute(spSql, new
            {
                masterdbname = entity.MasterDBName,
                password = entity.Password
            }, dbContext.Transaction);
        }
    }
}
