/*
 * Exposes order BOM operations (loading, BOM tree queries, saving, deleting, auditing, code checks
 * and existence checks on related bills) by passing each call to the injected domain service. Most
 * methods return the domain result unchanged. Save, Delete and AuditOrReverseAudit do extra work:
 * Save prepares and maps the input DTO into an entity, and the other two turn a null domain result
 * into a failed BillResultOutput. Calls go through the parameter validation interceptor declared
 * on the class.
 */
using System.Collections.Generic;

using Galbenia.Dependency;
using Galbenia.AutoMappers;
using Castle.Core;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom;
using System.Data;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom.Entity;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.OutDto;
using TelriDor.Web.Core;
using Galbenia;
using TelriDor.Web.Caches;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;

namespace TelriDor.Web.Manufacture.Core.Application.Base.OrderBom
{
    /// <summary>
    /// The interceptor wraps calls on this service; Delete, AuditOrReverseAudit and
    /// CheckOrderBomCode carry IgnoreValidation, so they are marked to be left out of its parameter
    /// validation.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class OrderBomAppService : IOrderBomAppService, ITransientDependency
    {
        /// <summary>
        /// Every method hands its work to this domain service, which is set once by constructor
        /// injection.
        /// </summary>
        private readonly IOrderBomDomainService _domainService;

        public TelriDor.ILogger Logger { get; } = IocInstance.Log;

        public OrderBomAppService(IOrderBomDomainService domainService)
        {
            _domainService = domainService;
        }

        /// <summary>
        /// Set through a public setter rather than the constructor, so it may be null; only Save
        /// reads it.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        public OrderBomOutPutDto Load(long billNumberId, int id)
        {
            return _domainService.Load(billNumberId, id);
        }

        public List<OrderBomOutDto> BacthBomPrint(OrderBomInputDto param)
        {
            return _domainService.BacthBomPrint(param);
        }

        public DataTable GetBomTreeByPid(int pid, decimal orderQty)
        {
            return _domainService.GetBomTreeByPid(pid, orderQty);
        }

        public DataTable GetOrderBomTreeByPid(int pid, long billNumberId, int id)
        {
            return _domainService.GetOrderBomTreeByPid(pid, billNumberId, id);
        }

        public BillResultOutput Save(OrderBomInPutDto inPut)
        {
            // Without a handler the input is mapped exactly as received.
            if (ValueHandler != null)
            {
                // Runs before mapping so the entity is built from the values the handler has
                // processed, not the raw input.
                ValueHandler.HandleObject(inPut);
            }
            // The root DTO-to-entity map is given by the generic arguments, but each nested child
            // type (side products, procedures, user-defined index and detail rows) needs its own
            // map here; a new child collection added to the DTO needs a matching CreateMap line.
            var item = inPut.MapTo<OrderBomInPutDto, OrderBomEntity>(new MapperconfigExpression(expression =>
            {
                expression.CreateMap<OrderBomSideProductInPutDto, OrderBomSideProductEntity>();
                expression.CreateMap<OrderBomProcedureInPutDto, OrderBomProcedureEntity>();
                expression.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                expression.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
            }));

            // The domain save result is wrapped directly, with no null check, unlike Delete and
            // AuditOrReverseAudit.
            return new BillResultOutput(_domainService.Save(item));
        }

        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            return _domainService.QueryPtypeInfo(pid);
        }

        public bool CheckBomTreePtype(int originalPid, int bomId, int changePid, bool IsModify)
        {
            return _domainService.CheckBomTreePtype(originalPid, bomId, changePid,IsModify);
        }

        public string GetMaxBomCode()
        {
            return _domainService.GetMaxBomCode();
        }

        [IgnoreValidation]
        public bool CheckOrderBomCode(string code, int bomId)
        {
            return _domainService.CheckOrderBomCode(code, bomId);
        }

        [IgnoreValidation]
        public BillResultOutput Delete(string bomIds)
        {
            var result = _domainService.Delete(bomIds);
            // A null result from the domain service is the only failure signal here; any non-null
            // result is wrapped as a success.
            if (result == null)
                return BillResultOutput.Failed("删除订单BOM失败！");
            return new BillResultOutput(result);
        }

        public BomDetailsInfo GetProductInfo(int pid, int bomId)
        {
            return _domainService.GetProductInfo(pid, bomId);
        }

        public bool CheckProduct(int pid, int bomId)
        {
            return _domainService.CheckProduct(pid, bomId);
        }

        [IgnoreValidation]
        public BillResultOutput AuditOrReverseAudit(string bomIds, int status)
        {
            var result= _domainService.AuditOrReverseAudit(bomIds, status);
            // The message depends on status: 0 selects the reverse-audit failure text, and any
            // other value, such as 1, selects the audit failure text.
            if (result == null)
                return BillResultOutput.Failed(status==0?"反审核订单BOM失败！": "审核订单BOM失败！");
            // MetaData is set to 1 only on the success path, before the result is wrapped for the
            // caller.
            result.MetaData = 1;
            return new BillResultOutput(result);

        }

        public DataTable GetBomType()
        {
            return _domainService.GetBomType();
        }

        public bool SaleOrderBillExists(long billNumberId, int id)
        {
            return _domainService.SaleOrderBillExists(billNumberId,id);
        }

        public bool SaleOrderIndexExists(long billNumberId)
        {
            return _domainService.SaleOrderIndexExists(billNumberId);
        }

        public bool TaskBillExists(long billNumberId)
        {
            return _domainService.TaskBillExists(billNumberId);
        }

        public bool ReceiveBillExists(long billNumberId, int id)
        {
            return _domainService.ReceiveBillExists(billNumberId, id);
        }

        /// <summary>
        /// bomId, id, flag and pageparams are passed through unchanged; the domain service decides
        /// what flag and the paging object mean.
        /// </summary>
        public DataTable GetLastOrNextBillInfo(int bomId, long id, int flag, object pageparams)
        {
            return _domainService.GetLastOrNextBillInfo(bomId, id, flag, pageparams);
        }
    }
}
