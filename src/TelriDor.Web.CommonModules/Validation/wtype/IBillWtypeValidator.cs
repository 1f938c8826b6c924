using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.wtype
{
    public interface IBillWtypeValidator : IManualValidator, ITransientDependency
    {
        /// <summary>
        /// 校验生产车间档案
        /// </summary>
        /// <param name="db"></param>
        /// <param name="wID"></param>
        /// <returns></returns>
        List<ValidationResult> Validate(IDbContext db, int wID, string wFullname, int sID);

        /// <summary>
        /// 校验生产车间档案
        /// </summary>
        /// <param name="wID"></param>
        /// <returns></returns>
        List<ValidationResult> Validate(int wID, string wFullname, int sID);

        /// <summary>
        /// 校验生产车间档案
        /// </summary>
        /// <param name="wID"></param>
        /// <returns></returns>
        List<ValidationResult> Validate(IDbContext db, int wID, int sID, int order, string name, string field, string classify);

        /// <summary>
        /// 序列化车间仓库信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="wID"></param>
        /// <returns></returns>
        List<WorkshopDetailValidator_Entity> Validate(IDbContext db, List<int> wID);

        /// <summary>
        /// 序列化车间
        /// </summary>
        /// <param name="db"></param>
        /// <param name="wids"></param>
        /// <returns></returns>
        List<WorkshopDetailValidator_Entity> ValidateDetail(IDbContext db, List<int> wids);
    }
}
