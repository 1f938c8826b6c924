/*
 * Checks that every area type ID in a start or stop request exists. Validate splits the
 * comma-separated ID list and looks up each ID through an AreaRepository on a new database
 * context, stopping at the first ID it cannot find. A null result means the input passed, and a
 * one-item list carries the error message. Any other exception is rethrown with a prefixed
 * message.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Area;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Area.Validation
{
    //停用启用地区验证
    public class AreaStopOrStartValidator : BasicValidator
    {
        public AreaStopOrStartValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory) { }

        private IAreaRepository _AreaRepository;
        /// <summary>
        /// Returns null for any target that is not a StartOrStopInput.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as StartOrStopInput;
            if (input == null)
            {
                return null;
            }
            var results = new List<ValidationResult>();
            try
            {
                using (var dbContext = _dbConnectionFactory.Create())
                {
                    // The repository is created for each call on that call's own context.
                    _AreaRepository = new AreaRepository(dbContext);
                    // Empty segments are dropped, so "3,,5," checks only "3" and "5", and an empty
                    // or comma-only list checks nothing and passes.
                    foreach (var data in input.StartedOrStopedTypeIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Each raw segment is matched against the Typeid column without trimming,
                        // so " 5" is looked up as it stands.
                        var basicRequiremen = _AreaRepository.FirstOrDefault(LambdaUtils.CreateEqual<TB_Bas_AreaType_Entity>("Typeid", data));
                        if (basicRequiremen == null)
                        {
                            // A missing row raises BasicException, which the catch below turns
                            // into a single validation error.
                            throw new BasicException("地区基本信息有误,请检查后重试！");
                        }

                    }
                }
                // Reached only when every ID was found.
                return null;
            }
            catch (BasicException ex)
            {
                results.AddError(ex.Message);
                return results;
            }
            catch (Exception ex)
            {
                // Only the message is carried over, with a prefix; the original exception is not
                // attached.
                throw new Exception("地区数据校验过程：" + ex.Message);
            }
        }
    }
}
