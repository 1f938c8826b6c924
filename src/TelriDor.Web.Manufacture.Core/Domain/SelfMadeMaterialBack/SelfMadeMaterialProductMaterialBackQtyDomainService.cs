/*
 * Stores the per-procedure material quantities of a material-back bill's products. It keeps
 * IsMaterialBackRefer on Bill_SelfMadeTaskBill_ProcedureFlow matching the rows that reference each
 * flow. Within the caller's transaction, Save clears the flags tied to the bill's old rows and
 * deletes those rows by bill number and type. It then inserts the new rows, rewrites their BillID
 * from ShowOrder to the product row ID, and sets the flags again. Clearing has to come before the
 * delete, since it reaches the flow rows through the rows being removed.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    internal class SelfMadeMaterialProductMaterialBackQtyDomainService
    {
        internal SelfMadeMaterialProductMaterialBackQtyDomainService() { }

        /// <summary>
        /// Products must already be saved in Bill_SelfMadeMaterialBackBill_Product with matching
        /// ShowOrder values. Every product needs a non-null ProcedureMaterial list, and an empty
        /// list contributes no rows.
        /// </summary>
        internal void Save(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SelfMadeMaterialBackIndex_Entity entity = context.Entity;
            DataWriteBack(context, 0);
            entity.Products.ForEach(item =>
            {
                item.ProcedureMaterial.ForEach(a =>
                {
                    a.BillID = item.ShowOrder;
                    a.BillNumberID = entity.BillNumberID;
                    a.BillType = (BillType)entity.BillType;
                });
            });

            // SelectMany is deferred, so the list is read from the products when the insert
            // enumerates it. By then BillID, BillNumberID and BillType have been stamped.
            IEnumerable<Bill_SelfMadeProductMaterialBackQty_Entity> allMaterialList = entity.Products.SelectMany(a => a.ProcedureMaterial);

            string Sql = @"delete from Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty where billnumberid=@billnumberid and billtype=@billtype;";
            dbContext.Execute(Sql, new
            {
                billnumberid = entity.BillNumberID,
                billtype=entity.BillType
            }, dbContext.Transaction);

            Sql = @"INSERT Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty(BillNumberID,BillID,BillType,Qty,Remarks,Showorder,ProcedureID,FromBillnumberId,FromBillType,FromBillId)
	               values (@BillNumberID,@BillID,@BillType,@Qty,@Remarks,@Showorder,@ProcedureID,@FromBillnumberId,@FromBillType,@FromBillId);";
            dbContext.Execute(Sql, allMaterialList, dbContext.Transaction);

            // Only rows whose ShowOrder matches a stored product of the same bill number and type
            // are remapped. For example, ShowOrder 3 stored as ID 120 turns BillID 3 into 120.
            Sql = @"update A Set A.BillID=B.ID From Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty A inner join Bill_SelfMadeMaterialBackBill_Product B on A.BillID=B.ShowOrder And A.Billnumberid=B.billnumberid and A.billtype=B.billtype where A.billnumberid=@billnumberid and a.billtype=@billtype;";
            dbContext.Execute(Sql, new
            {
                billnumberid = entity.BillNumberID,
                billtype=entity.BillType
            }, dbContext.Transaction);

            DataWriteBack(context, 1);
        }
        /// <summary>
        /// When value is 0, it clears the flag on flow rows this bill references unless a different
        /// bill of the same type also references them, so a shared flow row stays flagged. Any
        /// other value sets the flag to 1 for every flow row the freshly inserted rows point to.
        /// </summary>
        void DataWriteBack(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context, int value)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SelfMadeMaterialBackIndex_Entity entity = context.Entity;
            string Sql = "";
            if (value == 0)//删除
            {
                Sql = @"UPDATE a
			            SET a.IsMaterialBackRefer=0
			            FROM Bill_SelfMadeTaskBill_ProcedureFlow a
			            inner join Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty bstbp on a.BillNumberID=bstbp.FromBillNumberID and a.BillType=bstbp.FromBillType and a.ID=bstbp.FromBillID
			            WHERE a.IsMaterialBackRefer=1 and NOT EXISTS(
					            SELECT c.BillNumberID
					            FROM Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty c
					            WHERE c.FromBillNumberID=a.BillNumberID
						            AND c.FromBillType=a.BillType
						            AND c.FromBillID=a.ID
						            AND c.BillNumberId<>@billnumberid AND c.BillType=@billtype
				            ) and bstbp.BillNumberID=@billnumberid and bstbp.BillType=@billtype;";
            }
            else//新增
            {
                Sql = @"UPDATE A SET A.IsMaterialBackRefer=1
                       From Bill_SelfMadeTaskBill_ProcedureFlow A
                       Inner join Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty B on A.billnumberid=B.FromBillnumberId and A.BillType=B.FromBillType And A.Id=B.FromBillId
                       where b.billnumberid=@billnumberid and b.billtype=@billtype";
            }
            dbContext.Execute(Sql, new
            {
                billnumberid=entity.BillNumberID,
                billtype=entity.BillType
            }, dbContext.Transaction);
        }
        
    }
}
