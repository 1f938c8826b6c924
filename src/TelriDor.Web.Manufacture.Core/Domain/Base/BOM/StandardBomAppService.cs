/*
 * Serves the standard bill-of-materials screens. It loads a BOM for editing, lists the BOM type
 * tree, saves BOMs, BOM types, material and substitute changes, runs batch delete, audit and
 * reverse audit, and looks up the parent items of an item. Most public methods follow one pattern:
 * create a context from the injected factory, store it in the shared IDbContext property, often
 * begin a transaction, call a stored procedure with SqlDbParameters, then commit and return a
 * response whose Code is "SUCCESS" or "Failure". Verifying procedures report a rejection through a
 * boolean @result output and a @msg text output, and the methods turn that into a Failure
 * response. Query results arrive as DataTable and are mapped to models by ModelConvertHelper, or
 * to HashObject dictionaries by the private converters. Apart from GetBomReverseQuery, which
 * returns null, caught errors are rethrown as a plain System.Exception that carries only the
 * original message, after a rollback where a transaction was begun.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Castle.Core;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Entitys;
using System.Linq;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    /// <summary>
    /// 标准BOM应用服务
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class StandardBomAppService : IStandardBomAppService, ITransientDependency
    {
        /// <summary>
        /// Factory injected through the constructor. Every public method asks it for a new context,
        /// and GetEID uses it for a short-lived context of its own.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Shared handle to the context of the call in progress. Each public method overwrites it
        /// with a newly created context at its start. The using declaration disposes that context
        /// when the method exits, while this property still refers to it, so its value only has
        /// meaning inside the method that set it. Because it is shared instance state, calls on one
        /// instance must not overlap.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// BOM构造参数
        /// </summary>
        /// <param name="dbContextFactory">数据库上下文工厂</param>
        public StandardBomAppService(IDbContextFactory dbContextFactory)
        {
            // Only stores the factory; no context is opened until a method runs.
            DbContextFacotry = dbContextFactory;
        }

        /// <summary>
        /// 标准BOM信息查询
        /// </summary>
        /// <param name="param">入参</param>
        /// <returns>BOM编辑的数据</returns>
        [IgnoreValidation]
        public StandardBomEditModel GetStandarBom(StandardBOMEditPageParams param)
        {
            // The local and the property refer to the same context, so the using declaration
            // disposes it when the method returns, including on the early returns below.
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                // ActiveType 1 gets a blank template without reading the database. Any other value
                // loads the existing BOM by param.BomID, and only 2 also loads its detail lines.
                if(param.ActiveType == 1)
                {
                    return InitStandarBom(param);
                }
                return(ModifyStandarBom(param));
            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                // Callers see only a System.Exception with the original message; the original
                // exception type and stack trace are not kept.
                throw new System.Exception(ex.Message);
            }
        }

        /// <summary>
        /// 新增标准BOM
        /// </summary>
        /// <param name="param">入参</param>
        /// <returns>BOM编辑的数据</returns>
        private StandardBomEditModel InitStandarBom(StandardBOMEditPageParams param)
        {
            // Fixed defaults for a new BOM: empty code, quantity 1, the current time for bill
            // date, bill time and audit time, not audited, and the maker name taken from the
            // session's user name.
            return new StandardBomEditModel
            {
                BomCode = "",
                Qty = 1,
                BillDate = DateTime.Now,
                Auditor = 2,
                AuditorName = "",
                AuditTime = DateTime.Now,
                IfAudit = false,
                BillTime = DateTime.Now,
                MakerName = SessionManager.UserName,
                ReviserName = ""
            };
        }

        /// <summary>
        /// 修改BOM
        /// </summary>
        /// <param name="param">入参</param>
        /// <returns>BOM编辑的数据</returns>
        private StandardBomEditModel ModifyStandarBom(StandardBOMEditPageParams param)
        {
            var bom = new StandardBomEditModel()
            {
                Details = new List<StandardBomEditDetailsModel>()
            };
            // Opens a second context and assigns it to the shared IDbContext property, replacing
            // the one GetStandarBom set; the procedure below runs on this new context.
            using var context = IDbContext = DbContextFacotry.Create();
            try
            {
                var fieldParams = new SqlDbParameters();
                fieldParams.Add($"@activetype", param.ActiveType);
                fieldParams.Add($"@bomid", param.BomID);
                // ds[0] supplies the header row, and ds[1] is read for detail lines only when
                // ActiveType is 2.
                var ds = IDbContext.ExecuteProcedureEx("Web_QueryStandardBOM_EditItem", fieldParams, IDbContext.Transaction);
                // Takes the first converted row. If the header result set is empty, indexing [0]
                // throws, and the catch rethrows that as a plain Exception. The assignment
                // replaces the object built above, so Details afterwards holds whatever the new
                // model holds unless it is set below.
                bom = ModelConvertHelper<StandardBomEditModel>.ConvertToModel(ds[0])[0];
                if(param.ActiveType == 2)
                {
                    bom.Details = ModelConvertHelper<StandardBomEditDetailsModel>.ConvertToModel(ds[1]);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return bom;
        }

        /// <summary>
        /// 获取BOM树
        /// </summary>
        /// <returns></returns>
        [IgnoreValidation]
        public DataTable GetBomTree()
        {
            // Passes -1 as @activetype and returns the raw table without conversion.
            return GetBomTree(new StandardBomPageRequest() { ActiveType=-1});
        }

        /// <summary>
        /// 获取BOM树
        /// </summary>
        /// <param name="request">请求参数</param>
        [IgnoreValidation]
        public object GetBomTreeExt(StandardBomPageRequest request)
        {
            // Turns each row into a HashObject keyed by column name for the client. A null table
            // gives null and an empty table gives an empty list.
            return ConvertIHashObjectList(GetBomTree(request));
        }
    
        /// <summary>
        /// 获取BOM树
        /// </summary>
        /// <param name="request">请求参数</param>
        [IgnoreValidation]
        public DataTable GetBomTree(StandardBomPageRequest request)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            try
            {
                var param = new SqlDbParameters();
                param.Add($"@activetype", request.ActiveType);
                // The procedure receives only @activetype, and no transaction is passed for this
                // read.
                return IDbContext.QueryDataTable("Web_GetBomTypeTree", param, null, null, CommandType.StoredProcedure, isEmptyToNull: true);
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }

        /// <summary>
        /// 新增保存、修改保存
        /// </summary>
        /// <param name="request">请求参数</param>
        public StandardBomEditResponse EditSave(StandardBomEditRequest request)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 添加、修改需要查找匹配编制员工indexID
            if (request.ActiveType == 1)
            {
                // ActiveType 1 (add) looks up the maker ID from MakerName, sets the creation time
                // and resets auditor and reviser to 0. These name lookups run before the
                // transaction starts and through GetEID's own context, so they are not part of the
                // save's transaction.
                request.Maker = GetEID(request.MakerName);
                request.CreateDate = DateTime.Now;
                request.Auditor = 0;
                request.Reviser = 0;
            }
            else if (request.ActiveType == 2)
            {
                // ActiveType 2 (modify) changes only the reviser and the last update time. Any
                // other ActiveType is handled as an audit, stamped with the session employee and
                // the current time.
                request.Reviser = GetEID(request.ReviserName);
                request.LastUpdateTime = DateTime.Now;
            }
            else
            {
                // 审核需要获取当前操作的用户id
                request.Auditor = SessionManager.EID;
                request.AuditTime = DateTime.Now;
            }

            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                // Wraps the single header request in a list so ToTable can build a one-row table
                // shaped like Bas_BomIndex_Entity, sent as @bomIndex. The details become
                // @bomDetail the same way.
                var bomIndex = new List<StandardBomEditRequest>()
                {
                    request
                }.ToTable<Bas_BomIndex_Entity>();
                // request.Details must not be null: it feeds both the detail table and the @pids
                // list below.
                var bomDetail = request.Details.ToTable<Bas_BomDetail_Entity>();
                var pids = request.Details.Select(s => s.PID);
                var param = new SqlDbParameters();
                param.Add($"@activetype", request.ActiveType);
                param.Add($"@originpid", request.OriginPID);
                param.Add($"@pid", request.PID);
                param.Add($"@bomcode", request.BomCode);
                param.Add($"@origincode", request.OriginCode);
                // Detail item IDs are joined with commas for the verifier. Details with PID 12 and
                // 40 send "12,40", and no details send an empty string.
                param.Add($"@pids", string.Join(",", pids));
                // @result and @msg are outputs read after the call; @msg allows up to 1000
                // characters.
                param.Add($"@result", 0, DbType.Boolean, ParameterDirection.Output);
                param.Add($"@msg", 0, DbType.String, ParameterDirection.Output, 1000);
                IDbContext.ExecuteReturnValueProcedure("Web_VerifyStandardBom", param, IDbContext.Transaction);
                var result = param.Get<bool>("@result");
                var msg = param.Get<string>("@msg");
                // A true @result means the verifier rejected the data. The method returns Failure
                // with its message and never calls GP_StandardBOM_EditSave or Commit.
                if (result)
                {
                    return new StandardBomEditResponse
                    {
                        Code = "Failure",
                        Msg = msg
                    };
                }
                var fieldParams = new SqlDbParameters();
                fieldParams.Add($"@activetype", request.ActiveType);
                fieldParams.Add($"@originpid", request.OriginPID);
                fieldParams.Add($"@origincode", request.OriginCode);
                fieldParams.Add($"@bomIndex", bomIndex);
                fieldParams.Add($"@bomDetail", bomDetail);
                // Saves header and details from the two table parameters in the same transaction
                // as the verification, with OriginPID and OriginCode passed alongside them.
                IDbContext.Execute("GP_StandardBOM_EditSave", fieldParams, IDbContext.Transaction, commandType:CommandType.StoredProcedure);
                // Commit is reached only after both procedures succeed; an exception from either
                // one rolls both back.
                IDbContext.Commit();
            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }

            return new StandardBomEditResponse
            {
                Code = "SUCCESS",
                Msg = ""
            };
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="bomIds">请求参数</param>
        [IgnoreValidation]
        public StandardBomPageResponse BatchDeleteBOM(List<int> bomIds)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                var param = new SqlDbParameters();
                // GP_DoStandardBOM serves all three batch actions, chosen by @activetype and
                // @ifaudit: delete sends 1 and 1, audit sends 2 and 1, reverse audit sends 2 and
                // 0.
                param.Add($"@activetype", 1);
                // IDs travel as one comma-separated string, so [3, 7] becomes "3,7" and an empty
                // list sends an empty string.
                param.Add($"@bomids", string.Join(",", bomIds));
                param.Add($"@ifaudit", 1);
                // The session employee is recorded as @auditor for each batch action, delete
                // included.
                param.Add($"@auditor", SessionManager.EID);
                IDbContext.Execute("GP_DoStandardBOM", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                IDbContext.Commit();

            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }
            return new StandardBomPageResponse
            {
                Code = "SUCCESS",
                Msg = ""
            };
        }

        /// <summary>
        /// 批量审核
        /// </summary>
        /// <param name="bomIds">请求参数</param>
        [IgnoreValidation]
        public StandardBomPageResponse BatchAuditBOM(List<int> bomIds)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                var param = new SqlDbParameters();
                // Same call as BatchDeleteBOM except @activetype 2; @ifaudit 1 selects audit.
                param.Add($"@activetype", 2);
                param.Add($"@bomids", string.Join(",", bomIds));
                param.Add($"@ifaudit", 1);
                param.Add($"@auditor", SessionManager.EID);
                IDbContext.Execute("GP_DoStandardBOM", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                IDbContext.Commit();

            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }
            return new StandardBomPageResponse
            {
                Code = "SUCCESS",
                Msg = ""
            };
        }

        /// <summary>
        /// 批量反审
        /// </summary>
        /// <param name="bomIds">请求参数</param>
        [IgnoreValidation]
        public StandardBomPageResponse BatchReverseAuditBOM(List<int> bomIds)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                var param = new SqlDbParameters();
                param.Add($"@activetype", 2);
                param.Add($"@bomids", string.Join(",", bomIds));
                // Differs from BatchAuditBOM only in @ifaudit 0.
                param.Add($"@ifaudit", 0);
                param.Add($"@auditor", SessionManager.EID);
                IDbContext.Execute("GP_DoStandardBOM", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                IDbContext.Commit();

            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }
            return new StandardBomPageResponse
            {
                Code = "SUCCESS",
                Msg = ""
            };
        }

        /// <summary>
        /// 新增保存、修改保存Bom类型
        /// </summary>
        /// <param name="request">请求参数</param>
        [IgnoreValidation]
        public StandardBomTypeResponse EditSave(StandardBomTypeRequest request)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                var param = new SqlDbParameters();
                // Add and modify share GP_DoBomType, and the operation is chosen only by
                // request.ActiveType. DeleteStandardBomType makes the same call, so the caller's
                // ActiveType alone separates them.
                param.Add($"@activetype", request.ActiveType);
                param.Add($"@typeId", request.TypeID);
                param.Add($"@fullName", request.FullName);
                param.Add($"@result", 0, DbType.Boolean, ParameterDirection.Output);
                param.Add($"@msg", 0, DbType.String, ParameterDirection.Output, 1000);
                IDbContext.Execute("GP_DoBomType", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                var add = param.Get<bool>("@result");
                var msg = param.Get<string>("@msg");
                // A true @result, held in add, signals rejection: the method returns Failure with
                // @msg before Commit.
                if (add)
                {
                    return new StandardBomTypeResponse
                    {
                        Code = "Failure",
                        Msg = msg
                    };
                }
                IDbContext.Commit();

            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }

            return new StandardBomTypeResponse
            {
                Code = "SUCCESS",
                Msg = ""
            };
        }

        /// <summary>
        /// 删除标准BOM类型
        /// </summary>
        /// <param name="request">请求参数</param>
        [IgnoreValidation]
        public StandardBomTypeResponse DeleteStandardBomType(StandardBomTypeRequest request)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                var param = new SqlDbParameters();
                // Whether this deletes depends on the ActiveType the caller sets. The procedure,
                // parameters and Failure handling match the BOM type EditSave.
                param.Add($"@activetype", request.ActiveType);
                param.Add($"@typeId", request.TypeID);
                param.Add($"@fullName", request.FullName);
                param.Add($"@result", 0, DbType.Boolean, ParameterDirection.Output);
                param.Add($"@msg", 0, DbType.String, ParameterDirection.Output, 1000);
                IDbContext.Execute("GP_DoBomType", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                var add = param.Get<bool>("@result");
                var msg = param.Get<string>("@msg");
                if (add)
                {
                    return new StandardBomTypeResponse
                    {
                        Code = "Failure",
                        Msg = msg
                    };
                }
                IDbContext.Commit();

            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }
            return new StandardBomTypeResponse
            {
                Code = "SUCCESS",
                Msg = ""
            };
        }
      
        /// <summary>
        /// 查询BOM反查父级物品
        /// </summary>
        /// <param name="pid">物品id</param>
        [IgnoreValidation]
        public object GetBomReverseQuery(int pid)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            try
            {
                // Starts empty and is returned empty when no item has the given PID.
                var result = new HashObject();
                var param = new SqlDbParameters();
                param.Add($"@pid", pid);
                // Left joins keep items that have no unit or appear in no BOM, and ISNULL turns
                // the missing BomID and ParPID into 0. When the item appears in several BOM detail
                // rows, TOP 1 without ORDER BY returns one of them, with no defined choice among
                // them.
                var sql = $@"select top 1 ISNULL(d.BomID,0)BomID , p.PID,p.UserCode,p.FullName PFName, p.[Standard],p.[Type] ModelType, u.FullName UnitFullName, ISNULL( d.ParPID,0)ParPID
from dbo.Bas_PType p
left join dbo.Bas_PType_Unit u on u.[UId]= p.BaseUnitId
left join dbo.Bas_BomDetail d  on p.PID=d.PID
where p.PID = @pid ;";
                var entitys = IDbContext.SelectFirstRow(sql, param, IDbContext.Transaction);
                IDbContext.QueryFirstOrDefault<StandardBOMReverseQueryEntity>(sql, param, IDbContext.Transaction);
                if (entitys != null)
                {
                    // Copies the eight columns under lower-case keys. bomid and parpid are never
                    // null because of ISNULL in the query.
                    result["bomid"] = entitys.GetValue<int>("bomid");
                    result["pid"] = entitys.GetValue<int>("pid");
                    result["usercode"] = entitys.GetValue<string>("usercode");
                    result["pfname"] = entitys.GetValue<string>("pfname");
                    result["standard"] = entitys.GetValue<string>("standard");
                    result["modeltype"] = entitys.GetValue<string>("modeltype");
                    result["unitfullname"] = entitys.GetValue<string>("unitfullname");
                    result["parpid"] =entitys.GetValue<int>("parpid");
                }
                return result;
            }
            catch (Exception)
            {
                // Any failure is swallowed and reported as null instead of being rethrown.
                return null;
            }
        }

        /// <summary>
        /// 标准BOM反查父级物品
        /// </summary>
        /// <param name="param">入参</param>
        [IgnoreValidation]
        public DataTable GetStandardBomReverseQuery(StandardBOMReverseQueryParams param)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            try
            {
                var fieldParams = new SqlDbParameters();
                fieldParams.Add($"@activetype", param.ActiveType);
                fieldParams.Add($"@bomid", param.BomID);
                fieldParams.Add($"@pid", param.PID);
                // Rows come from Web_QueryStandardBomPtype, filtered by ActiveType, BomID and PID;
                // no transaction has been begun in this method.
                return IDbContext.QueryDataTable("Web_QueryStandardBomPtype", fieldParams, IDbContext.Transaction, null, CommandType.StoredProcedure, isEmptyToNull: true);
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }

        }

        /// <summary>
        /// 标准BOM物料编辑保存
        /// </summary>
        /// <param name="request">请求参数</param>
        [IgnoreValidation]
        public StandardBomMaterialsEditResponse EditSave(StandardBomMaterialsEditRequest request)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                var param = new SqlDbParameters();
                // The listed BOMs go as one comma-separated string, together with PID, NewPID,
                // quantity, loss rate and required quantity. One procedure call in one transaction
                // handles every listed BOM.
                param.Add($"@bomids", string.Join(",", request.BomIds));
                param.Add($"@pid", request.PID);
                param.Add($"@newpid", request.NewPID);
                param.Add($"@qty", request.Qty);
                param.Add($"@lossrate", request.LossRate);
                param.Add($"@requireqty", request.RequireQty);
                IDbContext.Execute("GP_DoBomMaterials_EditSave", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                IDbContext.Commit();

            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }
            return new StandardBomMaterialsEditResponse
            {
                Code = "SUCCESS",
                Msg = ""
            };
        }

        /// <summary>
        /// 标准BOM替代料编辑保存
        /// </summary>
        /// <param name="request">请求参数</param>
        [IgnoreValidation]
        public SubstituteMaterialsEditResponse EditSave(SubstituteMaterialsEditRequest request)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                var param = new SqlDbParameters();
                param.Add($"@bomids", request.BomIDs.Length < 0 ? "": string.Join(",", request.BomIDs));
                // The old and new substitute item IDs, the substitute and original quantities and
                // the proportion go to a single procedure call covering all listed BOMs.
                param.Add($"@substitutepid", request.SubstitutePID);
                param.Add($"@newsubstitutepid", request.NewSubstitutePID);
                param.Add($"@substituteqty", request.SubstituteQty);
                param.Add($"@originalqty", request.OriginalQty);
                param.Add($"@substituteproportion", request.SubstituteProportion);
                IDbContext.Execute("GP_DoBomSubstitute_EditSave", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                // Commits only after the procedure returns; an exception rolls back every listed
                // BOM together.
                IDbContext.Commit();

            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }
            return new SubstituteMaterialsEditResponse
            {
                Code = "SUCCESS",
                Msg = ""
            };
        }

        /// <summary>
        /// 根据类型编号查询BOM类型
        /// </summary>
        /// <param name="typeid">类型编号</param>
        public object GetStandardBomTypeItem(string typeid)
        {
            using var context = IDbContext = DbContextFacotry.Create();
            // 开启事务
            IDbContext.BeginTransaction();
            try
            {
                var result = new HashObject();
                var param = new SqlDbParameters();
                param.Add($"@typeid", typeid);
                // Matches on the TypeID text; when no row matches, an empty HashObject is
                // returned.
                var entity = IDbContext.SelectFirstRow("select * from dbo.bas_bomtype where typeid=@typeid ", param, IDbContext.Transaction);
                if (entity != null)
                {
                    // Only bomtypeid, typeid and fullname are copied, under lower-case keys.
                    result["bomtypeid"] = entity.GetValue<int>("bomtypeid");
                    result["typeid"] = entity.GetValue<string>("typeid");
                    result["fullname"] = entity.GetValue<string>("fullname");
                }
                return result;
            }
            catch (Exception ex)
            {
                IDbContext.Rollback();
                throw new System.Exception(ex.Message);
            }

        }

        /// <summary>
        /// 泛型实体类转DataTable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        private DataTable ModelToDataTable<T>(T items)
        {

            DataTable dt = new DataTable(typeof(T).Name);
            //取出 T 中的所有公共属性的属性信息集合       
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            //添加列头
            foreach (PropertyInfo pi in properties)
            {
                //获取属性类型       
                Type coltype = GetCoreType(pi.PropertyType);
                //添加该属性的列名                 
                dt.Columns.Add(pi.Name, coltype);
            }
            //添加每行数据
            var value = new object[properties.Length];
            for (int i = 0; i < properties.Length; i++)
            {
                value[i] = properties[i].GetValue(items, null);
            }
            dt.Rows.Add(value);

            return dt;
        }

        /// <summary>
        /// 泛型实体类转DataTable公共方法
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static Type GetCoreType(Type t)
        {
            if (t != null && IsNullable(t))
            {
                if (!t.IsValueType)
                {
                    return t;
                }
                else
                {
                    return Nullable.GetUnderlyingType(t);
                }
            }
            else
            {
                return t;
            }
        }

        /// <summary>
        /// 泛型实体类转DataTable公共方法
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static bool IsNullable(Type t)
        {
            return !t.IsValueType || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>));
        }

        /// <summary>
        /// 根据名称查询匹配的员工ID
        /// </summary>
        /// <param name="fullname">员工名称</param>
        private int GetEID(string fullname)
        {
            using var context = DbContextFacotry.Create();
            // Needs an exact FullName match, and TOP 1 picks one employee when several share a
            // name. It uses its own context, so it neither replaces IDbContext nor runs inside its
            // transaction.
            var row = context.QueryFirstOrDefault("SELECT TOP 1 EID,FullName FROM Bas_Employee WHERE FullName = @fullname", new { fullname });
            // When no employee matches, the session's employee ID is used, so a blank or unknown
            // name credits the current user.
            return row != null ? Convert.ToInt32(row.EID) : SessionManager.EID;
        }

        /// <summary>
        /// DataTable转IHashObjectList
        /// </summary>
        /// <param name="table"></param>
        private static IHashObjectList ConvertIHashObjectList(DataTable table)
        {
            // A null table gives null, unlike an empty table, which gives an empty list.
            if (table == null)
                return null;

            var list = new HashObjectList();

            if (table == null || table.Rows == null || table.Rows.Count == 0)
                return list;

            // Rows are converted in order. ConvertIHashObject returns null only for a null row,
            // which is skipped.
            for (int i = 0; i < table.Rows.Count; i++)
            {
                var obj = ConvertIHashObject(table.Rows[i]);
                if (obj != null)
                    list.Add(obj);
            }

            return list;
        }

        /// <summary>
        /// DataRow转IHashObject
        /// </summary>
        /// <param name="row"></param>
        private static IHashObject ConvertIHashObject(DataRow row)
        {
            if (row == null)
                return null;

            var obj = new HashObject();

            // i tracks the column index alongside ItemArray, whose values are in column order, so
            // each value is stored under its own column's name. DBNull values are stored as they
            // are.
            int i = 0;

            foreach (var item in row.ItemArray)
            {
                var key = row.Table.Columns[i].ColumnName;
                obj.Add(key, item);

                i++;
            }

            return obj;
        }

        /// <summary>
        /// DataTable 转换 T类型
        /// </summary> 
        public class ModelConvertHelper<T> where T : new()
        {
            /// <summary>
            /// Builds one T per row by matching public property names to column names. Properties
            /// with no matching column or no setter keep the value that new T() gave them. An empty
            /// table returns an empty list.
            /// </summary>
            public static List<T> ConvertToModel(DataTable dt)
            {
                var list = new List<T>();   // 定义集合  

                string tempName = "";
                foreach (DataRow dr in dt.Rows)
                {

                    T t = new T();    // 实例化T类型   

                    PropertyInfo[] propertys = t.GetType().GetProperties();   // 获得此模型的公共属性 
                    foreach (PropertyInfo pi in propertys)
                    {
                        tempName = pi.Name;     // 检查DataTable是否包含此列   
                        if (dt.Columns.Contains(tempName) && pi.CanWrite)
                        {
                            object value = dr[tempName]; // 取值   
                            // DBNull leaves the property at its default instead of assigning a
                            // value.
                            if (value != DBNull.Value)   // 如果非空，则赋给对象的属性    
                            {
                                // Convert.ChangeType converts the column value to the property's
                                // type using the current culture. A value that cannot be converted
                                // throws, which in ModifyStandarBom surfaces as the rethrown
                                // Exception.
                                pi.SetValue(t, Convert.ChangeType(value, pi.PropertyType, System.Globalization.CultureInfo.CurrentCulture), null);
                            }
                        }
                    }
                    list.Add(t);
                }
                return list;
            }
        }
    }
}
