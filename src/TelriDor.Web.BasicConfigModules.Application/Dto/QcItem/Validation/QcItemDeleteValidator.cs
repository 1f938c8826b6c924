/*
 * Checks a DeleteQcItemInput by opening a database context from the factory and confirming that
 * each id in DeletedTypeIds has a matching TB_Bas_QcItem_Entity row. A null return means either
 * the target was not that input type or every id was found. A missing row becomes a single
 * ValidationResult. Any other exception is rethrown as a new System.Exception whose message puts a
 * prefix before the original message.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.QcItem;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcItem.Validation
{
    internal class QcItemDeleteValidator : BasicValidator
    {
        private IQcItemRepository _QcItemRepository;

        public QcItemDeleteValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {

        }

        public override List<ValidationResult> Validate(object target)
        {
            var inputDto = target as DeleteQcItemInput;
            if (inputDto == null)
            {
                // A target of any other type, or a null target, passes through with no errors
                // reported.
                return null;
            }

            var validationResults = new List<ValidationResult>();
            try
            {
                using (IDbContext dbContext = _dbConnectionFactory.Create())
                {
                    _QcItemRepository = new QcItemRepository(dbContext);

                    //校验质检项目是否存在
                    foreach (string TypeId in inputDto.DeletedTypeIds)
                    {
                        // The lookup uses the predicate built from the "Typeid" property name and
                        // the current id, and the first id with no row stops the loop; with ids A
                        // and B where only A exists, one error is reported, for B.
                        var QcItemEntity = _QcItemRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_QcItem_Entity>("Typeid", TypeId));
                        if (QcItemEntity == null)
                        {
                            throw new BasicException("质检项目信息有误,请检查后重试！");
                        }
                    }

                }
                return null;
            }
            catch (BasicException bex)
            {
                validationResults.AddError(bex.Message);
                return validationResults;
            }
            catch (System.Exception ex)
            {
                // A null DeletedTypeIds reaches this point as a NullReferenceException from the
                // foreach, so it surfaces as an exception rather than as a validation error.
                throw new System.Exception("质检项目数据校验过程：" + ex.Message);

            }

        }
    }
}
