/*
 * Validates a department save request in two steps: required fields first, then, for an existing
 * Id, a check that the stored department exists and is not stopped. Each step throws
 * BasicException on its first failed rule, so at most one error message is returned per call. Any
 * other exception is rethrown with a message prefix. Null means the request passed or the target
 * was not a SaveDepartmentInput.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Department;
using System;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Department.Validation
{
    internal class DepartmentValidator : BasicValidator
    {
        private IDepartmentRepository _DepartmentRepository;

        public DepartmentValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as SaveDepartmentInput;

            if (dto == null)
            {
                return null;
            }

            var validationResults = new List<ValidationResult>();

            // Order matters here: a request missing FullName is rejected before its Id is looked
            // up, even if that Id does not exist.
            try
            {
                #region 数据校验
                //必填性校验
                this.CheckRequiredOptions(dto);
                //基本信息校验
                this.BaseInfoCheck(dto);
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
                throw new System.Exception("部门数据校验过程：" + ex.Message);
            }
        }

        protected void CheckRequiredOptions(SaveDepartmentInput dto)
        {
            using (var db = this._dbConnectionFactory.Create())
            {
                this._DepartmentRepository = new DepartmentRepository(db);

                // FullName is checked before Usercode, so a request missing both reports only the
                // FullName message.
                if (dto.FullName.IsNullOrEmpty())
                {
                    throw new BasicException("简名不能为空!");
                }
                if (dto.Usercode.IsNullOrEmpty())
                {
                    throw new BasicException("编号不能为空!");
                }
            }
        }

        protected void BaseInfoCheck(SaveDepartmentInput dto)
        {
            // Ids of zero or below are new records with nothing stored to compare; for example, Id
            // 0 returns at once while Id 12 is fetched.
            if (dto.Id <= 0)
            {
                return;
            }

            using (var db = this._dbConnectionFactory.Create())
            {
                this._DepartmentRepository = new DepartmentRepository(db);

                TB_Bas_Department_Entity entity = this._DepartmentRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Department_Entity>("Id", dto.Id));
                if (entity == null)
                {
                    throw new BasicException("该部门信息不存在,请检查后重试！");
                }
                else
                {
                    // Deleted true marks a stopped department. Saving changes to it is refused,
                    // and the stored FullName goes into the message.
                    if (entity.Deleted)
                    {
                        throw new BasicException("【" + entity.FullName + "】部门信息已停用,请检查后重试！");
                    }
                }
            }
        }
    }
}
