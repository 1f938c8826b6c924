/*
 * Validates an employee save request in two steps: required fields first, then, for an existing
 * Id, a check that the stored employee exists and is not stopped. Each rule throws BasicException
 * on failure, so the first failing rule is the only error returned. Any other exception is
 * rethrown with a message prefix. Null means the request passed or the target was not a
 * SaveEtypeInput.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Etype;
using System;
using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Etype.Validation
{
    internal class EtypeValidator : BasicValidator
    {
        /// <summary>
        /// Reassigned by each check to a repository over the context that check opens.
        /// </summary>
        private IEtypeRepository _etypeRepository;

        public EtypeValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {
        }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as SaveEtypeInput;

            if (dto == null)
            {
                return null;
            }

            var validationResults = new List<ValidationResult>();

            // Required fields are checked first, so a missing FullName is reported before a bad Id
            // is looked up.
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
                // Only the message text is carried into the new exception.
                throw new System.Exception("职员数据校验过程：" + ex.Message);
            }
        }

        protected void CheckRequiredOptions(SaveEtypeInput dto)
        {
            using (var db = this._dbConnectionFactory.Create())
            {
                this._etypeRepository = new EtypeRepository(db);

                // FullName is checked before UserCode, so a request lacking both reports only the
                // FullName message.
                if (dto.FullName.IsNullOrEmpty())
                {
                    throw new BasicException("名称不能为空!");
                }
                if (dto.UserCode.IsNullOrEmpty())
                {
                    throw new BasicException("编号不能为空!");
                }
                // The SID rule is applied only when the IfSType setting is on.
                if (UserConfigSetting.IfSType)
                {
                    if (dto.SID.ToString().IsNullOrEmpty())
                    {
                        throw new BasicException("分支机构不能为空!");
                    }
                }
                if (dto.DID.ToString().IsNullOrEmpty())
                {
                    throw new BasicException("部门不能为空!");
                }
                TB_Bas_Employee_Entity entity = this._etypeRepository.FirstOrDefault(x => x.Id != dto.Id && x.FullName == dto.FullName);
            }
        }

        protected void BaseInfoCheck(SaveEtypeInput dto)
        {
            // Zero or below is a new employee with nothing stored; for example, Id 0 returns at
            // once while Id 8 is fetched.
            if (dto.Id <= 0)
            {
                return;
            }

            using (var db = this._dbConnectionFactory.Create())
            {
                this._etypeRepository = new EtypeRepository(db);

                TB_Bas_Employee_Entity entity = this._etypeRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_Employee_Entity>("Id", dto.Id));
                if (entity == null)
                {
                    throw new BasicException("该职员信息不存在,请检查后重试！");
                }
                else
                {
                    // Deleted true marks a stopped employee, and its stored FullName goes into the
                    // refusal message.
                    if (entity.Deleted)
                    {
                        throw new BasicException("【" + entity.FullName + "】职员信息已停用,请检查后重试！");
                    }
                }
            }
        }
    }
}
