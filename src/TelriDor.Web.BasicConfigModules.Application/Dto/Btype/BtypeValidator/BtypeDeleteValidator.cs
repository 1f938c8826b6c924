/*
 * Validator wired to DeleteBtypeInput through that class's Validator attribute. It returns null
 * both for success and for objects of any other type. It returns a list only when a BasicException
 * is caught, and rethrows other failures wrapped with a message prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Btype;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Repositories;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype.BtypeValidator
{
    internal class BtypeDeleteValidator : BasicValidator
    {
        public BtypeDeleteValidator(IDbContextFactory dbConnectionFactory) : base(dbConnectionFactory) { }

        public override List<ValidationResult> Validate(object target)
        {
            if (!(target is DeleteBtypeInput input))
            {
                return null;
            }

            var results = new List<ValidationResult>();
            try
            {
                // Creating the context here means a connection-factory failure surfaces through
                // the general catch below.
                using (var dbContext = _dbConnectionFactory.Create())
                {

                }
                return null;
            }
            catch (BasicException ex)
            {
                results.AddError(ex.Message);
                return results;
            }
            catch (Exception ex)
            {
                // The new exception carries only the original message text, after the prefix.
                throw new Exception("商品数据校验过程：" + ex.Message);
            }
        }
    }
}
