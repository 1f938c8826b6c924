using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;

using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    /// <summary>
    /// 发票临时单据保存领域应用服务
    /// </summary>
    public interface IInvoiceBillDomainService
    {
        /// <summary>
        /// A settable bill type on the service, so one instance can be aimed at different bill
        /// kinds before it is called.
        /// </summary>
        BillType BillTypes { get; set; }

        /// <summary>
        /// Saves through the caller's database context, inside the caller's transaction.
        /// </summary>
        BillHandleResult Save(IDbContext dbContext, Bill_InvoiceIndex_Entity domainEntity);


        /// <summary>
        /// 根据南来单据号中间表主键查询发票单据
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="sourceBill"></param>
        /// <returns></returns>
        Bill_InvoiceIndex_Entity Query(IDbContext dbContext, IBillIndexEntity sourceBill);


        /// <summary>
        /// 判断单据是否可以开票中
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param> 
        /// <returns></returns>
        ResultOutput Auditor(IDbContext dbContext, Bill_InvoiceIndex_Entity entity);


        /// <summary>
        /// 逻辑删除发票单据
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        ResultOutput Delete(IDbContext dbContext,Bill_InvoiceIndex_Entity entity);

        /// <summary>
        /// 批量开票
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="domainEntity"></param>
        /// <returns></returns>
        ResultOutput BatchGenerateInvoice(IDbContext dbContext, Bill_InvoiceIndex_Entity domainEntity);


        /// <summary>
        /// 获取发票单据来源单据信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="sourceBill"></param>
        /// <returns></returns>
        IList<InvoiceToSourceBillEntity> QueryInvoiceSourceBill(IDbContext dbContext,  IList<BillIndexEntity> sourceBill);

        /// <summary>
        /// 获取当前登录组织启用的开票方式
        /// </summary>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        IList<Sys_InvoiceMode_Entity> GetInvoiceMode(IDbContext dbContext);
    }
}
