/*
 * Serves as the application layer for bills of materials (BOMs), mostly passing queries and
 * commands straight to the injected domain service. Save and the BOM type save map input DTOs to
 * entities with AutoMapper before the domain call, and domain results are wrapped in
 * BillResultOutput or in anonymous result objects. The batch methods split comma-separated id
 * lists, check each BOM or material against business rules, and append per-item messages to the
 * shared ErrorMsg list. The two batch detail methods run all their domain calls and the operation
 * log inside one transaction from a factory resolved through the IoC container, and roll it back
 * on any exception.
 */
namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Galbenia.Dependency;

    using Castle.Core;

    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.BusinessLog;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
    using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
    using TelriDor.Web.Logger.BomOperateLog;
    using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
    using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto;
    using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
    using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;

    using AutoMapper;

    using DbConnection;

    using JalviTec.ORM;
    using TelriDor.Web.BillPublicService.UserDefine.Dto;
    using TelriDor.Web.BillPublicService.UserDefine.Entity;
    using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM;
    using static TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM.BomTemplate;

    /// <summary>
    /// BOM应用服务
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class BomAppService : IBomAppService, ITransientDependency
    {
        /// <summary>
        /// Used only by BomBatchEditMaterials, which increments it but never resets it, so the
        /// count carries over between calls on the same instance.
        /// </summary>
        private int _errorCount;

        private readonly IBomDomainService _domainService;
        /// <summary>
        /// Shared by all three batch methods, which append to it and hand the list itself back as
        /// MsgDetail; nothing here clears it, so messages from earlier calls on the same instance
        /// remain.
        /// </summary>
        private List<string> ErrorMsg { get; set; } = new List<string>();
        /// <summary>
        /// 属性空值处理  注意使用前重新new
        /// </summary>
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BomAppService(IBomDomainService domainService)
        {
            _domainService = domainService;
        }

        /// <summary>
        /// 返回单据处理结果
        /// </summary>
        /// <param name="type">处理结果</param>
        /// <param name="msg">处理消息</param>
        /// <returns></returns>
        private object ThrowBillResultOutput(MsgType type, string msg)
        {
            // Returns an anonymous object that carries only the result type and message, for
            // callers whose return type is object.
            return new
            {
                Type = type,
                Msg = msg
            };
        }

        /// <summary>
        /// 单据处理反馈结果
        /// </summary>
        /// <param name="type"></param>
        /// <param name="msg"></param>
        /// <param name="msgs"></param>
        /// <param name="susbomCodes"></param>
        /// <param name="susIds"></param>
        private object ThrowBillResultOutput(MsgType type, string msg, List<string> msgs, List<string> susbomCodes = null, List<int> susIds = null)
        {
            // Null success lists are replaced with empty ones, so SuccessBomCodes and SuccessIds
            // are never null in the returned object.
            return new
            {
                Type = type,
                Msg = msg,
                MsgDetail = msgs,
                SuccessBomCodes = susbomCodes ?? new System.Collections.Generic.List<string>(),
                SuccessIds = susIds ?? new System.Collections.Generic.List<int>()
            };
        }

        #region query

        /// <summary>
        /// 获得物料类型
        /// </summary>
        /// <param name="showAll">true 代表显示所有</param>
        /// <param name="showUnclassified">true 代表显示未分类</param>
        /// <returns></returns>
        public DataTable GetBomType(bool showAll = true, bool showUnclassified = true)
        {
            return _domainService.GetBomType(showAll, showUnclassified);
        }

        /// <summary>
        /// 获取物料的BOM树结构
        /// </summary>
        /// <param name="pid">产品ID</param>
        public DataTable GetBomTreeByPid(int pid)
        {
            return _domainService.GetBomTreeByPid(pid);
        }

        /// <summary>
        /// 获得产成品信息
        /// </summary>
        /// <param name="pid">物料Id</param>
        /// <returns></returns>
        public BomDetailsInfo GetProductInfo(int pid)
        {
            return _domainService.GetProductInfo(pid);
        }

        /// <summary>
        /// 加载BOM
        /// </summary>
        public BomIndexOutPutDto Load(int bomId)
        {
            return _domainService.Load(bomId);
        }

        public List<BomIndexInfoDto> BacthBomPrint(PidDto PIds, IDbContext db)
        {
            return _domainService.BacthBomPrint(PIds, db);
        }

        /// <summary>
        /// 加载日志BOM
        /// </summary>
        public BomIndexOutPutDto LoadLogBom(int logId)
        {
            return _domainService.LoadLogBom(logId);
        }
        #endregion

        #region command

        public BillResultOutput Save(BomIndexInPutDto inPut)
        {
            // ValueHandler is optional; when it is set, it processes the input before mapping, so
            // the entity is built from the handled values.
            if (ValueHandler != null)
            {
                ValueHandler.HandleObject(inPut);
            }

            // Each nested DTO-to-entity pair has to be registered here: details, range loss, side
            // products, procedures and user-defined index and detail rows. Otherwise those nested
            // members of the input would not map onto the entity.
            var entity = inPut.MapTo<BomIndexInPutDto, BomIndexEntity>(expression =>
            {
                expression.CreateMap<BomIndexInPutDto, BomIndexEntity>();
                expression.CreateMap<BomDetailInPutDto, BomDetailEntity>();
                expression.CreateMap<BomDetailRangeLossInPutDto, DetailRange>();

                expression.CreateMap<BomSideProductInPutDto, BomSideProductEntity>();
                expression.CreateMap<BomProcedureInPutDto, BomProcedureEntity>();
                expression.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                expression.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
            });

            return new BillResultOutput(_domainService.Save(entity));
        }

        [IgnoreValidation]
        public BillResultOutput Delete(string bomIds)
        {
            var billHandleResult = _domainService.Delete(bomIds);

            // The domain service signals failure with null, which becomes a failed result with a
            // fixed message.
            if (billHandleResult == null)
            {
                return BillResultOutput.Failed("删除BOM失败！");
            }

            return new BillResultOutput(billHandleResult);
        }

        [IgnoreValidation]
        public BillResultOutput AuditOrReverseAudit(string bomIds, int status)
        {
            var billHandleResult = _domainService.AuditOrReverseAudit(bomIds, status);
            if (billHandleResult == null)
            {
                // A status of 0 picks the reverse-audit message; any other value picks the audit
                // message.
                return BillResultOutput.Failed(status == 0 ? "反审核BOM失败！" : "审核BOM失败！");
            }
            // MetaData is forced to 0 on every successful audit or reverse audit before the result
            // is wrapped.
            billHandleResult.MetaData = 0;

            return new BillResultOutput(billHandleResult);
        }

        /// <summary>
        /// 批量修改BOM原物料
        /// </summary>
        /// <param name="input">批量修改BOM原物料Dto</param>
        /// <param name="userId">当前用户Id</param>
        /// <returns></returns>
        public object BomBatchEditMaterials(BatchEditMaterialsInput input, int userId)
        {
            // An empty or non-numeric entry, such as the middle item of "3,,5", makes int.Parse
            // throw inside the loop. By then the BOMs that came before it have already been
            // edited.
            string[] bomIds = input.BomIds.Split(',');

            // Looked up once for the new material; a null result means the new material has no
            // BOM, and then the parent check below is skipped.
            var productBom = _domainService.GetBomByPid(input.NewPId);

            foreach (var t in bomIds)
            {
                int bomId = int.Parse(t);

                var bom = _domainService.Load(bomId);

                // Checks run in order: the old material must be in the BOM, the new material must
                // not be one of its side products, and then the parent relation is checked; the
                // first failing check records a message and skips the BOM.
                if (bom.Detail.All(a => a.Pid != input.PId))
                {
                    _errorCount++;
                    ErrorMsg.Add(string.Format("BOM编号【{0}】中不存在此原物料,已跳过修改！", bom.BomCode));
                }
                else if (bom.SideProducts.Any(a => a.Pid == input.NewPId))
                {
                    _errorCount++;
                    ErrorMsg.Add(string.Format("BOM编号【{0}】,现物料与副产成品相同，不能修改，请确认后重试！", bom.BomCode));
                }
                else if (productBom == null)
                {
                    // The same input object is reused for every BOM, with BomId overwritten before
                    // each domain call.
                    input.BomId = bomId;
                    _domainService.BomBatchEditMaterials(input, userId);
                }
                else if (_domainService.GetBomListByPid(input.NewPId).Count(a => a.Pid == bom.Pid) > 0)
                {
                    _errorCount++;
                    ErrorMsg.Add(string.Format("BOM编号【{0}】,现物料与其(上级产成品)相同，不能修改，请确认后重试！", bom.BomCode));
                }
                else
                {
                    input.BomId = bomId;
                    _domainService.BomBatchEditMaterials(input, userId);
                }
            }

            if ( _errorCount == 0 )
            {
                return this.ThrowBillResultOutput(MsgType.WithOk, $@"已有{bomIds.Length}张BOM修改成功！");
            }
            // Example: ids "1,2,3" with one rejected BOM gives "已有2张…，1张…". The type stays WithOk
            // even when some BOMs fail.
            return this.ThrowBillResultOutput(MsgType.WithOk, $@"已有{bomIds.Length - _errorCount}张BOM修改成功，{_errorCount}张BOM未修改成功，请确认后重试！", ErrorMsg);
        }

        /// <summary>
        /// 根据物料编码查询物料信息
        /// </summary>
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            return _domainService.QueryPtypeInfo(pid);
        }
        #endregion


        #region Bom 类别

        /// <summary>
        ///  BOM 类别加载
        /// </summary>
        public BomTypeOutPUtDto LoadBomType(int bomTypeId)
        {
            return _domainService.LoadBomType(bomTypeId);
        }

        /// <summary>
        ///  BOM 类别保存
        /// </summary>
        public BillResultOutput SaveBomType(BomTypeInputDto input)
        {

            var entity = input.MapTo<BomTypeInputDto, BomTypeEntity>();

            return new BillResultOutput(input.Type == 0 ? _domainService.SaveBomType(entity) : _domainService.UpdateBomType(entity));
        }

        /// <summary>
        ///  BOM 类别删除
        /// </summary>
        public BillResultOutput DeleteBomType(int bomTypeId)
        {
            var billHandleResult = _domainService.DeleteBomType(bomTypeId);

            if (billHandleResult == null)
            {
                return BillResultOutput.Failed("删除类别失败");
            }
            return new BillResultOutput(billHandleResult);
        }

        #endregion

        /// <summary>
        /// 获取单号最大值
        /// </summary>
        /// <returns></returns>
        public string GetMaxUsercode()
        {
            return _domainService.GetMaxUsercode();
        }

        /// <summary>
        /// 获取上一张单或者下一张单的单据数据
        /// </summary>
        /// <param name="bomId">BOMID bomId不能为零,如果为零取最大的billId</param>            
        /// <param name="flag">1:加载上一张单 2:下一张单 3:最新一张单</param>
        /// <returns></returns>
        public DataTable GetLastOrNextBillInfo(int bomId, int flag, object pageparams)
        {
            return _domainService.GetLastOrNextBillInfo(bomId, flag, pageparams);
        }

        /// <summary>
        /// 批量新增BOM物料列表
        /// </summary>
        /// <param name="input">批量新增BOM物料列表Dto</param>
        /// <param name="userId">当前用户Id</param>
        /// <returns></returns>
        public object BatchInsertBomDetail(BatchBomMaterialsAddInput input, int userId)
        {
            var errorCount = 0;
            var susIds = new List<int>();

            // Parsed with int.Parse, so an empty or non-numeric entry throws before the
            // transaction starts.
            var bomIds = input.Ids.Split(',').Select(a => int.Parse(a)).ToList();

            // Uses a local mapper that knows only detail rows and their range loss entries, the
            // only types inside input.Datas.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<BomDetailInPutDto, BomDetailEntity>();
                cfg.CreateMap<BomDetailRangeLossInPutDto, DetailRange>();
            });
            var mapper = config.CreateMapper();
            // Mapped once, and the same entity instances are reused for every BOM; the fields set
            // further down are overwritten per BOM before each insert call.
            var detailsIn = mapper.Map<List<BomDetailEntity>>(input.Datas);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    db.BeginTransaction();

                    // As used below, each tuple holds the BOM id (Item1), its product id (Item2),
                    // its last show order (Item3), its BOM code (Item4) and its comma-separated
                    // side product ids (Item5, may be null).
                    var boms = _domainService.GetBomProductByIds(bomIds, db);

                    foreach (var bomId in bomIds)
                    {
                        var bom = boms.FirstOrDefault(a => a.Item1 == bomId);

                        // A requested id with no product row counts as a failed BOM and is
                        // skipped.
                        if (bom == null)
                        {
                            errorCount++;
                            ErrorMsg.Add(string.Format("BOM编号【{0}】中不存在BOM产成品信息,请刷新后新增！", bomId));
                            continue;
                        }

                        var inDetailsFilter = new List<BomDetailEntity>();
                        // New rows continue the numbering: with Item3 = 5 and two accepted
                        // materials, the ShowOrder values are 6 and 7.
                        var lastIndex = bom.Item3;
                        foreach (var t in detailsIn)
                        {
                            if (bom.Item5 != null)
                            {
                                //过滤已存在物料中的副产品
                                if (bom.Item5.Split(',').ToList().Contains(t.PId.ToString()))
                                {
                                    ErrorMsg.Add(string.Format("BOM编号【{0}】,现物料【{1}】已存在相同副产品，已跳过新增！", bom.Item4, t.FullName));
                                    continue;
                                }
                            }
                            //过滤重复BOM(自己使用自己)
                            if (t.PId == bom.Item2)
                            {
                                ErrorMsg.Add(string.Format("BOM编号【{0}】,现物料【{1}】与其产成品相同，已跳过新增！", bom.Item4, t.FullName));
                                continue;
                            }
                            //所有的物料条件通过后，判断是否存在重复BOM使用
                            if (_domainService.CheckRepeat(bomId, t.PId, bom.Item2, db))
                            {
                                ErrorMsg.Add(string.Format("BOM编号【{0}】,现物料【{1}】与其产成品形成了循环调用，已跳过新增！", bom.Item4, t.FullName));
                                continue;
                            }
                            t.BomId = bomId;
                            t.ParPId = bom.Item2;
                            t.PIdBomId = bomId;
                            t.ShowOrder = ++lastIndex;
                            inDetailsFilter.Add(t);
                        }

                        // A BOM whose materials were all skipped counts as a failure, and the
                        // messages for the skipped materials are already in ErrorMsg.
                        if (inDetailsFilter.Any())
                        {
                            _domainService.BatchInsertBomDetail(inDetailsFilter, userId, db);

                            susIds.Add(bomId);
                        }
                        else
                        {
                            errorCount++;
                        }
                    }
                    // Only BOMs that actually received rows are logged, and the log is written in
                    // the same transaction, so it commits or rolls back together with the inserts.
                    if (susIds.Any())
                    {
                        BomOperationLogHandler.RecordBillOperationLog(susIds, 0, BomOperationType.AddMaterial, db);
                    }

                    db.Commit();

                }
                catch
                {
                    // Any exception undoes the inserts for all BOMs, and the error result carries
                    // no message details.
                    db.Rollback();
                    return this.ThrowBillResultOutput(MsgType.WithError, $@"批量新增错误！请稍后重试！");
                }

                if ( errorCount == 0 )
                {
                    // ErrorMsg is still returned on full success, because individual materials may
                    // have been skipped even when every BOM got at least one row.
                    return this.ThrowBillResultOutput(MsgType.WithOk, $@"已有{bomIds.Count}张BOM新增物料成功！", ErrorMsg);
                }
                return this.ThrowBillResultOutput(MsgType.WithOk, $@"已有{bomIds.Count - errorCount}张BOM新增物料成功，{errorCount}张BOM未新增物料成功，请确认后重试！", ErrorMsg);

            }
        }

        /// <summary>
        /// 批量删除BOM列表
        /// </summary>
        /// <param name="input">BOM列表</param>
        /// <param name="userId">当前用户Id</param>
        /// <returns></returns>
        public object BatchDeleteBomDetail(BatchBomMaterialsDelInput input, int userId)
        {
            var bomDetailIds = input.Ids.Split(',').Select(a => int.Parse(a)).ToList();//BOM子表Ids
            var bomIds = input.BomIds.Split(',').Select(a => int.Parse(a)).ToList();//BOMIds

            if (!bomDetailIds.Any() || !bomIds.Any())
            {
                return this.ThrowBillResultOutput(MsgType.WithError, "请传入正确的参数信息");
            }

            var successPCodes = new List<string>();
            var susIds = new List<int>();
            var susBomIds = new List<int>();

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    db.BeginTransaction();

                    var boms = _domainService.GetBomProductByIds(bomIds, db);//获取BOM原料信息

                    foreach (var bomId in bomIds)
                    {
                        // Every detail id is tried against every BOM. A result of -1 means the
                        // detail is not in that BOM, -2 means the delete would leave the BOM with
                        // no materials, and any other value counts as a deletion.
                        foreach (var bomDetailId in bomDetailIds)
                        {
                            var x = _domainService.BatchDeleteBomDetail(bomDetailId, bomId, userId, db);

                            if (x == -1)
                            {
                                // The lookup assumes every bomId came back from
                                // GetBomProductByIds; otherwise the null access throws, lands in
                                // the catch and rolls back everything.
                                ErrorMsg.Add(string.Format("BOM编号【{0}】中不存在删除物料,已跳过修改！", boms.FirstOrDefault(a => a.Item1 == bomId).Item4));
                                continue;
                            }

                            if (x == -2)
                            {
                                ErrorMsg.Add(string.Format("BOM编号【{0}】，删除后无物料，不能删除，请确认后重试！", boms.FirstOrDefault(a => a.Item1 == bomId).Item4));
                                continue;
                            }

                            successPCodes.Add(boms.FirstOrDefault(a => a.Item1 == bomId).Item4);
                            susIds.Add(bomDetailId);
                            susBomIds.Add(bomId);
                        }
                    }
                    // A BOM can lose several details, so its id is de-duplicated here and the
                    // operation log gets one entry per BOM.
                    susBomIds = susBomIds.Distinct().ToList();
                    BomOperationLogHandler.RecordBillOperationLog(susBomIds, 0, BomOperationType.DelMaterial, db);

                    db.Commit();
                }
                catch
                {
                    db.Rollback();
                    return this.ThrowBillResultOutput(MsgType.WithError, $@"批量删除错误！请稍后重试！");
                }
            }
            // Example: three BOM ids with deletions in two of them gives "已有2张…，1张…".
            // SuccessBomCodes has one code per deleted detail, so codes can repeat, and SuccessIds
            // holds detail ids, not BOM ids.
            return this.ThrowBillResultOutput(MsgType.WithOk, $@"已有{susBomIds.Count}张BOM删除物料成功，{bomIds.Count - susBomIds.Count}张BOM未删除物料成功，请确认后重试！", ErrorMsg, successPCodes, susIds);

        }

    }
}
