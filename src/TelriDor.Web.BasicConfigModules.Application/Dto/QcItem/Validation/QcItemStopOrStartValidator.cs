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
    /// <summary>
    /// Validator for enable or disable requests; each id is looked up against the quality-inspection
    /// item table through the QC item repository.
    /// </summary>
    public class QcItemStopOrStartValidator : BasicValidator
    {
        private IQcItemRepository _QcItemRepository;

        public QcItemStopOrStartValidator(IDbContextFactory dbConnectionFactory)
            : base(dbConnectionFactory)
        {

        }

        /// <summary>
        /// Returns null when the input passes or is not a QcItemStartOrStopInput; returns a single
        /// error otherwise.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var inputDto = target as QcItemStartOrStopInput;
            if (inputDto == null)
            {
                return null;
            }

            var validationResults = new List<ValidationResult>();
            try
            {
                using (IDbContext dbContext = _dbConnectionFactory.Create())
                {
                    _QcItemRepository = new QcItemRepository(dbContext);

                    //校验质检项目是否存在
                    var arrTypeId = inputDto.StartedOrStopedTypeIds.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // StartedOrStopedTypeIds is a string, so it is split into its separate ids before
                    // the loop.
                    foreach (var TypeId in arrTypeId)
                    {
                        // The first value with no matching QC item row ends the loop with an error.
                        var QcItemEntity = _QcItemRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_QcItem_Entity>("Typeid", TypeId));
                        if (QcItemEntity == null)
                        {
                            throw new BasicException("质检项目信息有误,请检查后重试！");
                        }
                    }



                }
                // Null means the input passed validation.
                return null;
            }
            catch (BasicException bex)
            {
                validationResults.AddError(bex.Message);
                return validationResults;
            }
            catch (System.Exception ex)
            {
                // Other failures are rethrown with only their message kept behind this prefix.
                throw new System.Exception("质检项目数据校验过程：" + ex.Message);

            }

        }
    }
}
