/*
 * Validates a QcOptionInput in two passes. The first is the same parent-permission query used for
 * copies, run on the comma-separated PIDs and the session's EID. The second looks up every
 * referenced PQID in Bas_PQItems and rejects rows whose item is gone, disabled or repeated. Checks
 * stop at the first failure, and row numbers in messages are 1-based. A BasicException becomes a
 * validation error; other exceptions are rethrown with a prefixed message.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcOption.Validation
{
    internal class QcOptionValidator : BasicValidator
    {
        public QcOptionValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            // 类型检查
            QcOptionInput i = target as QcOptionInput;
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

                    // A row comes back only for a non-leaf PID whose count of leaf descendants in
                    // Bas_PType differs from the count of matching F_LinePC rows for the operator;
                    // any such row blocks the save.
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
                        return result.AddError($"无该父节点【{procedure.GetValue("fullname", string.Empty)}】权限，不能保存该质检方案！", "pid");
                    }
                }

                // 检查质检项目已经存在的数据
                int[] pqids = new int[i.Details.Count];
                // 构造参数
                parameters.Add("@PQIDS", string.Join(",", i.Details.Select(s => s.PQID).Distinct()));
                // Keyed by PQID from the de-duplicated, comma-joined id list, so a PQID absent
                // from Bas_PQItems yields an empty group. The shared parameters object still holds
                // @OperatorId and @PID, but this query uses only @PQIDS.
                ILookup<int, QcOptionDetails> exists;
                using (IDbContext dbContent = _dbConnectionFactory.Create())
                {
                    exists = dbContent.Query<QcOptionDetails>(@"SELECT PQID,deleted FROM Bas_PQItems where PQID in(SELECT a FROM dbo.f_split(@PQIDS,','))", parameters, null, true, null, null).ToLookup(s => s.PQID);
                }
                // 检查
                int index = 1;
                // For each detail, the existence and disabled checks run before the duplicate
                // check. For example, PQIDs [5, 7, 5] with both items active pass rows 1 and 2 and
                // fail on row 3 as repeated.
                foreach (var detail in i.Details)
                {
                    var row = exists[detail.PQID];
                    if (row == null || row.Count() <= 0)
                    {
                        return result.AddError($"第{index}行质检项目已被删除，请确认后再操作！");
                    }
                    else if (row.FirstOrDefault().Deleted == 1)
                    {
                        return result.AddError($"第{index}行质检项目已被停用，请确认后再操作！");
                    }
                    // 检查有没有重复数据
                    if (pqids.Contains(detail.PQID))
                    {
                        return result.AddError($"第{index}行质检项目重复，请确认后再操作！");
                    }
                    // Records the PQID in this row's slot so later rows can find it; the array has
                    // one slot per detail.
                    pqids[index - 1] = detail.PQID;
                    index++;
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
