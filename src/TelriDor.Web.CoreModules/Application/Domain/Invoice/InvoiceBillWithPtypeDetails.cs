/*
 * Saves product-level invoice lines into Bill_Invoice_PType; each line ties a source bill and
 * source line (FromBillID) to a product, unit, invoiced quantity, price and amount. Save reads
 * @BillNumberID, @BillType and the @details table from Configuration.ToParameters(false). It then
 * runs delete, insert and update in that order on the inherited dbContext, so the stored lines end
 * up matching @details. ChangeMakeOutMode_ClearDetails keeps this table and empties
 * Bill_Invoice_HandMade and Bill_InvoiceBill when the bill's stored make-out mode differs from the
 * requested one and the bill is unaudited.
 */
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    public class InvoiceBillWithPtypeDetails : InvoiceBillDetailsBase
    {
        #region 构造函数
        public InvoiceBillWithPtypeDetails(InvoiceBillConfiguration config) : base(config) { }
        #endregion
        #region 保存表体
        public override ResultInfo Save()
        {
            SqlDbParameters param = Configuration.ToParameters(false);
            delete(dbContext, param);
            insert(dbContext, param);
            update(dbContext, param);
            return new ResultInfo();
        }

        private void delete(IDbContext dbContext, SqlDbParameters param)
        {
            var strDel = @" DELETE pb
                            FROM    [Bill_Invoice_PType] pb
                            WHERE   pb.BillNumberID = @BillNumberID
                                    AND pb.BillType = @BillType
                                    AND NOT EXISTS(SELECT  ID 
                                                    FROM @details d 
                                                    WHERE  d.BillNumberID = pb.BillNumberID
                                                            AND d.BillType=pb.BillType
                                                            AND d.ID = pb.ID AND d.ID > 0)";
            dbContext.Execute(strDel, param);
        }

        public void insert(IDbContext dbContext, SqlDbParameters param)
        {
            int iRet = dbContext.Execute(@"INSERT INTO [Bill_Invoice_PType]
                                       ([BillNumberID]
                                       ,[BillType]
                                       ,[FromBillNumberID]
                                       ,[FromBillType]
                                       ,[FromBillID]
                                       ,[PID]
                                       ,[ItemID]
                                       ,[MUID]
                                       ,[InvoiceMQty]
                                       ,[InvoiceMPrice]
                                       ,[NInvoiceMPrice]
                                       ,[InvoiceMoney]
                                       ,[NInvoiceMoney]
                                       ,[ImportType]
                                       ,[Remarks]
                                       ,[Rate]
                                       ,[ShowOrder])
                                        SELECT   @billnumberid as  [BillNumberID]
                                                   ,@billtype as  [BillType]
                                                   ,[FromBillNumberID]
                                                   ,[FromBillType]
                                                   ,[FromBillID]
                                                   ,[PID]
                                                   ,[ItemID]
                                                   ,[MUID]
                                                   ,[InvoiceMQty]
                                                   ,[InvoiceMPrice]
                                                   ,[NInvoiceMPrice]
                                                   ,[InvoiceMoney]
                                                   ,[NInvoiceMoney]
                                                   ,[ImportType]
                                                   ,[Remarks]
                                                   ,[Rate]
                                                   ,[ShowOrder]
                                        FROM  @details 
                                        WHERE ID<=0  ", param);
        }

        public void update(IDbContext dbContext, SqlDbParameters param)
        {
            int iRet = dbContext.Execute(@"UPDATE plb
                                   SET     plb.[FromBillNumberID] = d.FromBillNumberID
                                          ,plb.[FromBillType] = d.FromBillType
                                          ,plb.[FromBillID] =d.FromBillID 
                                          ,plb.[PID] =d.PID
                                          ,plb.[ItemID] =d.ItemID
                                          ,plb.[MUID] =d.MUID
                                          ,plb.[InvoiceMQty] =d.InvoiceMQty
                                          ,plb.[InvoiceMPrice] =d.InvoiceMPrice
                                          ,plb.[NInvoiceMPrice] = d.NInvoiceMPrice
                                          ,plb.[InvoiceMoney] =d.InvoiceMoney
                                          ,plb.[NInvoiceMoney] = d.NInvoiceMoney
                                          ,plb.[Remarks] =d.Remarks
                                          ,plb.[Rate] =d.Rate
                                          ,plb.[ShowOrder] =d.ShowOrder
                                    FROM   dbo.Bill_Invoice_PType  plb 
		                                  INNER JOIN @details d ON  plb.BillNumberID=d.BillNumberID  AND plb.ID=d.ID
                                    WHERE  d.ID>0   
                                            AND plb.billnumberid=@BillNumberID 
                                            AND plb.billtype=@BillType ", param);
        }
        #endregion

        /// <summary>
        /// Clears the other two detail tables only while bill_invoiceIndex still shows a
        /// makeoutmode different from entity.MakeOutMode and ifaudit=0. If it is called after the
        /// index has taken the new mode, the condition fails and nothing is deleted.
        /// </summary>
        public override void ChangeMakeOutMode_ClearDetails(Bill_InvoiceIndex_Entity entity)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" IF EXISTS(SELECT makeoutmode FROM bill_invoiceIndex WHERE billnumberid=@billnumberid AND billtype=@billtype AND makeoutmode<>@makeoutmode AND ifaudit=0)");
            sbSql.Append(" BEGIN");
            sbSql.Append(" DELETE FROM Bill_Invoice_HandMade WHERE billnumberid=@billnumberid AND billtype=@billtype");
            sbSql.Append(" DELETE FROM Bill_InvoiceBill WHERE billnumberid=@billnumberid AND billtype=@billtype");
            sbSql.Append(" END");


            // The requested mode goes in as @makeoutmode and is compared with the stored value.
            // Bill number and type pick the one index row and the detail rows to clear.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", entity.BillNumberID);
            param.Add("@billtype", entity.BillType);
            param.Add("@makeoutmode", entity.MakeOutMode);

            dbContext.Execute(sbSql.ToString(), param);
        }
    }
}
