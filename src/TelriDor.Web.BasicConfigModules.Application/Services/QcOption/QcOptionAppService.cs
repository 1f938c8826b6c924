/*
 * Application service for product quality-inspection plans. It deletes plan rows, saves one plan's
 * detail rows for a comma-separated list of product ids, and copies an existing plan's rows onto
 * other products. Save and copy run inside one database transaction: they read each product's
 * current plan from Bas_PQSolution, let BuilderSaveData group the new rows by plan id into a
 * dictionary, then hand that dictionary and the open context to the domain service before
 * committing. Save can first rewrite the products' inspection type and ratio, and it can refuse
 * products already tied to another plan; copy skips that check. Failures in save and copy are
 * rolled back, logged and reported as an error ResultInfo.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;
using TelriDor.Web.BasicConfigModules.Application.Services.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcOption;
using TelriDor.Web.BasicConfigModules.Domain.Services.QcItem;
using TelriDor.Web.BasicConfigModules.Domain.Services.QcOption;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Text;

namespace TelriDor.Web.BasicConfigModules.Application.Services.QcOption
{
    /// <summary>
    /// 质检方案应用服务类
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class QcOptionAppService : IQcOptionAppService, ITransientDependency
    {
        #region 属性

        /// <summary>
        /// 商品质检方案域服务属性接口
        /// </summary>
        public IQcOptionDomainService qcOptionDomainService { get; }

        /// <summary>
        /// 默认数据库操作接口
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 对象映射
        /// </summary>
        public IGalbeniaObjectMapper mapper { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化质检方案应用服务类
        /// </summary>
        /// <param name="_qcOptionDomainService"></param>
        public QcOptionAppService(IQcOptionDomainService _qcOptionDomainService, IDbContextFactory _dbContextFacotry, IGalbeniaObjectMapper _mapper)
        {
            qcOptionDomainService = _qcOptionDomainService;
            DbContextFacotry = _dbContextFacotry;
            mapper = _mapper;
        }

        #endregion

        #region 成员方法

        #region 基本操作

        /// <summary>
        /// 商品质检方案删除
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ResultInfo DeleteAll(DeleteQcOptionInput data)
        {
            // Only PQSId, PID and PQID of each detail are carried into the delete entity; other
            // fields keep their defaults.
            ResultInfo response = new ResultInfo();
            try
            {
                DeleteQcOptionEntity entity = new DeleteQcOptionEntity();
                entity.Details = data.Details.Select(s => new TB_Bas_QcOption_Entity
                {
                    PQSId = s.PQSId,
                    PID = s.PID,
                    PQID = s.PQID
                }).ToList();
                // An empty detail list returns early without calling the domain service.
                if (entity.Details.Count <= 0)
                {
                    response.Success("删除失败！");
                    return response;
                }
                qcOptionDomainService.Delete(entity);
#pragma warning disable CS0618 // “ResultInfo.Success()”已过时:“除非客户端成功解析响应正文，否则请始终使用 Error 以指示失败。
                response.Success("删除成功！");
#pragma warning restore CS0618 // “ResultInfo.Success()”已过时:“除非客户端成功解析响应正文，否则请始终使用 Error 以指示失败。
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown: the caller gets an error ResultInfo, and the
                // message goes only to the log.
                response.Error("删除失败！");
                this.Logger.Error($"删除失败！{ ex.Message}");
            }
            return response;
        }

        /// <summary>
        /// 保存商品质检方案
        /// </summary>
        /// <param name="dto">数据传输对象</param>
        /// <returns>结果信息：命令返回结果</returns>
        public ResultInfo SaveQcOption(QcOptionInput dto)
        {
            // Invalid input returns code 'ERROR' with the first error message, before any database
            // work.
            if (!dto.IsValid)
                return new ResultInfo("ERROR", dto.Errors.FirstOrDefault()?.ErrorMessage);
            ResultInfo response = new ResultInfo();
            ILookup<string, QcOptionInput> pidLookup = null;
            // The current session's EID is read once and stamped as Creater on every new row.
            var Creater = SessionManager.EID;
            //将数据拆分为多个 方案ID分组数据
            Dictionary<string, 
                System.Collections.Generic.List<TB_Bas_QcOption_Entity>> saveData
                = new Dictionary<string, System.Collections.Generic.List<TB_Bas_QcOption_Entity>>();
            // This Select is deferred, so the template rows are rebuilt each time BuilderSaveData
            // enumerates them, once per product. ShowOrder follows the input row index; PQSId and
            // PID are filled in later.
            var details = dto.Details.Select(s => new TB_Bas_QcOption_Entity
            {
                PQSComment = dto.PQSComment,
                ProcedureID = 0,
                PQID = s.PQID,
                Remarks = s.Remarks,
                Creater = Creater,
                ShowOrder = s.__RowIndex
            });
            //检查用  
            SqlDbParameters dbParameters = new SqlDbParameters();
            // @PIDS carries the raw comma-separated id list, which the SQL splits with
            // dbo.f_split. This one parameter set is shared by the optional update and the lookup
            // query.
            dbParameters.Add("@PIDS", dto.PID, DbType.String);
            using (IDbContext context = DbContextFacotry.Create())
            {
                context.BeginTransaction();
                //修改质检类型
                try
                {
                    // When IsModifyPtype is set, pqtype and pqratio are written to every listed
                    // product first, inside the same transaction. The save then sees them, and a
                    // later failure rolls them back too.
                    if (dto.IsModifyPtype)
                    {
                        dbParameters.Add("@pqtype", dto.pqtype, DbType.Int32);
                        dbParameters.Add("@pqratio", dto.pqratio, DbType.Decimal);
                        context.Execute(" update bas_ptype set pqtype = @pqtype,pqratio = @pqratio where pid in (select a from dbo.f_split(@PIDS,','))"
                            , dbParameters, context.Transaction);
                    }
                    // For the listed products, this reads the plan id each one already has,
                    // together with its name and user code used in conflict tips, keyed by the PID
                    // string. A product with no plan is absent from the lookup.
                    pidLookup = context.Query<QcOptionInput>(@"select distinct pqs.pqsid,p.pid,p.fullname pfullname,p.usercode pusercode from Bas_PQSolution pqs inner join bas_ptype p on p.pid=pqs.pid where p.pid in(select a from dbo.f_split(@PIDS,','))", dbParameters, context.Transaction).ToLookup(s => s.PID);
                    var strTips = BuilderSaveData(dto.PQSID, dto.SkipCheckExists, dto.PID, pidLookup, saveData, details);
                    // A non-empty tip string lists the user codes of products already bound to
                    // another plan. The method then returns code 'QCOPTION_EXISTS' with the
                    // trailing comma trimmed, before the domain save and without Commit or
                    // Rollback, leaving the open transaction to the context's disposal.
                    if (strTips.Length > 0)
                    {
                        return new ResultInfo("QCOPTION_EXISTS", strTips.ToString().TrimEnd(','));
                    }
                    // The domain save receives the grouped rows and the same context, so its
                    // writes join this transaction and commit together with the type update.
                    qcOptionDomainService.SaveQcOption(saveData, context);
                    context.Commit();
#pragma warning disable CS0618 // “ResultInfo.Success()”已过时:“除非客户端成功解析响应正文，否则请始终使用 Error 以指示失败。
                    response.Success("商品质检方案保存成功！");
#pragma warning restore CS0618 // “ResultInfo.Success()”已过时:“除非客户端成功解析响应正文，否则请始终使用 Error 以指示失败。
                }
                catch (Exception ex)
                {
                    // Any failure in the update, lookup, grouping or domain save rolls back
                    // everything done in this transaction.
                    context.Rollback();
                    response.Error("商品质检方案保存失败！");
                    Logger.Error($"商品质检方案保存失败！{ex.Message}");
                }
            }
            return response;
        }

        /// <summary>
        /// 复制质检方案，跳过检查。直接覆盖数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ResultInfo CopyQcOption(QcOptionCopyInput dto)
        {
            if (!dto.IsValid)
                return new ResultInfo("ERROR", dto.Errors.FirstOrDefault()?.ErrorMessage);
            ResultInfo response = new ResultInfo();
            ILookup<string, QcOptionInput> pidLookup = null;
            //将数据拆分为多个 方案ID分组数据
            Dictionary<string, System.Collections.Generic.List<TB_Bas_QcOption_Entity>> saveData
                = new Dictionary<string, System.Collections.Generic.List<TB_Bas_QcOption_Entity>>();
            //检查用  
            SqlDbParameters dbParameters = new SqlDbParameters();
            using (IDbContext context = DbContextFacotry.Create())
            {
                context.BeginTransaction();
                try
                {
                    // The rows to copy are read from the source plan and product (OrgPQSID,
                    // OrgPID) inside the transaction. Each keeps its own comment, remarks, order
                    // and creator through BuilderSaveData.
                    var details = GetQcOptionList(dto, context);
                    dbParameters.Add("@PIDS", dto.PID, DbType.String);
                    pidLookup = context.Query<QcOptionInput>(@"select distinct pqs.pqsid,p.pid,p.fullname pfullname,p.usercode pusercode from Bas_PQSolution pqs inner join bas_ptype p on p.pid=pqs.pid where p.pid in(select a from dbo.f_split(@PIDS,','))", dbParameters, context.Transaction).ToLookup(s => s.PID);
                    // SkipCheckExists is forced to true, so no tips are produced and the returned
                    // builder can be ignored. Products already on a plan receive the copied rows
                    // under that existing plan id.
                    BuilderSaveData(dto.PQSID, true, dto.PID, pidLookup, saveData, details);
                    qcOptionDomainService.SaveQcOption(saveData, context);
                    context.Commit();
#pragma warning disable CS0618 // “ResultInfo.Success()”已过时:“除非客户端成功解析响应正文，否则请始终使用 Error 以指示失败。
                    response.Success("商品质检方案保存成功！");
#pragma warning restore CS0618 // “ResultInfo.Success()”已过时:“除非客户端成功解析响应正文，否则请始终使用 Error 以指示失败。
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    response.Error("商品质检方案保存失败！");
                    Logger.Error($"商品质检方案保存失败！{ex.Message}");
                }
            }
            return response;
        }

        #endregion
        #region Private
        /// <summary>
        /// 构建质检类型
        /// </summary>
        /// <param name="PQSID"></param>
        /// <param name="SkipCheckExists"></param>
        /// <param name="PID"></param>
        /// <param name="pidLookup"></param>
        /// <param name="saveData"></param>
        /// <param name="details"></param>
        /// <returns></returns>
        private StringBuilder BuilderSaveData(string PQSID, bool SkipCheckExists, string PID, 
            ILookup<string, QcOptionInput> pidLookup, Dictionary<string, 
                System.Collections.Generic.List<TB_Bas_QcOption_Entity>> saveData, IEnumerable<TB_Bas_QcOption_Entity> details)
        {
            // Walks each product id in order and either records a conflict or adds one copy of the
            // template rows for it to saveData. Once any conflict is recorded, no later product is
            // added, though products handled earlier stay in saveData; SaveQcOption then drops the
            // whole dictionary.
            var pididArray = PID.Split(',');
            StringBuilder result = new StringBuilder();
            var pqsid = PQSID;
            foreach (var item in pididArray)
            {
                //如果不存在质检方案，重新创建一个Guid
                if (string.IsNullOrWhiteSpace(PQSID))
                {
                    // With no requested plan id, each product gets its own fresh Guid, so products
                    // without a plan end up in separate new plans and any product already on a
                    // plan always conflicts. With a requested id, pqsid stays that id for every
                    // product.
                    pqsid = Guid.NewGuid().ToString();
                }
                //未跳过检查且商品已存在其他质检方案时，记录该商品编号
                if (!SkipCheckExists && pidLookup.Contains(item))
                {
                    // Only the first plan row found is compared. Example: PQSID 'A', PID '5,7',
                    // product 5 without a plan, product 7 on plan 'B': product 5 is added under
                    // 'A', then 7's user code is appended with a comma.
                    var ptype = pidLookup[item].FirstOrDefault();
                    if (pqsid != ptype.PQSID)
                    {
                        result.Append(ptype.PUserCode + ",");
                    }
                }
                // This test is cumulative, not per product: any earlier conflict suppresses every
                // later addition.
                if (result.Length <= 0)
                {
                    //如果存在方检方案，读取存在的方案ID，否则赋值当前的方案ID
                    if (pidLookup.Contains(item))
                    {
                        // A product already on a plan keeps that plan id. Reaching here with an id
                        // different from PQSID requires SkipCheckExists, because otherwise that
                        // case was recorded as a conflict above.
                        var ptype = pidLookup[item].FirstOrDefault();
                        if (!saveData.Keys.Contains(ptype.PQSID))
                        {
                            saveData[ptype.PQSID] = new List<TB_Bas_QcOption_Entity>();
                        }
                        // PID is parsed to int from the lookup key; a non-numeric id throws, and
                        // the callers turn that into a rollback.
                        saveData[ptype.PQSID].AddRange(
                            details.Select(s => new TB_Bas_QcOption_Entity
                            {
                                PQSId = ptype.PQSID,
                                PQSComment = s.PQSComment,
                                PID = int.Parse(ptype.PID),
                                ProcedureID = 0,
                                PQID = s.PQID,
                                Remarks = s.Remarks,
                                ShowOrder = s.ShowOrder,
                                Creater = s.Creater
                            })
                        );
                        // The requested plan id is registered with an empty list, unless a list is
                        // already held under that key, whenever a product's existing plan is
                        // a different one.
                        if (!string.IsNullOrWhiteSpace(PQSID) && ptype.PQSID != PQSID && !saveData.Keys.Contains(PQSID))
                        {
                            saveData[PQSID] = new List<TB_Bas_QcOption_Entity>();
                        }
                    }
                    else
                    {
                        // Products without a plan go under pqsid, which is either the requested id
                        // or the Guid made for this product.
                        if (!saveData.Keys.Contains(pqsid))
                        {
                            saveData[pqsid] = new List<TB_Bas_QcOption_Entity>();
                        }
                        // PID is parsed from the split input piece itself, so an empty piece, for
                        // example after a trailing comma, makes int.Parse throw.
                        saveData[pqsid].AddRange(
                            details.Select(s => new TB_Bas_QcOption_Entity
                            {
                                PQSId = pqsid,
                                PQSComment = s.PQSComment,
                                PID = int.Parse(item),
                                ProcedureID = 0,
                                PQID = s.PQID,
                                Remarks = s.Remarks,
                                ShowOrder = s.ShowOrder,
                                Creater = s.Creater
                            })
                        );
                    }
                }
            }
            // The builder holds user codes, each followed by a comma, or is empty when nothing
            // conflicted.
            return result;
        }
        /// <summary>
        /// 获取复制质检方案数据
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="context">数据库上下文</param>
        /// <returns></returns>
        private IEnumerable<TB_Bas_QcOption_Entity> GetQcOptionList(QcOptionCopyInput dto, IDbContext context)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            // Both ids are passed as strings. If no row matches, details is empty and saveData
            // ends up holding only empty lists.
            dbParameters.Add("@PQSID", dto.OrgPQSID, DbType.String);
            dbParameters.Add("@PID", dto.OrgPID, DbType.String);
            return context.Query<TB_Bas_QcOption_Entity>(@"select * from Bas_PQSolution where PQSID=@PQSID and PID=@PID", dbParameters, context.Transaction);
        }

        /// <summary>
        /// 获取全部 PID
        /// </summary>
        /// <param name="context">数据库上下文</param>
        /// <param name="PID">商品ID，逗号分隔</param>
        /// <returns>数据集：字符串</returns>
        private IEnumerable<int> GetAllPID(IDbContext context, string  PID)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@chvOperatorId", SessionManager.EID, DbType.String);
            parameters.Add("@PIDS", PID, DbType.String);
            return context.Query<int>(@"SELECT T.* FROM(select C.PID from F_ManPTypeInCategoryID(@chvOperatorId,'','')C
                        WHERE C.PID IN(select a.PID from Bas_PType a inner join(
		select p.typeId from Bas_PType p
		inner join dbo.f_split(@PIDS,',') b on p.PID=b.a)c on a.typeId like c.typeId+'%' or c.typeId like a.typeId+'%'))T
                        INNER JOIN Bas_PType P ON T.PID=P.PID
                        WHERE P.sonnum=0", parameters);
        }

        #endregion

        #endregion
    }
}
