/*
 * Checks a department deletion request by looking up every code in DeletedTypeIds by Typeid under
 * one database context. The first code with no match ends the loop and becomes the single
 * validation error. Any other exception is rethrown with a message prefix. A null return means the
 * request passed or the target was not a DeleteDepartmentInput.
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
    internal class DepartmentDeleteValidator : BasicValidator
    {
        /// <summary>
        /// Set anew on each call to a repository over that call's context, and read only inside
        /// that call's using block.
        /// </summary>
        private IDepartmentRepository _DepartmentRepository;

        public DepartmentDeleteValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as DeleteDepartmentInput;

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
                    // For example, codes A, B and C with B absent return one error for B, and C is
                    // never looked up. A null DeletedTypeIds throws here and reaches the general
                    // catch.
                    foreach (var DepartmentId in dto.DeletedTypeIds)
                    {
                        #region 基本校验
                        TB_Bas_Department_Entity entity = this._DepartmentRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Department_Entity>("Typeid", DepartmentId));
                        if (entity == null)
                        {
                            throw new BasicException("部门基本信息有误,请检查后重试！");
                        }

                        #endregion
                    }
                }
                #endregion
                return null;
            }
            catch (BasicException basicEx)
            {
                validationResults.AddError(basicEx.Message);
                return validationResults;
            }
            catch (System.Exception ex)
            {
                // Only the message text is carried into the new exception; the original stack
                // trace is not attached.
                throw new System.Exception("部门数据校验过程：" + ex.Message);
            }
        }
    }
}
