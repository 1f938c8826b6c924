/*
 * Loads a bill type's audit configuration from the database for one department and assembles it
 * into an AuditingEntity with its steps, step persons, top-level persons and step reasons. Each
 * public method opens its own context from the factory and calls getAuditing first to find the
 * active configuration that applies. Only after that does it load the rows attached to that
 * configuration's AuditingID. Most private getters run parameterized SQL and return null instead
 * of an empty list, so callers test for null. getAuditingStepReasonList is the exception and may
 * return an empty list.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// Holds no state beyond the factory, and every query runs in a context that is created and
    /// disposed inside the calling method.
    /// </summary>
    public class AuditingConfiguation : IAuditingConfiguation, ITransientDependency
    {


        public IDbContextFactory DBFacotry { get; set; }

        public AuditingConfiguation(IDbContextFactory factory)
        {
            this.DBFacotry = factory;

        }

        void AuditingSupremeParson(AuditingEntity entity)
        {
            if (entity == null)
                return;
        }

        /// <summary>
        /// True only when exactly one active configuration matches. Zero matches and more than one
        /// match both give false, whereas Query throws when more than one matches.
        /// </summary>
        public bool Exists(AuditingConfiguationParams configParams)
        {
            using (var db = DBFacotry.Create())
            {
                var list = getAuditing(db, configParams);
                if (list == null)
                    return false;

                return list.Count == 1;
            }
        }

        /// <summary>
        /// Returns null when no configuration matches. Steps are attached only when reason rows
        /// exist. With no steps, or with steps but no reason rows, the method returns early and
        /// does not set AuditingStep.
        /// </summary>
        public AuditingEntity Query(AuditingConfiguationParams configParams)
        {
            AuditingEntity result = null;
            using (var db = DBFacotry.Create())
            {
                var list = getAuditing(db, configParams);
                if (list == null)
                    return null;

                int count = list.Count;
                // Two matching rows make count 2 and throw with 2 in the message instead of
                // picking one. For example, a department-specific configuration and an
                // apply-to-all configuration for the same bill type would do this.
                if (count > 1)
                    throw new EnCodeException("AuditingEntity_Count_Error", "设置的审核数据异常,共查询出{0}条", count);

                // Count is exactly 1 here, because getAuditing returns null rather than an empty
                // list.
                result = list[0];
                var steps = getAuditingStep(db, result.AuditingID);
                if (steps == null || !(steps.Count > 0))
                {
                    return result;
                }

                var hasPerson = true;
                // Persons come back grouped by AuditingStepID. The group under key 0 is taken as
                // the configuration-level supreme persons, and the other keys are matched to steps
                // in the loop below.
                var persons = getAuditingParson(db, result.AuditingID);
                if (persons == null || !(persons.Count > 0))
                {
                    hasPerson = false;
                }

                if (hasPerson)
                {
                    List<AuditingPersonEntity> supremePerson = new List<AuditingPersonEntity>();
                    if (persons.TryGetValue(0, out supremePerson))
                    {
                        result.AuditingSupremeParson = supremePerson;
                    }
                }

                var reasonList = getAuditingStepReasonList(db, result.AuditingID);
                if (reasonList == null || !(reasonList.Count > 0))
                {
                    return result;
                }

                result.AuditingStepAllReason = reasonList;
                // Grouping keeps each step's reasons in the query's AuditingLevel-then-ShowOrder
                // order, because GroupBy preserves source order within a group.
                var reason = reasonList.GroupBy(key => key.AuditingStepID).ToDictionary(item => item.Key, data => data.ToList());
                // A step with no person group or no reason group keeps whatever AuditingParson or
                // AuditingStepReason it already had. Person rows whose step id matches no loaded
                // step are ignored.
                foreach (var step in steps)
                {
                    if (hasPerson)
                    {
                        List<AuditingPersonEntity> stepPerson = null;
                        if (persons.TryGetValue(step.AuditingStepID, out stepPerson))
                        {
                            step.AuditingParson = stepPerson;
                        }
                    }

                    List<AuditingStepReasonEntity> stepReason = null;
                    if (reason.TryGetValue(step.AuditingStepID, out stepReason))
                    {
                        step.AuditingStepReason = stepReason;
                    }
                }

                result.AuditingStep = steps;
            }

            return result;
        }

        /// <summary>
        /// Returns null when no configuration matches and throws when more than one does. Otherwise
        /// it returns the flat reason list of the single match, which may be empty.
        /// </summary>
        public List<AuditingStepReasonEntity> QueryAuditReason(AuditingConfiguationParams configParams)
        {
            using (var db = DBFacotry.Create())
            {
                var list = getAuditing(db, configParams);
                if (list == null)
                    return null;

                int count = list.Count;
                if (count > 1)
                {
                    throw new EnCodeException("AuditingEntity_Count_Error", "设置的审核数据异常,共查询出{0}条", count);
                }

                AuditingEntity result = list[0];
                var reasonList = getAuditingStepReasonList(db, result.AuditingID);
                return reasonList;
            }
        }

        #region 数据获取
        /// <summary>
        ///  获取审核配置信息 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="configParams"></param>
        /// <returns></returns>
        List<AuditingEntity> getAuditing(IDbContext db, AuditingConfiguationParams configParams)
        {

            // The first half matches department-specific configurations (IsApplyDepart=0). Each
            // assigned department d expands to every department d1 whose typeid starts with d's
            // typeid, and a row is kept only when d1 is a leaf (sonnum=0) equal to the requested
            // DID. For example, an assigned typeid '0001' covers a leaf whose typeid is
            // '00010003'.
            string sql = @"SELECT a.[AuditingID]
                                ,a.[BillType]
                                ,a.[AuditingType]
                                ,a.[IsStop]
                                ,a.[AuditingLevel]
                                ,a.[IsApplyDepart]
                                ,a.[CreateTime]
                                ,a.[Maker]
                                ,a.[Reviser]
                                ,a.[ModifyTime]
                                ,a.[EnableTime]
                                ,a.[Enabler]
                                ,a.[StopTime]
                                ,a.[StopMan]
                                ,a.[AuditingName]
                                ,a.[SID]
                                ,a.[ShowOrder]
                                ,d1.DID
                            FROM [Sys_Auditing] a
		                        INNER JOIN Sys_AuditingDepartment ad ON a.AuditingID=ad.AuditingID
		                        INNER JOIN Bas_Department d ON ad.did=d.DID
		                        INNER JOIN Bas_Department d1 ON d1.typeid like d.typeid+'%'
                            WHERE   IsStop=0 AND IsHistory=0 AND  a.IsApplyDepart=0 AND a.BillType=@BillType  AND  d1.sonnum=0 AND d1.DID=@DID ";

            // UNION ALL keeps duplicates, so a configuration appears once for each assigned
            // department that covers the requested leaf. The apply-to-all half adds its own rows
            // with DID 0. All of these rows count toward the single-match checks in Exists and
            // Query.
            sql += " UNION ALL ";
            sql += @"SELECT a.[AuditingID]
                                ,a.[BillType]
                                ,a.[AuditingType]
                                ,a.[IsStop]
                                ,a.[AuditingLevel]
                                ,a.[IsApplyDepart]
                                ,a.[CreateTime]
                                ,a.[Maker]
                                ,a.[Reviser]
                                ,a.[ModifyTime]
                                ,a.[EnableTime]
                                ,a.[Enabler]
                                ,a.[StopTime]
                                ,a.[StopMan]
                                ,a.[AuditingName]
                                ,a.[SID]
                                ,a.[ShowOrder]
                                ,0 as DID
                            FROM [Sys_Auditing] a
                            where a.IsApplyDepart=1 AND a.BillType=@BillType AND  IsStop=0 AND IsHistory=0 ";
            SqlDbParameters param = new SqlDbParameters();
            // BillType is sent as its integer value. DID is referenced only by the first half of
            // the union.
            param.Add("@BillType", (int)configParams.BillType);
            param.Add("@DID", configParams.DID);

            List<AuditingEntity> sourceList = null;
            sourceList = db.Query<AuditingEntity>(sql, param).ToList();
            // An empty result becomes null, which Exists, Query and QueryAuditReason treat as no
            // configuration.
            if ((sourceList ?? new List<AuditingEntity>()).Count <= 0)
            {
                return null;
            }
            return sourceList;
        }

        /// <summary>
        /// 审核步骤
        /// </summary>
        /// <param name="db"></param>
        /// <param name="auditingID"></param>
        /// <returns></returns>
        List<AuditingStepEntity> getAuditingStep(IDbContext db, long auditingID)
        {
            // Steps flagged IsDel are excluded. No ORDER BY is applied, so the step list keeps
            // whatever order the database returns.
            string sql =
                @"SELECT   [AuditingStepID]
                                    ,[AuditingID]
                                    ,[Auditinglevel]
                                    ,[AuditingStepName]
                                    ,[IsDel]
                                    ,[PassType]
                              FROM  [Sys_AuditingStep]
                            WHERE   IsDel=0 AND  AuditingID = @AuditingID";

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@AuditingID", auditingID);
            List<AuditingStepEntity> sourceList = null;
            sourceList = db.Query<AuditingStepEntity>(sql, param).ToList();

            if ((sourceList ?? new List<AuditingStepEntity>()).Count <= 0)
            {
                return null;
            }

            return sourceList;
        }

        /// <summary>
        /// 获取审核步骤理由
        /// </summary>
        /// <param name="db"></param>
        /// <param name="auditingID"></param>
        /// <returns></returns>
        List<AuditingStepReasonEntity> getAuditingStepReasonList(IDbContext db, long auditingID)
        {

            // Joins each step reason to its step and to its reason definition (key, title,
            // limits), drops reasons of deleted steps, and orders by step level then ShowOrder.
            // Unlike the other getters, it returns an empty list rather than null when nothing
            // matches.
            string sql = @"    SELECT asr.[AuditingID]
                                  ,asr.[AuditingStepID]
                                  ,asr.[ReasonID]
                                  ,asr.[ReasonValue1]
                                  ,asr.[ReasonValue2]
                                  ,asr.[ReasonValue3]
                                  ,asr.[ReasonValue4]
                                  ,asr.[ReasonValue5]
                                  ,asr.[ShowOrder]
                                  ,asr.[AuditContent]
                                  ,asr.[MatchingType]
                                  ,ar.ReasonKey
                                  ,ar.ReasonTitle
                                  ,ar.ReasonText
                                  ,ar.ReasonType
                                  ,ar.ReasonValue
                                  ,ar.MinValue
                                  ,ar.MaxValue
                                  ,asp.AuditingLevel
                                  ,asp.AuditingStepName
                                  ,asp.PassType
                              FROM [Sys_AuditingStepReason] asr
                                   INNER JOIN Sys_AuditingStep asp ON asr.AuditingID=asp.AuditingID AND  asr.AuditingStepID=asp.AuditingStepID
	                               INNER JOIN Sys_AuditingReason ar ON asr.[ReasonID]=ar.[ReasonID]
                              WHERE asr.[AuditingID]=@AuditingID AND asp.IsDEL=0
                              ORDER BY asp.AuditingLevel, asr.[ShowOrder]";

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@AuditingID", auditingID);

            return db.Query<AuditingStepReasonEntity>(sql, param).ToList();

        }

        /// <summary>
        /// Builds the same grouping that Query builds inline: reasons keyed by AuditingStepID, or
        /// null when there are none.
        /// </summary>
        IDictionary<int, List<AuditingStepReasonEntity>> getAuditingStepReason(IDbContext db, long auditingID)
        {
            var reasonList = getAuditingStepReasonList(db, auditingID);
            if (reasonList == null || !(reasonList.Count > 0))
                return null;
            return reasonList.GroupBy(key => key.AuditingStepID).ToDictionary(item => item.Key, data => data.ToList());
        }

        /// <summary>
        /// 同一审核配置的审核负责人列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="auditingID"></param>
        /// <returns></returns>
        IDictionary<int, List<AuditingPersonEntity>> getAuditingParson(IDbContext db, long auditingID)
        {
            // Loads every person row of the configuration, including rows with AuditingStepID 0,
            // which Query reads as the supreme persons.
            string sql =
                @"SELECT [ID]
                                  ,[AuditingID]
                                  ,[AuditingStepID]
                                  ,[EID]
                                  ,[Createtime]
                                  ,[IsSupreme]
                            FROM    [Sys_Auditing_Person]
                            WHERE   AuditingID = @AuditingID";

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@AuditingID", auditingID);

            List<AuditingPersonEntity> sourceList = db.Query<AuditingPersonEntity>(sql, param).ToList();
            if (sourceList == null || !(sourceList.Count > 0))
                return null;

            return sourceList.GroupBy(key => key.AuditingStepID).ToDictionary(item => item.Key, data => data.ToList());
        }


        /// <summary>
        /// 获取审核对应的部门
        /// </summary>
        /// <param name="db"></param>
        /// <param name="auditingID"></param>
        /// <returns></returns>
        List<AuditingDepartmentEntity> getAuditingDepartment(IDbContext db, long auditingID)
        {
            // Expands each assigned department to the leaf departments (sonnum=0) whose typeid
            // begins with its typeid, using the same prefix rule as the first half of getAuditing.
            string sql =
                @"SELECT   ad.[ID]
                                    ,ad.[AuditingID]
                                    ,d1.DID
                              FROM [Sys_AuditingDepartment] ad  
		                            INNER JOIN Bas_Department d ON ad.DID=d.DID
		                            INNER JOIN Bas_Department d1 ON d1.typeid like d.typeid+'%'
                              WHERE d1.sonnum=0 AND ad.AuditingID = @AuditingID";

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@AuditingID", auditingID);

            List<AuditingDepartmentEntity> sourceList = db.Query<AuditingDepartmentEntity>(sql, param).ToList();

            if ((sourceList ?? new List<AuditingDepartmentEntity>()).Count <= 0)
            {
                return null;
            }

            return sourceList;
        }
        #endregion
    }
}
