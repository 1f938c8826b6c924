/*
 * Fetches Bas_Equipment rows for a set of equipment ids inside the caller's context and
 * transaction. It returns the rows as they are for the caller to judge, so this class builds no
 * validation messages. The generic Validate always returns an empty list.
 */
using AutoMapper;
using Galbenia.Dependency;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
namespace TelriDor.Web.CommonModules.Validation.Equipment
{
    public interface IBillEquipmentValidator : IManualValidator, ITransientDependency
    {
        List<EquipmentValidationEntity> ValidateDetail(IDbContext db, List<int> EquipmentIDs);
    }

    public class BillEquipmentValidator : IBillEquipmentValidator, ITransientDependency
    {
        private IDbContextFactory _dbConnectionFactory;

        public BillEquipmentValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public List<ValidationResult> Validate(object target)
        {
            return new List<ValidationResult>();
        }

        public List<EquipmentValidationEntity> ValidateDetail(IDbContext db, List<int> EquipmentIDs)
        {

            // A null or empty id list returns null rather than an empty list, so callers must
            // check for null.
            if (EquipmentIDs == null || EquipmentIDs.Count <= 0)
            {
                return null;
            }

            SqlDbParameters paras = new SqlDbParameters();
            // The ids are joined with commas and split in SQL by dbo.f_split. Ids with no matching
            // row are simply absent from the result, and deleted rows or rows with a non-zero
            // Sonnum are not filtered out.
            paras.Add("@EquipmentIDs", string.Join(",", EquipmentIDs));
            var list = db.Query<EquipmentValidationEntity>(@"SELECT  FullName as EquipmentName,UserCode,[SID],EquipmentID,Deleted,Sonnum  FROM Bas_Equipment 
                                                         WHERE  EquipmentID IN(SELECT A FROM dbo.f_split(@EquipmentIDs, ','))", paras, db.Transaction).ToList();

            return list;
        }
    }

    /// <summary>
    /// FullName is aliased to EquipmentName in the query so that Dapper can map it by name.
    /// </summary>
    [Serializable]
    public class EquipmentValidationEntity : IEntity, IModel
    {
        public int SID { get; set; }
        public int EquipmentID { get; set; }
        public string EquipmentName { get; set; }
        public string UserCode { get; set; }
        public int Sonnum { get; set; }
        public bool Deleted { get; set; }
    }
}
