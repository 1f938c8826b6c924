/*
 * Validates a SaveQcItemInput in two steps: first the required name and code, then, for an
 * existing item, that its Id still has a row. Either step throws BasicException on its first
 * problem, and Validate turns that into a one-entry result list. A null return means the input is
 * valid or is not the expected type. Any other exception is rethrown with a prefixed message.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.QcItem;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcItem.Validation
{
    internal class QcItemValidator : BasicValidator
    {
        private IQcItemRepository _QcItemRepository;

        public QcItemValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {

        }

        public override List<ValidationResult> Validate(object target)
        {
            var inputDto = target as SaveQcItemInput;
            if (inputDto == null)
            {
                return null;
            }

            var validationResults = new List<ValidationResult>();
            try
            {
                // Order matters: the name is checked before the code, and both before the database
                // lookup, so an input missing both reports only the name error and never reaches
                // the lookup.
                CheckRequiredOptions(inputDto);
                BaseInfoCheck(inputDto);
                return null;
            }
            catch (BasicException bex)
            {
                validationResults.AddError(bex.Message);
                return validationResults;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("质检项目数据校验过程：" + ex.Message);

            }
        }

        protected void CheckRequiredOptions(SaveQcItemInput dto)
        {
            using (IDbContext dbContext = _dbConnectionFactory.Create())
            {
                _QcItemRepository = new QcItemRepository(dbContext);

                //校验名称
                if (dto.FullName.IsNullOrEmpty())
                {
                    throw new BasicException("名称不能为空!");
                }

                //校验编号
                if (dto.UserCode.IsNullOrEmpty())
                {
                    throw new BasicException("编号不能为空!");
                }

            }
        }

        protected void BaseInfoCheck(SaveQcItemInput dto)
        {
            //新增时，不校验
            if (dto.Id <= 0)
            {
                // An Id of 0 or -3 returns here before any context is opened, while an Id of 7
                // goes on to the lookup.
                return;
            }

            using (IDbContext dbContext = _dbConnectionFactory.Create())
            {
                _QcItemRepository = new QcItemRepository(dbContext);

                //校验质检项目是否存在
                var QcItemEntity = _QcItemRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_QcItem_Entity>("Id", dto.Id));
                // The lookup goes through the predicate built from "Id"; for example, Id 7 with no
                // row raises the not-found error as a BasicException.
                if (QcItemEntity == null)
                {
                    throw new BasicException("该质检项目信息不存在,请检查后重试！");
                }




            }
        }
    }
}
