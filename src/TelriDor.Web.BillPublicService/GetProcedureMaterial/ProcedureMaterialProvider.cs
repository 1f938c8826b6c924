/*
 * Loads procedure material rows for a set of bills and assigns them to detail lines.
 * GetProcedureMaterial runs one SQL batch whose branch depends on billtype (701, 703 or 704) and
 * returns a list of ProcedureMaterialEntity. Callers then pass that list to SetProcedureMaterial
 * once per detail. That call copies the detail's matching rows into detail.ProcedureMaterial and
 * sets detail.Qty to the smallest nonzero quantity among them. The provider keeps no state between
 * calls.
 */
namespace TelriDor.Web.BillPublicService.GetProcedureMaterial
{
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.GetProcedureMaterial.AgreeOn;
    using TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public class ProcedureMaterialProvider
    {
        // Methods
        public void SetProcedureMaterial<T>(IList<ProcedureMaterialEntity> procedureMaterialList, T detailEntity, int InOrOut = 0) where T: IBillProcedureMaterialEntityAgreeOn
        {
            // An empty list leaves the detail untouched.
            if (procedureMaterialList.Count != 0)
            {
            
            // Matches on the same task bill number and task line ID. BILLID must equal the
            // detail's ID, or be -1 for rows that carry no BILLID.
            List<ProcedureMaterialEntity> list = procedureMaterialList.Where(delegate(ProcedureMaterialEntity Item) {return ((Item.TaskBillNumberID == detailEntity.TaskBillNumberID) && (Item.TaskBillID == detailEntity.TaskBillID)) && ((Item.BILLID == detailEntity.ID) || (Item.BILLID == -1));}).ToList<ProcedureMaterialEntity>();
            // If nothing matches, both ProcedureMaterial and Qty keep whatever values the detail
            // already had.
            if ((list != null) && (list.Count != 0))
            {
                detailEntity.ProcedureMaterial = list;
                // Zero-quantity rows stay in ProcedureMaterial but are ignored when picking Qty.
                List<ProcedureMaterialEntity> nonZeroMaterials = list.Where(t => t.Qty != 0M).ToList<ProcedureMaterialEntity>();
                if ((nonZeroMaterials == null) || (nonZeroMaterials.Count == 0))
                {
                    // Every matched row had Qty 0, so the detail gets 0.
                    detailEntity.Qty = 0M;
                }
                else
                {
                    // Example: matched Qty values 0, 5 and 3 leave 5 and 3 after filtering, so the
                    // detail's Qty becomes 3.
                    decimal leastQty = nonZeroMaterials.Min<ProcedureMaterialEntity>(t => t.Qty);
                    detailEntity.Qty = leastQty;
                }
            }
        }
        }

        /// <summary>
        /// Runs on the caller's connection and passes conn.Transaction, so it sees uncommitted
        /// changes in that transaction. If billtype is not 701, 703 or 704, no SELECT in the batch
        /// runs.
        /// </summary>
        public IList<ProcedureMaterialEntity> GetProcedureMaterial(ProcedureMaterialProvider_InParams dto, IDbContext conn)
        {
            // BillNumberId is a comma-separated string expanded by dbo.f_split. In branch 701,
            // inbilltype picks the Qty formula. With 703, Qty is TaskQty minus (Get − Back); e.g.
            // 10 − (6 − 1) = 5. With 704, Qty is Get − Back (5). For any other value the CASE
            // yields NULL. Branches 703 and 704 read Qty from the stored MGM rows instead. They
            // LEFT JOIN the task tables, so the task columns can come back NULL.
            List<ProcedureMaterialEntity> source = conn.Query<ProcedureMaterialEntity>(@"	
               IF(@BillType = 701)
                SELECT  DISTINCT
				TP.ID TaskBillID,
				TP.BillNumberID TaskBillNumberID,
                TP.Qty TASKQTY,
                TPP.GetMaterialQty GetMaterialQty,
                TPP.BackMaterialQty BackMaterialQty,
                CASE WHEN @inbilltype = 703 THEN dbo.F_RoundQty(TP.Qty - (TPP.GetMaterialQty - TPP.BackMaterialQty)) 
                WHEN @inbilltype = 704 THEN dbo.F_RoundQty(TPP.GetMaterialQty - TPP.BackMaterialQty) END AS QTY,
                P.UserCode ProcedureUsercode,
                P.FullName ProcedureFullname,
                P.ProcedureID,
                TPP.ID FromBillID,
                TPP.BillNumberID FromBillNumberId,
                TPP.BILLTYPE FromBillType
                FROM dbo.Bill_SelfMadeTaskBill_Product TP
				INNER JOIN Bill_SelfMadeTaskBill T ON TP.BILLNUMBERID = T.BILLNUMBERID AND TP.RelativeProductRowID = T.RelativeProductRowID
                INNER JOIN Bill_SelfMadeTaskBill_ProcedureFlow TPP ON TP.BillNumberID = TPP.BillNumberID AND TP.RelativeProductRowID = TPP.RelativeProductRowID
                INNER JOIN Bas_Procedure P ON TPP.ProcedureID = P.ProcedureID
                WHERE T.PROCEDUREID != 0 AND TP.BillNumberID IN (SELECT a FROM dbo.f_split(@BillNumberId,',')) --AND TP.ID IN (SELECT a FROM dbo.f_split(@DetailID,','))
                ORDER BY TPP.ID
                ELSE IF(@BILLType = 703)
                SELECT  
				TP.ID TaskBillID,
				TP.BillNumberID TaskBillNumberID,
                TP.Qty TASKQTY,
                TPP.GetMaterialQty GetMaterialQty,
                TPP.BackMaterialQty BackMaterialQty,
                MGM.Qty QTY,
                P.UserCode ProcedureUsercode,
                P.FullName ProcedureFullname,
                P.ProcedureID,
                TPP.ID FromBillID,
                TPP.BillNumberID FromBillNumberId,
                TPP.BILLTYPE FromBillType,
                MGM.BILLID
                FROM Bill_SelfMadeMaterialBill_Product MP
				--INNER JOIN Bill_SelfMadeTaskBill T ON MP.BILLNUMBERID = T.BILLNUMBERID AND MP.RelativeProductRowID = T.RelativeProductRowID
				INNER JOIN  Bill_SelfMadeMaterialBill_Product_GetMaterialQty MGM ON MP.BillNumberId = MGM.BillNumberID AND MP.BillType = MGM.BillType AND MP.ID = MGM.BillID
				INNER JOIN Bas_Procedure P ON MGM.ProcedureID = P.ProcedureID
				LEFT JOIN  Bill_SelfMadeTaskBill_Product  TP ON MP.TaskBillNumberID = TP.BillNumberID AND MP.TaskBillID = TP.ID AND MP.TaskBillType = TP.BillType
				LEFT JOIN  Bill_SelfMadeTaskBill_ProcedureFlow TPP ON TP.BillNumberID = TPP.BillNumberID AND TP.RelativeProductRowID = TPP.RelativeProductRowID AND TPP.ID = MGM.FROMBILLID
                WHERE  MP.BillNumberID IN (SELECT a FROM dbo.f_split(@BillNumberId,','))
                ELSE IF(@BILLType = 704)
                SELECT  
				TP.ID TaskBillID,
				TP.BillNumberID TaskBillNumberID,
                TP.Qty TASKQTY,
                TPP.GetMaterialQty GetMaterialQty,
                TPP.BackMaterialQty BackMaterialQty,
                MGM.Qty QTY,
                P.UserCode ProcedureUsercode,
                P.FullName ProcedureFullname,
                P.ProcedureID,
                TPP.ID FromBillID,
                TPP.BillNumberID FromBillNumberId,
                TPP.BILLTYPE FromBillType,
                MGM.BILLID
                FROM Bill_SelfMadeMaterialBackBill_Product MP
				INNER JOIN  Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty MGM ON MP.BillNumberId = MGM.BillNumberID AND MP.BillType = MGM.BillType AND MP.ID = MGM.BillID
				INNER JOIN Bas_Procedure P ON MGM.ProcedureID = P.ProcedureID
				LEFT JOIN  Bill_SelfMadeTaskBill_Product  TP ON MP.TaskBillNumberID = TP.BillNumberID AND MP.TaskBillID = TP.ID AND MP.TaskBillType = TP.BillType
				LEFT JOIN  Bill_SelfMadeTaskBill_ProcedureFlow TPP ON TP.BillNumberID = TPP.BillNumberID AND TP.RelativeProductRowID = TPP.RelativeProductRowID AND TPP.ID = MGM.FROMBILLID
                WHERE MP.BillNumberID IN (SELECT a FROM dbo.f_split(@BillNumberId,','))"
,new { BillNumberId = dto.BillNumberID, BillType = dto.billtype ,DetailID = dto.DetailID,@inbilltype = dto.inbilltype },conn.Transaction).ToList();
            return source;
        }
    }
}
