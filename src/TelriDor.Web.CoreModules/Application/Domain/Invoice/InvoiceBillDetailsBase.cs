/*
 * Shared base for invoice detail handlers: it takes the database context and entity from one
 * InvoiceBillConfiguration, and subclasses supply saving and the clearing of details on a mode
 * change. QueryDetails reloads from the database only the detail list that matches the configured
 * make-out mode. It filters by bill number and bill type and stores the list on the entity held
 * here.
 */
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using JalviTec.ORM.DapperExtensions;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    /// <summary>
    /// 开票明细基类
    /// </summary>
    public abstract class InvoiceBillDetailsBase : IInvoiceBillDetails
    {

        public abstract ResultInfo Save();
        protected IDbContext dbContext { get; set; }

        protected InvoiceBillConfiguration Configuration { get; set; }
        /// <summary>
        /// 实体
        /// </summary>
        public Bill_InvoiceIndex_Entity Entity { get; private set; }

        /// <summary>
        /// Context and entity are copied out of the configuration once, so reassigning the
        /// configuration's properties later does not change what this object uses.
        /// </summary>
        public InvoiceBillDetailsBase(InvoiceBillConfiguration configuration)
        {
            Configuration = configuration;
            this.dbContext = configuration.IDbContext;
            this.Entity = configuration.Entity;
        }

        /// <summary>
        /// 切换时，需要删除当前单据的明细
        /// </summary>
        /// <param name="entity"></param>
        public abstract void ChangeMakeOutMode_ClearDetails(Bill_InvoiceIndex_Entity entity);
        /// <summary>
        /// The filter values come from the entity argument, but the loaded list is written to this
        /// object's Entity. The query runs inside dbContext.Transaction, so rows written earlier in
        /// the same transaction are visible. Only one of the three branches matches a given mode,
        /// so the other two lists are left as they were.
        /// </summary>
        public virtual void QueryDetails(Bill_InvoiceIndex_Entity entity)
        {
            if (this.Configuration.MakeOutMode == Invoice_MakeOutMode.BillDetail)//商品明细
            {
                // The two conditions are joined with And, so a row must match both the bill number
                // and the bill type.
                PredicateGroup pg = new PredicateGroup
                {
                    Operator = GroupOperator.And,
                    Predicates = new List<IPredicate>()
                };
                pg.Predicates.Add(Predicates.Field<Bill_Invoice_PType_Entity>(f => f.BillNumberID, Operator.Eq, entity.BillNumberID));
                pg.Predicates.Add(Predicates.Field<Bill_Invoice_PType_Entity>(f => f.BillType, Operator.Eq, entity.BillType));
                Entity.PtypeDetails = dbContext.GetList<Bill_Invoice_PType_Entity>(pg, dbContext.Transaction).ToList();
            }
            if (this.Configuration.MakeOutMode == Invoice_MakeOutMode.BillIndex)//整单开票
            {
                PredicateGroup pg = new PredicateGroup
                {
                    Operator = GroupOperator.And,
                    Predicates = new List<IPredicate>()
                };
                pg.Predicates.Add(Predicates.Field<Bill_InvoiceBill_Entity>(f => f.BillNumberID, Operator.Eq, entity.BillNumberID));
                pg.Predicates.Add(Predicates.Field<Bill_InvoiceBill_Entity>(f => f.BillType, Operator.Eq, entity.BillType));
                Entity.Details = dbContext.GetList<Bill_InvoiceBill_Entity>(pg, dbContext.Transaction).ToList();
            }
            if (this.Configuration.MakeOutMode == Invoice_MakeOutMode.BillInput)
            {
                PredicateGroup pg = new PredicateGroup
                {
                    Operator = GroupOperator.And,
                    Predicates = new List<IPredicate>()
                };
                pg.Predicates.Add(Predicates.Field<Bill_Invoice_HandMade_Entity>(f => f.BillNumberID, Operator.Eq, entity.BillNumberID));
                pg.Predicates.Add(Predicates.Field<Bill_Invoice_HandMade_Entity>(f => f.BillType, Operator.Eq, entity.BillType));
                Entity.HandMadeDetails = dbContext.GetList<Bill_Invoice_HandMade_Entity>(pg, dbContext.Transaction).ToList();
            }
        }
    }
}
