/*
 * Rewrites the per-procedure material quantities of a self-made material bill's products and keeps
 * the IsMaterialRefer flag on Bill_SelfMadeTaskBill_ProcedureFlow in step with them. Save runs
 * inside the caller's transaction. It clears the flags tied to this bill, replaces its
 * GetMaterialQty rows, remaps their BillID to product row IDs, then sets the flags again from the
 * new rows. The clearing step must come before the delete, because it finds the affected flow rows
 * by joining on the rows about to be removed.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    internal class SelfMadeMaterialProductMaterialQtyDomainService
    {
        internal SelfMadeMaterialProductMaterialQtyDomainService() { }

        /// <summary>
        /// The products must already be stored in Bill_SelfMadeMaterialBill_Product with the same
        /// ShowOrder values, since the remap joins on them. Each product needs a non-null
        /// ProcedureMaterial list; an empty list adds no rows.
        /// </summary>
        internal void Save(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SelfMadeMaterialIndex_Entity entity = context.Entity;
            DataWriteBack(context, 0);
            entity.Products.ForEach(item =>
            {
                item.ProcedureMaterial.ForEach(a =>
                {
                    // BillID holds the product's ShowOrder for now, and the update below swaps it
                    // for the product row ID. For example, a product with ShowOrder 2 stored as ID
                    // 57 gives material rows inserted with BillID 2, which are then rewritten to
                    // 57.
                    a.BillID = item.ShowOrder;
                    a.BillNumberID = entity.BillNumberID;
                    a.BillType = (BillType)entity.BillType;
                });
            });

            IEnumerable<SelfMadeMaterialBillProductMaterialQtyDto> allMaterialList = entity.Products.SelectMany(a => a.ProcedureMaterial);

            string Sql = @"delete from Bill_SelfMadeMaterialBill_Product_GetMaterialQty where billnumberid=@billnumberid;";
            dbContext.Execute(Sql, new
            {
                billnumberid = entity.BillNumberID
            }, dbContext.Transaction);

            Sql = @"INSERT Bill_SelfMadeMaterialBill_Product_GetMaterialQty(BillNumberID,BillID,BillType,Qty,Remarks,Showorder,ProcedureID,FromBillnumberId,FromBillType,FromBillId)
	               values (@BillNumberID,@BillID,@BillType,@Qty,@Remarks,@Showorder,@ProcedureID,@FromBillnumberId,@FromBillType,@FromBillId);";
            // The combined list is passed as the parameter object, so each material entry supplies
            // the values of one inserted row.
            dbContext.Execute(Sql, allMaterialList, dbContext.Transaction);

            Sql = @"update A Set A.BillID=B.ID From Bill_SelfMadeMaterialBill_Product_GetMaterialQty A inner join Bill_SelfMadeMaterialBill_Product B on A.BillID=B.ShowOrder And A.Billnumberid=B.billnumberid and A.billtype=B.billtype where A.billnumberid=@billnumberid and a.billtype=@billtype;";
            dbContext.Execute(Sql, new
            {
                billnumberid=entity.BillNumberID,
                billtype=entity.BillType
            }, dbContext.Transaction);

            DataWriteBack(context, 1);
        }
        /// <summary>
        /// When value is 0, it resets IsMaterialRefer to 0 on flow rows this bill references,
        /// unless another bill of the same type still references them. Any other value sets the
        /// flag to 1 on every flow row that the bill's current rows reference.
        /// </summary>
        void DataWriteBack(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context, int value)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SelfMadeMaterialIndex_Entity entity = context.Entity;
            string Sql = "";
            if (value == 0)//删除
            {
                Sql = @"UPDATE a
			            SET a.IsMaterialRefer=0
			            FROM Bill_SelfMadeTaskBill_ProcedureFlow a
			            inner join Bill_SelfMadeMaterialBill_Product_GetMaterialQty bstbp on a.BillNumberID=bstbp.FromBillNumberID and a.BillType=bstbp.FromBillType and a.ID=bstbp.FromBillID
			            WHERE a.IsMaterialRefer=1 and NOT EXISTS(
					            SELECT c.BillNumberID
					            FROM Bill_SelfMadeMaterialBill_Product_GetMaterialQty c
					            WHERE c.FromBillNumberID=a.BillNumberID
						            AND c.FromBillType=a.BillType
						            AND c.FromBillID=a.ID
						            AND c.BillNumberId<>@billnumberid AND c.BillType=@billtype
				            ) and bstbp.BillNumberID=@billnumberid and bstbp.BillType=@billtype;";
            }
            else//新增
            {
                Sql = @"UPDATE A SET A.IsMaterialRefer=1
                       From Bill_SelfMadeTaskBill_ProcedureFlow A
                       Inner join Bill_SelfMadeMaterialBill_Product_GetMaterialQty B on A.billnumberid=B.FromBillnumberId and A.BillType=B.FromBillType And A.Id=B.FromBillId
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
