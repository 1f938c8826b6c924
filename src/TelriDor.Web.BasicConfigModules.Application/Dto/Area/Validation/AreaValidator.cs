/*
 * Validates a SaveAreaInput in two stages: required fields, then, for an existing record, that the
 * row exists. Each check throws BasicException on its first failure. Validate converts that into a
 * single validation error; any other exception is rethrown with a prefix. Returning null means the
 * data passed.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Area;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Area.Validation
{
    /// <summary>
    /// 地区验证器
    /// </summary>
    class AreaValidator : BasicValidator
    {
        /// <summary>
        /// 地区数据仓储接口
        /// </summary>
        private IAreaRepository _AreaRepository;

        /// <summary>
        /// Holds no state of its own; each check opens its own context from the base class's
        /// factory.
        /// </summary>
        public AreaValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory)
        {
        }
        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="target">验证数据目标</param>
        /// <returns>
        ///     <c>null</c>表示数据验证正常
        ///     否则返回数据验证失败信息
        /// </returns>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            // Other DTO types pass through as valid (null).
            var dto = target as SaveAreaInput;
            if (dto == null)
                return null;
            var validateResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            try
            {
                // Required fields are checked first, so the database lookup in BaseInfoCheck is
                // not reached when a field is empty.
                CheckRequiredOptions(dto);
                //验证地区资料内容
                BaseInfoCheck(dto);
                return null;
            }
            catch (BasicException ex)
            {
                validateResults.AddError(ex.Message);
                return validateResults;
            }
            catch (Exception ex)
            {
                throw new Exception("地区数据校验过程：" + ex.Message);
            }
        }
        /// <summary>
        /// 检查必填项
        /// </summary>
        /// <param name="dto"></param>
        protected void CheckRequiredOptions(SaveAreaInput dto)
        {
            // The repository is created here with this call's context and is valid only until this
            // using block disposes it.
            using (IDbContext context = _dbConnectionFactory.Create())
            {
                _AreaRepository = new AreaRepository(context);
                // FullName is checked before UserCode, so when both are empty only the name error
                // is reported.
                if (dto.FullName.IsNullOrEmpty())
                {
                    throw new BasicException("名称不能为空!");
                }

                if (dto.UserCode.IsNullOrEmpty())
                {
                    throw new BasicException("编号不能为空!");
                }
            }
        }
        protected void BaseInfoCheck(SaveAreaInput dto)
        {
            // An Id of zero or less marks a new area, which has no stored row to look up yet.
            if (dto.Id <= 0)//增改判断
                return;
            using (IDbContext context = _dbConnectionFactory.Create())
            {
                _AreaRepository = new AreaRepository(context);
                // Builds an equality filter on the property named "Id" and reads the first match;
                // a null result means the area being edited no longer exists.
                TB_Bas_AreaType_Entity entity = _AreaRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_AreaType_Entity>("Id", dto.Id));
                if (entity==null)
                {
                    throw new BasicException("该地区信息不存在,请检查后重试！");
                }
            }
        }
    }
}
