/*
 * Saves an invoice's lines into Bill_InvoiceBill, where each line records a source bill number and
 * type together with invoiced amounts. Save brings the table in line with the @details rows from
 * Configuration.ToParameters(false) in three steps on the inherited dbContext. It deletes rows
 * whose positive ID is absent from @details, inserts rows with ID<=0, and then rewrites rows with
 * ID>0. ChangeMakeOutMode_ClearDetails keeps this table and clears Bill_Invoice_HandMade and
 * Bill_Invoice_Ptype when the bill's stored make-out mode changes before audit.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    public class InvoiceBillWithIndex : InvoiceBillDetailsBase
    {
        #region 构造函数
        public InvoiceBillWithIndex(InvoiceBillConfiguration config) : base(config) { }

        /// <summary>
        /// Deletes only while bill_invoiceIndex still shows a makeoutmode different from
        /// entity.MakeOutMode and ifaudit=0, so this has to run before the index row takes the new
        /// mode. Both deletes sit under that one condition.
        /// </summary>
        public override void ChangeMakeOutMode_ClearDetails(Bill_InvoiceIndex_Entity entity)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" IF EXISTS(SELECT makeoutmode FROM bill_invoiceIndex WHERE billnumberid=@billnumberid AND billtype=@billtype AND makeoutmode<>@makeoutmode AND ifaudit=0)");
            sbSql.Append(" BEGIN");
            sbSql.Append(" DELETE FROM Bill_Invoice_HandMade WHERE billnumberid=@billnumberid AND billtype=@billtype");
            sbSql.Append(" DELETE FROM Bill_Invoice_Ptype WHERE billnumberid=@billnumberid AND billtype=@billtype");
            sbSql.Append(" END");


            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", entity.BillNumberID);
            param.Add("@billtype", entity.BillType);
            param.Add("@makeoutmode", entity.MakeOutMode);

            dbContext.Execute(sbSql.ToString(), param);
        }
        #endregion
        #region 保存、修改表体
        public override ResultInfo Save()
        {
            SqlDbParameters param = Configuration.ToParameters(false);
            delete(dbContext, param);
            insert(dbContext, param);
            update(dbContext, param);
            return new ResultInfo();
        }

        /*删除ID不存在的行*/
        private void delete(IDbContext dbContext, SqlDbParameters param)
        {
            // Keeps a stored row only when @details lists its ID as a positive value with the same
            // BillNumberID and BillType. With an empty @details, every line of the bill is
            // removed.
            var strDel = @" DELETE pb
                            FROM    [Bill_InvoiceBill] pb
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
            // Rows with ID<=0 are new. The bill number and type are taken from the parameters, so
            // the values in those detail columns are ignored here, and ID is left for the table to
            // assign.
            string strInsert = @"INSERT INTO [Bill_InvoiceBill]
                                                   ( [BillNumberID]
                                                    ,[BillType]
                                                    ,[FromBillNumberID]
                                                    ,[FromBillType]
                                                    ,[InvoiceMoney]
                                                    ,[NInvoiceMoney]
                                                    ,[ImportType]
                                                    ,[Remarks]
                                                    ,[Rate]
                                                    ,[ShowOrder])
                                    SELECT     @billnumberid as  [BillNumberID]
                                                ,@BillType  as [BillType]
                                                ,[FromBillNumberID]
                                                ,[FromBillType]
                                                ,[InvoiceMoney]
                                                ,[NInvoiceMoney]
                                                ,[ImportType]
                                                ,[Remarks]
                                                ,[Rate]
                                                ,[ShowOrder]
                                        FROM  @details 
                                        WHERE ID<=0 ";
            int iRet = dbContext.Execute(strInsert, param);
        }
        /*修改*/
        private void update(IDbContext dbContext, SqlDbParameters param)
        {
            // Matching is on BillNumberID and ID, and BillType is checked only on the stored row.
            // ImportType is not updated, so it stays as first inserted.
            int iRet = dbContext.Execute(@"
                UPDATE  plb
                SET    plb.[FromBillNumberID] = d.FromBillNumberID
                        ,plb.[FromBillType] = d.FromBillType 
                        ,plb.[InvoiceMoney] = d.InvoiceMoney 
                        ,plb.[NInvoiceMoney] = d.NInvoiceMoney 
                        ,plb.[Remarks] = d.Remarks
                        ,plb.[Rate] = d.Rate
                        ,plb.[ShowOrder] = d.ShowOrder
                FROM   dbo.Bill_InvoiceBill  plb 
		            INNER JOIN @details d ON  plb.BillNumberID=d.BillNumberID  AND plb.ID=d.ID
                WHERE  d.ID>0 
                        AND plb.billnumberid=@BillNumberID 
                        AND plb.billtype=@BillType ", param);
        }
        #endregion
    }
}
