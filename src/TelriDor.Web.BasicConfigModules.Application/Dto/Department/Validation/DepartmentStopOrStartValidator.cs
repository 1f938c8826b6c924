/*
 * Checks a department start or stop request by splitting StartedOrStopedTypeIds on commas and
 * looking up each code by Typeid in one database context. A missing code becomes the only returned
 * error and ends the check. Any other exception is rethrown with a message prefix. A null return
 * means success, or a target that is not this StartOrStopInput.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Department;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Department.Validation
{
    public class DepartmentStopOrStartValidator : BasicValidator
    {
        /// <summary>
        /// Replaced on each call by a repository over that call's context.
        /// </summary>
        private IDepartmentRepository _DepartmentRepository;

        public DepartmentStopOrStartValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as StartOrStopInput;

            if (dto == null)
            {
                return null;
            }

            var validationResults = new List<ValidationResult>();

            try
            {
                #region 数据校验
                using (var db = this._dbConnectionFactory.Create())
                {
                    this._DepartmentRepository = new DepartmentRepository(db);
                    var DepartmentId = dto.StartedOrStopedTypeIds;
                    // RemoveEmptyEntries drops blanks, so "A,,B," yields A and B, and an empty
                    // string yields no lookups and passes. A null string makes Split throw into
                    // the general catch.
                    foreach (var Typeid in DepartmentId.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        #region 基本校验
                        TB_Bas_Department_Entity entity = this._DepartmentRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Department_Entity>("Typeid", Typeid));
                        if (entity == null)
                        {
                            throw new BasicException("部门基本信息有误,请检查后重试！");
                        }
                        else
                        {
                           if(dto.IsStart==1 && entity.Deleted==false && dto.StartedOrStopedTypeIds=="")
                           {
                                throw new BasicException(string.Format("部门[{0}]已经启用！",entity.Usercode));
                            }
                           if(dto.IsStart==0 && entity.Deleted == true && dto.StartedOrStopedTypeIds == "")
                           {
                                throw new BasicException(string.Format("部门[{0}]已经停用！", entity.Usercode));
                            }
                        }
                        #endregion
                    }
                }
                #endregion
                // Reached when every code matched; callers get null rather than an empty list.
                return null;
            }
            catch (BasicException basicEx)
            {
                validationResults.AddError(basicEx.Message);
                return validationResults;
            }
            catch (System.Exception ex)
            {
                // Wraps database or parsing failures, keeping only the message text.
                throw new System.Exception("部门数据校验过程：" + ex.Message);
            }
        }
    }
}
