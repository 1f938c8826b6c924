/*
 * Handles the modify path of a subcontract receive bill: it stages the edited bill in global temp
 * tables, reverses the posted original, and then clears the reversal records.
 * CreateModifyTempTable writes the index row, the product and detail lines and the per-line
 * serials into four ##ModifyTable_* tables named with Table_Suffix. RedBill runs Gp_RedWord on the
 * original (blue) bill. DeleteRedBill removes the resulting red bills and filters serials against
 * the staged rows, so the temp tables must exist while it runs. SetBlueBillDraft returns the blue
 * bill to draft, and DropModifyTempTable removes the staging tables and their Mod_TempTableSuffix
 * entries.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;
using TelriDor.Web.Models;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    public partial class SubContract_ReceiveBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractReceiveBillIndex_SaveDto, Bill_SubcontractIndex_Entity>, IPerThreadDependency
    {
        protected override void CreateModifyTempTable(SubcontractReceiveBillIndex_SaveDto input, IDbContext db)
        {
            // The base staging runs first; the tables below are then created and filled inside the
            // same transaction as everything after them.
            base.CreateModifyTempTable(input, db);
            // The ## prefix makes these global temp tables, which are visible to other sessions.
            // Appending Table_Suffix to every name keeps concurrent modifications from sharing
            // tables, and the same suffix is what the later methods use to find them.
            var strSql = string.Format(@"CREATE TABLE ##ModifyTable_SubcontractIndex_{0} (BillnumberId BigInt, BillType Int,iftrashinstock bit,PostTime datetime);
                         CREATE TABLE ##ModifyTable_SubcontractReceiveBill_Product_{1} (BillnumberId BigInt, BillType Int,ID INT,FinishType int,PID INT,KID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),CargoID int,ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SubcontractReceiveBill_Detail_{2} (BillnumberId BigInt, BillType Int,ID INT,PID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SubcontractReceiveBill_Serial_{3} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200),InOrOut int );", Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix);
            db.Execute(strSql, transaction: db.Transaction);
            // Only the edited bill's keys and its iftrashinstock flag come from the input.
            // PostTime is copied by subquery from the stored Bill_SubcontractIndex row, so it
            // stays null if that bill is not yet saved.
            strSql = string.Format("INSERT INTO ##ModifyTable_SubcontractIndex_{0} (BillnumberId, BillType,iftrashinstock,PostTime) VALUES (@BillnumberId,@BillType,@iftrashinstock,(select posttime from Bill_SubcontractIndex where billnumberid=@BillnumberId and billtype=@BillType))", Table_Suffix);
            db.Execute(strSql, input, transaction: db.Transaction);
            strSql = string.Format("INSERT INTO ##ModifyTable_SubcontractReceiveBill_Product_{0} (BillnumberId, BillType,ID,FinishType,PID,KID,Qty,FloatQty,CargoID,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@FinishType,@PID,@KID,@Qty,@FloatQty,@CargoID,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)", Table_Suffix);
            // The insert binds @BillnumberId and @BillType from each product row, so every row is
            // stamped with the header's keys first. ShowOrder is taken from each row's __RowIndex.
            input.Products.ForEach(a =>
            {
                a.BillNumberID = input.BillNumberID;
                a.BillType = input.BillType.ToInt();
            });
            db.Execute(strSql, input.Products, transaction: db.Transaction);
            strSql = string.Format("INSERT INTO ##ModifyTable_SubcontractReceiveBill_Detail_{0} (BillnumberId, BillType,ID,PID,Qty,FloatQty,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@PID,@Qty,@FloatQty,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)", Table_Suffix);
            // Detail rows are stamped the same way before the insert binds their keys.
            input.Details.ForEach(a =>
            {
                a.BillNumberID = input.BillNumberID;
                a.BillType = input.BillType.ToInt();

            });
            db.Execute(strSql, input.Details, transaction: db.Transaction);
            strSql = string.Format("INSERT INTO ##ModifyTable_SubcontractReceiveBill_Serial_{0} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)", Table_Suffix);
            // Each product's Serial string is split on the 'я' character into one row per piece,
            // tagged InOrOut 0 and keyed by the product line ID. For example, product ID 5 with
            // "A1яA2" yields (5,"A1",0) and (5,"A2",0).
            var ptLst = input.Products.Select(a => a.Serial.Split('я')
                .Select(b => new { BillNumberId = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, Serial = b, InOrOut = 0 }))
                .SelectMany(a => a);
            db.Execute(strSql, ptLst, transaction: db.Transaction);
            strSql = string.Format("INSERT INTO ##ModifyTable_SubcontractReceiveBill_Serial_{0} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)", Table_Suffix);
            // Detail serials are split the same way but tagged InOrOut 1. This is how
            // DeleteRedBill tells product serials from detail serials.
            var pLst = input.Details.Select(a => a.Serial.Split('я')
                .Select(b => new { BillNumberId = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, Serial = b, InOrOut = 1 }))
                .SelectMany(a => a);
            db.Execute(strSql, pLst, transaction: db.Transaction);
        }

        protected override void RedBill(Bill_SubcontractIndex_Entity entity, IDbContext db)
        {
            var parameter = new SqlDbParameters();
            parameter.Add("@intBlueBillNumberID", entity.BillNumberID);
            parameter.Add("@intEID", SessionManager.EID);
            parameter.Add("@strRedReason", "");
            parameter.Add("@intBillType", entity.BillType);
            parameter.Add("@isAllModify", 1);
            parameter.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            parameter.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            var o = db.Execute("Gp_RedWord", parameter, db.Transaction, 3600, CommandType.StoredProcedure);
            var intReturn = parameter.Get<Int32>("@intReturn");
            string strMsg = parameter.Get<string>("@strMsg");
            // An error is raised only when the procedure returns a nonzero code together with a
            // nonempty message. A nonzero code with an empty message is not raised here and the
            // save carries on.
            if (intReturn != 0 && !string.IsNullOrEmpty(strMsg))
            {
                BillHandleResultException.ThrowError(true, strMsg);
            }
        }

        /// <summary>
        /// 删除红冲相关单据
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        protected override void DeleteRedBill(Bill_SubcontractIndex_Entity entity, IDbContext db)
        {
            // Each Main_RedWordBill row where this bill is the blue side produces one comma list.
            // For example, red 12 paired with blue 10 gives "12,10", which is spliced into the IN
            // clauses below.
            var strSql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            var parameter = new SqlDbParameters();
            parameter.Add("@intBillNumberID", entity.BillNumberID);
            parameter.Add("@intBillType", entity.BillType);
            var data = db.Select(strSql, parameter, db.Transaction);
            foreach (IHashObject item in data)
            {
                var ids = item.GetValue<string>("billids");
                parameter = new SqlDbParameters();
                parameter.Add("@intBillNumberID", entity.BillNumberID);
                parameter.Add("@BillType", entity.BillType);
                // The stock ledger and list tables lose the rows of both the red and the blue
                // bill. Serials of the red bill are dropped outright. The blue bill keeps only
                // serials still present in the staged serial table, and it also loses product-side
                // (InOrOut 0) serials on FinishType 2 lines when the staged index has
                // iftrashinstock = 1. The bill's own index, detail, user-defined and multi-account
                // tables lose only the red rows, because BillNumberID NOT IN (@intBillNumberID)
                // protects the blue bill. The serial detail deletes carry no BillType filter.
                db.Execute($@"      
                                    DELETE FROM dbo.main_inoutstocktable WHERE BillNumberId in ({ids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_listtable WHERE BillNumberId in ({ids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_workshop WHERE BillNumberId in ({ids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_allot WHERE BillNumberId in ({ids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_subcontract WHERE BillNumberId in ({ids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_first WHERE BillNumberId in ({ids}) AND BillType=@BillType
                                    DELETE Main_InoutPtypeSerial  WHERE BillNumberId in ({ids}) AND BillType=@BillType  AND BillNumberID<>@intBillNumberID
	                                delete from Main_InoutPtypeSerial where BillNumberID=@intBillNumberID and BillType=@BillType and not exists (select Serial from ##ModifyTable_SubcontractReceiveBill_Serial_{Table_Suffix} c where Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial)
		                            --删除正转废的
                                    delete from Main_InoutPtypeSerial where BillNumberID=@intBillNumberID and BillType=@BillType and exists (select Serial from ##ModifyTable_SubcontractReceiveBill_Serial_{Table_Suffix} c inner join ##ModifyTable_SubcontractReceiveBill_Product_{Table_Suffix} d ON c.BillNumberID=d.BillNumberId AND c.BillDetailID=d.ID inner join ##ModifyTable_SubcontractIndex_{Table_Suffix} e on d.billnumberid=e.billnumberid and e.billtype=d.billtype where d.FinishType=2 and e.iftrashinstock=1 and Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial and c.inorout=0)

                                    DELETE {BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({ids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetDetailTable2(entity.BillType.ToBillType())} WHERE BillNumberId in ({ids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({ids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetSerialDetailTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({ids}) AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetUserdefineIndexTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({ids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetUserDefineDetailTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({ids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({ids}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE {BillTypeOfTable.GetUserdefineIndexTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({ids}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE {BillTypeOfTable.GetUserDefineDetailTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({ids}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE {BillTypeOfTable.GetSerialDetailTable(entity.BillType.ToBillType())} WHERE BillNumberID in({ids}) AND BillNumberID NOT IN (@intBillNumberID)

                                    
	                                ", parameter, db.Transaction);
            }
            // After the loop, every red-word link in which this bill is either the blue or the red
            // side is removed. The bill is therefore not paired again on a later pass.
            strSql = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parameter = new SqlDbParameters();
            parameter.Add("@BillNumberId", entity.BillNumberID);
            parameter.Add("@BillType", entity.BillType);
            db.Execute(strSql, parameter, db.Transaction);
        }


        /// <summary>
        /// Resets the blue bill's index and both detail tables to Redword = 0 and Draft = 1. The
        /// table names come from BillTypeOfTable for the entity's bill type, so the statement
        /// updates whichever tables that bill type maps to.
        /// </summary>
        protected override void SetBlueBillDraft(Bill_SubcontractIndex_Entity entity, IDbContext db)
        {
            string strSql = $@"UPDATE {BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType())} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType()) } SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {BillTypeOfTable.GetDetailTable2(entity.BillType.ToBillType()) } SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";
            var parameter = new SqlDbParameters();
            parameter.Add("@intBillNumberID", entity.BillNumberID);
            parameter.Add("@intBillType", entity.BillType);
            db.Execute(strSql, parameter, db.Transaction);
        }


        protected override void DropModifyTempTable(IDbContext db)
        {
            // The Mod_TempTableSuffix cleanup reads the bill keys from the staged index table, so
            // it must run before that table is dropped. Any of the four tables that is missing
            // makes its drop statement fail.
            var strSql = $@"delete from Mod_TempTableSuffix where billnumberid in (select billnumberid from ##ModifyTable_SubcontractIndex_{Table_Suffix}) and billtype in (select billtype from ##ModifyTable_SubcontractIndex_{Table_Suffix});
                         drop TABLE ##ModifyTable_SubcontractIndex_{Table_Suffix};
                         drop TABLE ##ModifyTable_SubcontractReceiveBill_Product_{Table_Suffix};
                         drop TABLE ##ModifyTable_SubcontractReceiveBill_Detail_{Table_Suffix};
                         drop TABLE ##ModifyTable_SubcontractReceiveBill_Serial_{Table_Suffix};";
            db.Execute(strSql, transaction: db.Transaction);
        }

    }
}
