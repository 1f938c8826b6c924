/*
 * Validates a QcOptionCopyInput before a copy by running one SQL query over the comma-separated
 * PIDs. It rejects the request if any parent product's descendant count differs from what F_LinePC
 * returns for the session's EID. A BasicException becomes a validation error, and any other
 * exception is rethrown with a prefixed message.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcOption.Validation
{
    internal class QcOptionCopyValidator : BasicValidator
    {
        public QcOptionCopyValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            // 类型检查
            QcOptionCopyInput i = target as QcOptionCopyInput;
            // Any other target type passes with null, the same value returned when all checks
            // pass.
            if (i == null)
            {
                return null;
            }

            List<ValidationResult> result = new List<ValidationResult>();
            try
            {
                // 保存的过程中 检查父节点是否存在
                SqlDbParameters parameters = new SqlDbParameters();
                using (IDbContext dbContent = _dbConnectionFactory.Create())
                {
                    parameters.Add("@OperatorId", SessionManager.EID);
                    parameters.Add("@PID", i.PID);

                    // For every listed PID with sonnum<>0, the first subquery counts Bas_PType
                    // leaf rows (sonnum=0) whose typeId starts with its typeId, and the second
                    // counts F_LinePC rows with that prefix. For example, 4 leaves against 3
                    // F_LinePC rows gives 4<>3 and returns that parent; leaf PIDs are never
                    // checked.
                    var procedure = dbContent.SelectFirstRow(@"select top 1 p.PID,p.FullName from (select c.PID,COUNT(1) allsoncount from Bas_PType a inner join(
	select p.typeId,PID from Bas_PType p
	inner join dbo.f_split(@PID,',') b on p.PID=b.a
	where p.sonnum<>0)c on a.typeId like c.typeId+'%' 
where a.sonnum=0
group by c.PID)a
left join(
    select c.PID,COUNT(1) allsoncount from F_LinePC(@OperatorId,'') a inner join(
	select p.typeId,PID from Bas_PType p
	inner join dbo.f_split(@PID,',') b on p.PID=b.a
	where p.sonnum<>0)c on a.typeId like c.typeId+'%' 
group by c.PID) b on a.PID=b.PID
inner join Bas_PType p on a.PID=p.PID
where a.allsoncount<>isnull(b.allsoncount,0)", parameters);
                    if (procedure != null)
                    {
                        return result.AddError($"无该父节点【{procedure.GetValue("fullname", string.Empty)}】权限，不能复制该质检方案！", "pid");
                    }
                }

                return null;
            }
            catch (BasicException e)
            {
                // 判断异常 
                result.AddError(e.Message);
                return result;
            }
            catch (Exception e)
            {
                throw new Exception("质检方案数据校验过程：" + e.Message);
            }
        }
    }
}
