/*
 * Saves the lines of one invoice into Bill_Invoice_HandMade by matching the table to the @details
 * rows that Configuration.ToParameters(false) supplies. Stored rows missing from @details are
 * deleted, rows with ID<=0 are inserted, and rows with ID>0 are rewritten. Save runs these three
 * statements in that order on the inherited dbContext, and all three share one parameter set keyed
 * by @BillNumberID and @BillType. queryDetails reads the same table back for one bill.
 * ChangeMakeOutMode_ClearDetails empties Bill_Invoice_Ptype and Bill_InvoiceBill when the bill's
 * stored make-out mode differs from the requested one and the bill is not audited.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM.DapperExtensions;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    /// <summary>
    /// Line handler for the hand-made table: on a mode change it keeps its own
    /// Bill_Invoice_HandMade rows and removes the bill's rows from the other two detail tables.
    /// </summary>
    public class InvoiceBillWithHandMade : InvoiceBillDetailsBase
    {

        #region 构造函数
        public InvoiceBillWithHandMade(InvoiceBillConfiguration config) : base(config) { }
        #endregion
        #region 保存、修改表体
        public override ResultInfo Save()
        {
            // One parameter set, holding @BillNumberID, @BillType and the @details table, is
            // shared by all three statements, so each of them must find those names in it.
            SqlDbParameters param = Configuration.ToParameters(false);
            delete(dbContext, param);
            insert(dbContext, param);
            update(dbContext, param);
            return new ResultInfo();
        }

        /*删除ID不存在的行*/
        private void delete(IDbContext dbContext, SqlDbParameters param)
        {
            // A stored row survives only if @details has a row with the same positive ID and the
            // same BillNumberID and BillType, so detail rows carrying another bill number or type
            // do not protect it. An empty @details deletes every line of the bill.
            var strDel = @" DELETE pb
                            FROM    [Bill_Invoice_HandMade] pb
                            WHERE   pb.BillNumberID = @BillNumberID
                                    AND pb.BillType = @BillType
                                    AND NOT EXISTS(SELECT  ID 
                                                    FROM @details d 
                                                    WHERE  d.BillNumberID = pb.BillNumberID
                                                            AND d.BillType=pb.BillType
                                                            AND d.ID = pb.ID AND d.ID > 0)";
            dbContext.Execute(strDel, param);
        }
        /*插入新增加行,没有ID的行 */
        private void insert(IDbContext dbContext, SqlDbParameters param)
        {
            // Only @details rows with ID<=0 count as new. BillNumberID and BillType come from the
            // parameters, not from the detail rows, and ID is not listed, so the table assigns it.
            string strInsert = @"INSERT INTO [Bill_Invoice_HandMade]
                                                   ([BillNumberID]
                                                      ,[BillType]
                                                      ,[PID]
                                                      ,[ItemID]
                                                      ,[MDiscountPrice]
                                                      ,[NMDiscountPrice]
                                                      ,[DiscountTotal]
                                                      ,[NDiscountTotal]
                                                      ,[Tax]
                                                      ,[MTaxPrice]
                                                      ,[NMTaxPrice]
                                                      ,[TaxMoney]
                                                      ,[NTaxMoney]
                                                      ,[TaxTotal]
                                                      ,[NTaxTotal]
                                                      ,[MUID]
                                                      ,[MQty]
                                                      ,[ImportType]
                                                      ,[Remarks]
                                                      ,[Rate]
                                                      ,[ShowOrder])
                                    SELECT      @billnumberid as [BillNumberID]
                                                  ,@billtype as [BillType]
                                                  ,[PID]
                                                  ,[ItemID]
                                                  ,[MDiscountPrice]
                                                  ,[NMDiscountPrice]
                                                  ,[DiscountTotal]
                                                  ,[NDiscountTotal]
                                                  ,[Tax]
                                                  ,[MTaxPrice]
                                                  ,[NMTaxPrice]
                                                  ,[TaxMoney]
                                                  ,[NTaxMoney]
                                                  ,[TaxTotal]
                                                  ,[NTaxTotal]
                                                  ,[MUID]
                                                  ,[MQty]
                                                  ,[ImportType]
                                                  ,[Remarks]
                                                  ,[Rate]
                                                  ,[ShowOrder]
                                        FROM  @details 
                                        WHERE ID<=0  ";
            int iRet = dbContext.Execute(strInsert, param);
        }
        /*修改*/
        private void update(IDbContext dbContext, SqlDbParameters param)
        {
            // Rows are matched on BillNumberID and ID, and the bill type is checked on the stored
            // row only. ImportType is not in the SET list, so it keeps the value written at
            // insert.
            string strUpdate = @"
                UPDATE  plb
                SET    plb.[PID] = d.PID
                      ,plb.[ItemID] = d.ItemID
                      ,plb.[MDiscountPrice] = d.MDiscountPrice
                      ,plb.[NMDiscountPrice] = d.NMDiscountPrice
                      ,plb.[DiscountTotal] = d.DiscountTotal
                      ,plb.[NDiscountTotal] = d.NDiscountTotal 
                      ,plb.[Tax] = d.Tax
                      ,plb.[MTaxPrice] = d.MTaxPrice
                      ,plb.[NMTaxPrice] = d.NMTaxPrice
                      ,plb.[TaxMoney] = d.TaxMoney
                      ,plb.[NTaxMoney] = d.NTaxMoney
                      ,plb.[TaxTotal] = d.TaxTotal
                      ,plb.[NTaxTotal] = d.NTaxTotal 
                      ,plb.[MUID] = d.MUID
                      ,plb.[MQty] = d.MQty
                      ,plb.[Remarks] = d.Remarks 
                      ,plb.[Rate] = d.Rate
                      ,plb.[ShowOrder] =d.ShowOrder
                FROM   dbo.Bill_Invoice_HandMade  plb 
		            INNER JOIN @details d ON  plb.BillNumberID=d.BillNumberID  AND plb.ID=d.ID
                WHERE  d.ID>0
                        AND plb.billnumberid=@BillNumberID 
                        AND plb.billtype=@BillType ";
            int iRet = dbContext.Execute(strUpdate, param);
        }

        //查询单据的明细
        public IList<Bill_Invoice_HandMade_Entity> queryDetails(IDbContext dbContext, IBillIndexEntity billIndexEntity)
        {
            // Both conditions are joined with AND, so only lines of this exact bill number and
            // bill type come back. The query runs on the dbContext argument, and ToList
            // materialises the rows before they are returned.
            var predg = new PredicateGroup { Operator = GroupOperator.And, Predicates = new List<IPredicate>() };
            predg.Predicates.Add(Predicates.Field<IBillIndexEntity>(f => f.BillNumberID, Operator.Eq, billIndexEntity.BillNumberID));
            predg.Predicates.Add(Predicates.Field<IBillIndexEntity>(f => f.BillType, Operator.Eq, billIndexEntity.BillType));

            var _list = dbContext.GetList<Bill_Invoice_HandMade_Entity>(predg).ToList();
            return _list;
        }

        #endregion

        /// <summary>
        /// Deletes run only while bill_invoiceIndex still holds a different makeoutmode for this
        /// bill and ifaudit=0. This method must therefore be called before the new mode is written
        /// to the index; after that the modes match and nothing is cleared. Example: stored mode 1,
        /// requested mode 2 and ifaudit 0 delete the bill's Bill_Invoice_Ptype and Bill_InvoiceBill
        /// rows, while the same mode or an audited bill deletes nothing.
        /// </summary>
        public override void ChangeMakeOutMode_ClearDetails(Bill_InvoiceIndex_Entity entity)
        { 
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" IF EXISTS(SELECT makeoutmode FROM bill_invoiceIndex WHERE billnumberid=@billnumberid AND billtype=@billtype AND makeoutmode<>@makeoutmode AND ifaudit=0)");
            sbSql.Append(" BEGIN");
            sbSql.Append(" DELETE FROM Bill_Invoice_Ptype WHERE billnumberid=@billnumberid AND billtype=@billtype");
            sbSql.Append(" DELETE FROM Bill_InvoiceBill WHERE billnumberid=@billnumberid AND billtype=@billtype");
            sbSql.Append(" END");

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", entity.BillNumberID);
            param.Add("@billtype", entity.BillType);
            param.Add("@makeoutmode", entity.MakeOutMode);

            dbContext.Execute(sbSql.ToString(),param);
        }
    }
}
