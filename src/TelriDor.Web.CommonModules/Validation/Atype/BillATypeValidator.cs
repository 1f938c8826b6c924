/*
 * Checks that a project id names an existing Ac_Items row with Sonnum and Deleted both 0.
 * Depending on a mode flag, it also checks that the current session user (SessionManager.EID) may
 * enter that project. Each Validate overload runs the same steps in the same order: an existence
 * query, a pass for id 34, then one scope query picked by flag. A passing id gets null back. A
 * failing id gets the list returned by AddError, holding one message tied to the given field. Two
 * overloads and OnlyValidateStop open and dispose their own database context through the factory,
 * while one overload runs on a context the caller passes in.
 */
using System;
using TelriDor.Web.FrameWorks.Runtime.Validation;  
using Galbenia.Dependency;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;


namespace TelriDor.Web.CommonModules.Validation.Atype
{

    public class BillATypeValidator : IBillATypeValidator, ITransientDependency
    {
        /// <summary>
        /// Factory used by the overloads that open their own context; the overload that takes an
        /// IDbContext never touches it.
        /// </summary>
        private IDbContextFactory _dbConnectionFactory;
        public BillATypeValidator(
             IDbContextFactory dbConnectionFactory
            ) {
            _dbConnectionFactory = dbConnectionFactory;
        }  
 
        public List<ValidationResult> Validate(object target)
        {
            return null;
        }
        /// <summary>
        /// 公共验证
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名称</param>
        /// <param name="field">录入字段</param>
        /// <param name="flag">验证模式   0 正常验证 1费用 2员工收入  3部门管理范围</param>
        /// <returns></returns>
        public List<ValidationResult> Validate(object id, string name, string field, int flag = 0)
        { 
            // This list is only handed back once AddError has been called on it; every passing
            // path returns null instead, so callers must treat null, not an empty list, as
            // success.
            var validationResults = new List<ValidationResult>(); 
            // Null ids and ids of 0 or below skip every query and return null, so they pass; for
            // example "0" or -5 both pass. Convert.ToInt32 throws for strings that are not
            // integers and for numbers outside the Int32 range, so such ids raise an exception
            // instead of producing a validation error.
            if (id != null && Convert.ToInt32(id) > 0)
            {
                using (var db = _dbConnectionFactory.Create())
                { 
                    // A row must exist with Sonnum = 0 and Deleted = 0; an id that exists with
                    // another Sonnum value is reported exactly like a missing id.
                    var isExists = db.QueryFirstOrDefault<AtypeValidationEntity>(@"SELECT Aid,UserCode,FullName From Ac_Items WHERE AID=@Id AND Sonnum=0 AND Deleted=0", new { id });
                    if (isExists == null)
                        return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目！", name), field); 
                    /*公司默认项目信息34 都可录入*/
                    if (Convert.ToInt32(id) == 34)
                        return null;
                    /*通用录入 正开发往来*/
                    if (flag == 0)
                    {
                        // TOP 1 1 yields a single constant row when the AID appears among the rows
                        // F_LineA returns for the user's EID, and null when it does not. The four
                        // flag blocks are separate ifs, so a flag outside 0 to 3 runs no scope
                        // query and the id passes after the existence check.
                        var v = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineA(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                        if (v == null)
                            return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                    }
                    /*费用录入 正开发费用*/
                    if (flag == 1)
                    {
                        // Same row-or-null test as flag 0, but against the rows F_LineExpenseC
                        // returns for the user.
                        var _expenseLine = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineExpenseC(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                        if (_expenseLine == null)
                            return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                    }
                    /*员工录入 员工收入*/
                    if (flag == 2)
                    {
                        // Same row-or-null test, against F_LineIncomeC for the user.
                        var _incomeEmplyee = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineIncomeC(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                        if (_incomeEmplyee == null)
                            return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                    }
                    /*部门管理权限录入 部门管理*/
                    if (flag == 3)
                    {
                        // Reads the user's MangerATypeID from Sys_LoginUser and has dbo.F_AType
                        // turn it into SQL text. REPLACE then rewrites every ')' in that text as '
                        // and  AID=@aid)', so a text ending "(X)" becomes "(X and  AID=@aid)". The
                        // rewritten text comes back as the first result set and is taken with
                        // FirstOrDefault.
                        var sql = db.Query<string>(@"DECLARE @sql NVARCHAR(500) DECLARE @MangerATypeID VARCHAR(100) 
                                                             SELECT @MangerATypeID=	MangerATypeID 
                                                             FROM 	Sys_LoginUser(NOLOCK)
                                                             WHERE 	eid =@userid
                                                             SET @sql = dbo.F_AType(2,@MangerATypeID,0,0,'')  
                                                             SELECT  REPLACE(@sql,')',' and  AID=@aid)') AS sql  EXEC (@sql)", new { userid = SessionManager.EID }).FirstOrDefault();
                        // When no statement text comes back, the department-scope check is skipped
                        // and the id passes.
                        if (sql != null)
                        {
                            // Runs the rewritten statement with @aid bound to the id; no row means
                            // the project is outside the user's department scope.
                            var v = db.QueryFirstOrDefault(sql, new { aid = id });
                            if (v == null)
                                return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                        } 
                    }
                } 
            } 
            // Reached when every check applied has passed.
            return null;
        }
        /// <summary>  
        /// 公共验证 只有带过来 ImportType = 1060企业规模和经验导入
        /// 企业规模和经验导入 必须验证项目项目2级以下导入项目要验证 可录入可录入项目可不做验证
        /// </summary>
        /// <param name="ImportType">导入类型 Dim_Import 对应的数据类型 </param>
        /// <param name="id">ID</param>
        /// <param name="name">名称</param>
        /// <param name="field">录入字段</param>
        /// <param name="flag">验证模式   0 正常验证 1费用 2员工收入  3部门管理范围</param>
        /// <returns></returns>
        public List<ValidationResult> Validate(int ImportType, object id, string name, string field, int flag = 0)
        {
            // Same checks and order as the overload without ImportType, plus one exemption that
            // applies only when ImportType is 1060.
            var validationResults = new List<ValidationResult>();

            if (id != null && Convert.ToInt32(id) > 0)
            {
                using (var db = _dbConnectionFactory.Create())
                {
                    // The row is kept as item, not just tested for null, because its UserCode is
                    // read by the ImportType 1060 exemption below.
                    var item = db.QueryFirstOrDefault<AtypeValidationEntity>(@"SELECT Aid,UserCode,FullName From Ac_Items WHERE AID=@Id AND Sonnum=0 AND Deleted=0", new { id });
                    if (item == null)
                        return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目！", name), field);
                    /*公司默认项目信息34 都可录入*/
                    if (Convert.ToInt32(id) == 34)
                        return null;
                    /*客户规模和经验可以导入personnum1和experience1角色*/
                    if (ImportType == 1060)
                    {
                        // With ImportType 1060, items whose UserCode is exactly "8888" or "8889"
                        // skip every flag scope query. This exemption is only reached after the
                        // existence check and the id 34 pass.
                        if (item.UserCode == "8888" || item.UserCode == "8889")
                        {
                            return null;
                        }
                    }
                    /*通用录入 正开发往来*/
                    if (flag == 0)
                    {
                        // Same F_LineA membership test as flag 0 in the first overload; no row
                        // means the project is out of scope.
                        var v = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineA(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                        if (v == null)
                            return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                    }
                    /*费用录入 正开发费用*/
                    if (flag == 1)
                    {
                        var _expenseLine = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineExpenseC(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                        if (_expenseLine == null)
                            return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                    }
                    /*员工录入 员工收入*/
                    if (flag == 2)
                    {
                        var _incomeEmplyee = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineIncomeC(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                        if (_incomeEmplyee == null)
                            return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                    }
                    /*部门管理权限录入 部门管理*/
                    if (flag == 3)
                    {
                        // Same rewrite-then-run department-scope lookup as flag 3 in the first
                        // overload.
                        var sql = db.Query<string>(@"DECLARE @sql NVARCHAR(500) DECLARE @MangerATypeID VARCHAR(100) 
                                                             SELECT @MangerATypeID=	MangerATypeID 
                                                             FROM 	Sys_LoginUser(NOLOCK)
                                                             WHERE 	eid =@userid
                                                             SET @sql = dbo.F_AType(2,@MangerATypeID,0,0,'')  
                                                             SELECT  REPLACE(@sql,')',' and  AID=@aid)') AS sql  EXEC (@sql)", new { userid = SessionManager.EID }).FirstOrDefault();
                        // Missing statement text skips the department-scope check, the same as in
                        // the first overload.
                        if (sql != null)
                        {
                            var v = db.QueryFirstOrDefault(sql, new { aid = id });
                            if (v == null)
                                return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                        }
                    }
                }
            }
            // Null signals that the id passed.
            return null;
        }
        /// <summary>
        /// 公共验证
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名称</param>
        /// <param name="field">录入字段</param>
        /// <param name="flag">验证模式   0 正常验证 1费用 2员工收入  3部门管理范围</param>
        /// <returns></returns>
        public List<ValidationResult> Validate(IDbContext db,object id, string name, string field, int flag = 0)
        {
            // This overload runs every query on the caller's context and does not dispose it, so
            // the caller owns that context's lifetime. It has no ImportType exemption.
            var validationResults = new List<ValidationResult>();

            if (id != null && Convert.ToInt32(id) > 0)
            {
                var isExists = db.QueryFirstOrDefault<AtypeValidationEntity>(@"SELECT Aid,UserCode,FullName From Ac_Items WHERE AID=@Id AND Sonnum=0 AND Deleted=0", new { id });
                if (isExists == null)
                    return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目！", name), field);
                // Id 34 passes once it has been found in Ac_Items, before any flag scope query
                // runs.
                if (Convert.ToInt32(id) == 34)
                    return null;

                /*通用录入 正开发往来*/
                if (flag == 0)
                {
                    // The scope tests here match the other overloads, but they run on the caller's
                    // context.
                    var v = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineA(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                    if (v == null)
                        return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                }
                /*费用录入 正开发费用*/
                if (flag == 1)
                {
                    var _expenseLine = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineExpenseC(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                    if (_expenseLine == null)
                        return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                }
                /*员工录入 员工收入*/
                if (flag == 2)
                {
                    var _incomeEmplyee = db.QueryFirstOrDefault("SELECT TOP 1 1 FROM F_LineIncomeC(@userid) WHERE AID=@aid", new { userid = SessionManager.EID, aid = id });
                    if (_incomeEmplyee == null)
                        return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                }
                /*部门管理权限录入 部门管理*/
                if (flag == 3)
                {
                    // Flag 3 here also runs on the caller's context, in two round trips: one
                    // builds the statement text and one executes it.
                    var sql = db.Query<string>(@"DECLARE @sql NVARCHAR(500) DECLARE @MangerATypeID VARCHAR(100) 
                                                             SELECT @MangerATypeID=	MangerATypeID 
                                                             FROM 	Sys_LoginUser(NOLOCK)
                                                             WHERE 	eid =@userid
                                                             SET @sql = dbo.F_AType(2,@MangerATypeID,0,0,'')  
                                                             SELECT  REPLACE(@sql,')',' and  AID=@aid)') AS sql  EXEC (@sql)", new { userid = SessionManager.EID }).FirstOrDefault();
                    // Missing statement text skips the department-scope check here too.
                    if (sql != null)
                    {
                        var v = db.QueryFirstOrDefault(sql, new { aid = id });
                        if (v == null)
                            return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目，或者该项目不在您的管辖范围内！", name), field);
                    } 
                }
            }
            // Null signals that the id passed.
            return null;
        }


        /// <summary>
        /// 仅验证ID是否存在
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名称</param>
        /// <param name="field">录入字段</param>
        /// <returns></returns>
        public List<ValidationResult> OnlyValidateStop(object id, string name, string field)
        {
            // Applies only the existence test. No flag and no session user are involved, so this
            // passes any existing, non-deleted item with Sonnum 0, whatever the user's scope.
            var validationResults = new List<ValidationResult>();
            if (id != null && Convert.ToInt32(id) > 0)
            {
                using (var db = _dbConnectionFactory.Create())
                {
                    // Same existence query as the Validate overloads; a missing row produces the
                    // shorter "not a valid project" message without the scope wording.
                    var isExists = db.QueryFirstOrDefault<AtypeValidationEntity>(@"SELECT Aid,UserCode,FullName From Ac_Items WHERE AID=@Id AND Sonnum=0 AND Deleted=0", new { id });
                    if (isExists == null)
                        return validationResults.AddError(string.Format("[ {0} ] 不是一个有效的项目！", name), field);
                    if (Convert.ToInt32(id) == 34)
                        return null;
                }
            }
            // Null ids, ids of 0 or below, and ids found by the query all end here and pass.
            return null;
        }

    }
}
