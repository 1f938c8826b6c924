/*
 * Looks up work groups for bill validation. The interface Validate always returns an empty list,
 * so the real data comes from ValidateDetail. That method uses the caller's open context and
 * returns each matching group's name, code, SID, Sonnum and deleted flag, which the caller then
 * judges.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CommonModules.Validation.WorkGroup
{
    public class BillWorkGroupValidator : IBillWorkGroupValidator
    {
        private  IDbContextFactory _dbConnectionFactory;
        public BillWorkGroupValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 实现接口统一定义
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            return new List<ValidationResult>();
        }
       

        /// <summary>
        /// Returns null, not an empty list, for a null or empty ID list, so callers must test for
        /// null. Example: IDs 3, 7 and 12 are sent as "3,7,12" and split back by f_split. IDs with
        /// no table row are simply absent from the result. Passing db.Transaction keeps the read
        /// inside the caller's transaction.
        /// </summary>
        public List<WorkGroupValidationEntity> ValidateDetail(IDbContext db, List<int> WorkGroupIDs)
        {
            if (WorkGroupIDs == null || WorkGroupIDs.Count <= 0)
            {
                return null;
            }
            List<System.ComponentModel.DataAnnotations.ValidationResult> results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@WorkGroupIDs", String.Join(",", WorkGroupIDs));
            var list = db.Query<WorkGroupValidationEntity>(@"SELECT  FullName as WorkGroupName,UserCode,[SID],WorkGroupID,Deleted,Sonnum  FROM Bas_WorkGroup 
                                                         WHERE  WorkGroupID IN(SELECT A FROM dbo.f_split(@WorkGroupIDs, ','))",p, db.Transaction);
            return list.ToList();
        }


    }

    /// <summary>
    /// Serializable row shape filled by column name; the query aliases FullName as WorkGroupName so
    /// it maps here.
    /// </summary>
    [Serializable]
    public class WorkGroupValidationEntity : IEntity
    {

        public int SID { get; set; }
        public int WorkGroupID { get; set; }
        public string WorkGroupName { get; set; }
        public string UserCode { get; set; }
        public int Sonnum { get; set; }
        public bool Deleted { get; set; }

    }
}
