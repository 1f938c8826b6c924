/*
 * Supplies the SQL texts that find who should be notified about a production bill and which
 * procedure step concerns them. Each query returns one row per recipient: the detail id, employee
 * id, app user guids, procedure name, product code and name, and the bill code, number and type.
 * SendMessage reads these rows into SendMessageInfo. DispatchSQL serves bill type 707 and
 * HandOverSQL type 708. Both need @BillnumberId bound; HandOverSQL also uses @BillType and, in its
 * selected-rows form, @ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CommonModules.MiniProgram
{
    public class PacketData
    {
        /// <summary>
        /// Selects flow rows of an audited type-707 bill whose procedure never appears as another
        /// row's NextProcedureID for the same product row, that is the first step of each product's
        /// route. It skips detail rows with ishandoverrefer set. The recipient is the flow row's
        /// EID, or the header's EID when that is null, and a row appears only if that employee has
        /// a Bas_AppUser record.
        /// </summary>
        public string DispatchSQL()
        {
            return @"select A.id,A.EID eid,U.aguid,U.uguid,bp.fullname as ProcedureName
                               ,p.usercode pusercode,p.fullname as pfullname
							   ,BS.BillCode,BS.BillNumberId,BS.BillType
							   from Bill_SelfMadeDispatchBill_ProcedureFlow A 
							   INNER JOIN Bill_SelfMadeDispatchINDEX BS ON  BS.BillNumberId = A.BillNumberId AND BS.BillType = BS.BillType
							   INNER JOIN Bill_SelfMadeDispatchbill bsd ON  bsd.BillNumberId = A.BillNumberId AND bsd.RelativeProductRowID = A.RelativeProductRowID
							   inner join bas_Procedure bp on bp.procedureid = A.procedureid
                               inner join bas_ptype p on p.pid = A.pid 
                               inner join Bas_AppUser u on isnull(a.eid,BS.EID)=U.EID
							   WHERE A.ProcedureID NOT IN (SELECT NextProcedureID FROM Bill_SelfMadeDispatchBill_ProcedureFlow B 
                               WHERE BillNumberId=@BillnumberId AND B.RelativeProductRowID = A.RelativeProductRowID) 
                               AND A.BillNumberId = @BillnumberId AND A.billtype=707 and bsd.ishandoverrefer = 0 AND BS.ifaudit = 1 ";
        }
        public string HandOverSQL(List<int> ids,bool IsHandOver)
        {
            string Sql = string.Empty;
            // Example: ids null with IsHandOver false takes the else branch. Ids [3,5] with false
            // takes this branch plus the f_split filter, and SendMessage binds @ids as "3,5". Any
            // ids with true takes this branch without the filter, so the ids are ignored.
            if (IsHandOver || (ids != null && ids.Count() > 0))
            {
                Sql = @"select bb.id,bsm.ReceiveEID as eid,U.aguid,U.uguid,bp.fullname as ProcedureName
                          ,p.usercode pusercode,p.fullname as pfullname,BS.BillCode,BS.BillNumberId,BS.BillType  
						 from Bas_AppUser U 
						 inner join Bill_SelfMadeHandOverBill_MultiHandOver bsm on bsm.ReceiveEID =U.EID
						 INNER JOIN Bill_SelfMadeHandOverIndex BS ON  BS.BillNumberId = bsm.BillNumberId AND BS.BillType = bsm.BillType
						 inner join Bill_SelfMadeHandOverBill a on a.ID = bsm.BillId and a.BillType = bsm.BillType and a.BillType = bsm.BillType
						 inner join Bill_SelfMadeHandOverBill bb on bb.BillType = bb.BillType and bb.BillNumberId = a.BillNumberId and a.NextProcedureID = bb.procedureid
						 inner join bas_Procedure bp on bp.procedureid = bb.procedureid
                         inner join bas_ptype p on p.pid = a.pid 
						 where bsm.BillNumberId = @BillnumberId AND bsm.billtype=@BillType ";
                // dbo.f_split breaks the comma-joined @ids string into rows for the IN test.
                if (!IsHandOver)
                { Sql += " and bsm.ID in (SELECT * FROM dbo.f_split(@ids,','))"; }
            }
            else
            {
                // The derived table hand links each handover row back to its source dispatch flow
                // row to obtain RelativeProductRowID, which the NOT IN subquery needs so that
                // steps are only compared within the same product.
                Sql = @"select hand.id,hand.HandOverEID as eid,U.aguid,U.uguid,bp.fullname as ProcedureName
                          ,p.usercode pusercode,p.fullname as pfullname,BS.BillCode,BS.BillNumberId,BS.BillType  
						 from Bas_AppUser U 
					     inner join (select a.pid,a.id,a.ProcedureID,a.NextProcedureID,a.BillNumberId,a.BillType,a.HandOverEID,b.RelativeProductRowID from Bill_SelfMadeHandOverBill a 
						 inner join Bill_SelfMadeDispatchBill_ProcedureFlow  b on  a.FromBillType = b.BillType and a.FromBillNumberID = b.BillNumberId
						 and a.FromBillID = b.ID where a.BillNumberId = @BillnumberId AND a.billtype=@BillType)hand on hand.HandOverEID =U.EID
					     INNER JOIN Bill_SelfMadeHandOverIndex BS ON  BS.BillNumberId = hand.BillNumberId AND BS.BillType = hand.BillType
						 inner join bas_Procedure bp on bp.procedureid = hand.procedureid
                         inner join bas_ptype p on p.pid = hand.pid 
						 where hand.ProcedureID not in (
						 select a.NextProcedureID from Bill_SelfMadeHandOverBill a 
						 inner join Bill_SelfMadeDispatchBill_ProcedureFlow  b on  a.FromBillType = b.BillType and a.FromBillNumberID = b.BillNumberId
						 and a.FromBillID = b.ID where a.BillNumberId = @BillnumberId and hand.RelativeProductRowID = b.RelativeProductRowID
						 ) AND hand.BillNumberId = @BillnumberId AND hand.billtype=@BillType";
            }
            return Sql;
        }
    }
}
