/*
 * Handles the modify path of approving a subcontract return bill. The submitted bill is staged in
 * four global temp tables whose names end in Table_Suffix. Gp_RedWord then reverses the posted
 * bill. The resulting red bill and its posted rows are deleted, the original bill is flagged back
 * to draft, and the staging tables are dropped. DeleteRedBill reads the staged serial table, so
 * CreateModifyTempTable must have run first on the same database. DropModifyTempTable reads the
 * staged index table before dropping it.
 */
using Galbenia;
using Galbenia.Dependency;
using System;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web.Models;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    /// <summary>
    /// 委托加工退货单审核
    /// </summary>
    public partial class SubcontractBackBillSavePassProvider: SubcontractBaseBillPassVchProvider<SubcontractBackBillIndex_SaveDto, SubcontractBackBillIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Runs the base staging first, then creates and fills this bill's own staging tables. The
        /// "##" prefix makes them SQL Server global temp tables, visible to every session, so only
        /// Table_Suffix keeps their names apart.
        /// </summary>
        protected override void CreateModifyTempTable(SubcontractBackBillIndex_SaveDto input, IDbContext db)
        {
            base.CreateModifyTempTable(input, db);

            // Holds one index row plus product, detail and serial rows. The serial table takes
            // both sides and tells them apart by InOrOut.
            var sqlStr = $@"CREATE TABLE ##ModifyTable_SubcontractBackIndex_{Table_Suffix} (BillnumberId BigInt, BillType Int,DealBID INT,PostTime datetime);
                         CREATE TABLE ##ModifyTable_SubcontractBackBill_Product_{Table_Suffix} (BillnumberId BigInt, BillType Int,ID INT,PID INT,KID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),CargoID int,ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SubcontractBackBill_Detail_{Table_Suffix} (BillnumberId BigInt, BillType Int,ID INT,PID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SubcontractBackBill_Serial_{Table_Suffix} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200),InOrOut int );";

            db.Execute(sqlStr);

            // PostTime is not taken from the input but read by a subquery on Bill_SubcontractIndex
            // for the same bill id and type. If no such row exists, the subquery yields NULL.
            sqlStr = $"INSERT INTO ##ModifyTable_SubcontractBackIndex_{Table_Suffix} (BillnumberId, BillType,DealBID,PostTime) VALUES (@BillnumberId,@BillType,@DealBID,(select posttime from Bill_SubcontractIndex where billnumberid=@BillnumberId and billtype=@BillType))";
            db.Execute(sqlStr, input);


            // ShowOrder is bound to the @__RowIndex parameter rather than to a property of the
            // product.
            sqlStr =
                $"INSERT INTO ##ModifyTable_SubcontractBackBill_Product_{Table_Suffix} (BillnumberId, BillType,ID,PID,KID,Qty,FloatQty,CargoID,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@PID,@KID,@Qty,@FloatQty,@CargoID,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)";
            // Stamps every product with the bill's id and integer bill type, because the insert
            // binds @BillnumberId and @BillType from each row, not from the header.
            input.Products.ForEach(a =>
            {
                a.BillNumberID = input.BillNumberID;
                a.BillType = input.BillType.ToInt();
            });
            // Inserts the whole product list with the same statement.
            db.Execute(sqlStr, input.Products);


            sqlStr =
                $"INSERT INTO ##ModifyTable_SubcontractBackBill_Detail_{Table_Suffix} (BillnumberId, BillType,ID,PID,Qty,FloatQty,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@PID,@Qty,@FloatQty,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)";



            // Details get the same header stamping as products so their rows carry the bill's id
            // and type.
            input.Details.ForEach(a =>
            {
                a.BillNumberID = input.BillNumberID;
                a.BillType = input.BillType.ToInt();
            });

            db.Execute(sqlStr, input.Details);

            // Products and details share this one serial table and are marked 0 and 1 in InOrOut.
            sqlStr =
                $"INSERT INTO ##ModifyTable_SubcontractBackBill_Serial_{Table_Suffix} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)";


            // Splits each product's Serial on the 'я' character and flattens the result into one
            // row per piece, keyed to the product's ID with InOrOut 0. For example, "S1яS2" on
            // product 5 gives two rows with BillDetailID 5. An empty Serial still splits into one
            // empty piece, giving one row with an empty serial.
            var ins = input.Products.Select(a => a.Serial.Split('я').Select(b => new { BillnumberId = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, Serial = b, InOrOut = 0 })).SelectMany(a => a);
            db.Execute(sqlStr, ins);


            sqlStr =
                $"INSERT INTO ##ModifyTable_SubcontractBackBill_Serial_{Table_Suffix} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)";


            // Does the same for details, marked with InOrOut 1.
            var outs = input.Details.Select(a => a.Serial.Split('я').Select(b => new { BillnumberId = input.BillNumberID, BillType = input.BillType, BillDetailID = a.ID, Serial = b, InOrOut = 1 })).SelectMany(a => a);
            db.Execute(sqlStr, outs);



        }

        /// <summary>
        /// Red-words the posted bill through the Gp_RedWord stored procedure. It passes the bill as
        /// the blue bill, the session EID, an empty reason and isAllModify 1. It then reads back
        /// the return code and message.
        /// </summary>
        protected override void RedBill(SubcontractBackBillIndex_Entity entity, IDbContext db)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBlueBillNumberID", entity.BillNumberID);
            parameters.Add("@intEID", SessionManager.EID);
            parameters.Add("@strRedReason", "");
            parameters.Add("@intBillType", entity.BillType);
            parameters.Add("@isAllModify", 1);
            parameters.Add("@intReturn",  0,  DbType.Int32,ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

            // Allows the procedure up to 3600 seconds.
            db.Execute("Gp_RedWord", parameters, commandTimeout: 3600, commandType: CommandType.StoredProcedure);
            int result = parameters.Get<int>("@intReturn");
            string message = parameters.Get<string>("@strMsg");
            // Raises an error only when the return code is nonzero and a message was given. A
            // nonzero code with an empty message returns normally.
            if (result != 0 && !string.IsNullOrEmpty(message))
            {
                BillHandleResultException.ThrowError(true, message);
            }
        }

        /// <summary>
        /// Finds each red bill linked to this bill as its blue bill. The query builds an id list of
        /// the form "red,blue", so red 57 and blue 12 give "57,12".
        /// </summary>
        protected override void DeleteRedBill(SubcontractBackBillIndex_Entity entity, IDbContext db)
        {
            string sqlStr = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            var ret = db.Select(sqlStr,parameters);
            // Each link row drives its own round of deletes, using that row's id list.
            foreach (var item in ret)
            {
                var billids = item.GetValue<string>("billids");


                parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", entity.BillNumberID);
                parameters.Add("@BillType", entity.BillType);

                // The first six deletes remove posted rows for both ids from the shared main
                // tables. The serial delete keeps this bill's serials that are still present in
                // the staged serial table. The remaining deletes target this bill type's index,
                // detail, serial, user-defined and Bill_MulAccount tables and exclude
                // @intBillNumberID. With "57,12" for bill 12, only bill 57's rows are removed
                // there. The serial-detail and final deletes have no BillType filter.
                db.Execute(string.Format(@"      
                                    DELETE FROM dbo.main_inoutstocktable WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE FROM dbo.main_listtable WHERE BillNumberId in ({1}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_workshop WHERE BillNumberId in ({2}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_allot WHERE BillNumberId in ({3}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_subcontract WHERE BillNumberId in ({4}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_first WHERE BillNumberId in ({5}) AND BillType=@BillType
                                    delete from Main_InoutPtypeSerial where BillNumberID=@intBillNumberID and BillType=@BillType and not exists (select Serial from ##ModifyTable_SubcontractBackBill_Serial_{6} c where Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial)
	                                
                                    DELETE {7} WHERE BillNumberId in ({8}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {9} WHERE BillNumberId in ({10}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {11} WHERE BillNumberId in ({12}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {13} WHERE BillNumberId in ({14}) AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {15} WHERE BillNumberId in ({16}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {17} WHERE BillNumberId in ({18}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({19}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE {20} WHERE BillNumberId in ({21}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE {22} WHERE BillNumberId in ({23}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE {24} WHERE BillNumberID in({25}) AND BillNumberID NOT IN (@intBillNumberID)

                                    
	                                ",billids,billids,billids,billids,billids,billids,Table_Suffix, entity.BillType.ToBillType().GetIndexTable(), billids ,entity.BillType.ToBillType().GetDetailTable2(), billids , entity.BillType.ToBillType().GetDetailTable(), billids,entity.BillType.ToBillType().GetSerialDetailTable(), billids, entity.BillType.ToBillType().GetUserdefineIndexTable(), billids, entity.BillType.ToBillType().GetUserDefineDetailTable(), billids, billids, entity.BillType.ToBillType().GetUserdefineIndexTable(), billids, entity.BillType.ToBillType().GetUserDefineDetailTable(), billids, entity.BillType.ToBillType().GetSerialDetailTable(), billids), parameters);
            }

            // After the loop, deletes the link rows where this bill is either the blue or the red
            // side.
            sqlStr = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberID);
            parameters.Add("@BillType", entity.BillType);
            db.Execute(sqlStr, parameters);

        }

        /// <summary>
        /// Clears Redword and sets Draft=1 on the index table and both detail tables for this bill
        /// id and type. All three statements run in one batch.
        /// </summary>
        protected override void SetBlueBillDraft(SubcontractBackBillIndex_Entity entity, IDbContext db)
        {
            string sqlStr = $@"UPDATE {entity.BillType.ToBillType().GetIndexTable()} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {entity.BillType.ToBillType().GetDetailTable()} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {entity.BillType.ToBillType().GetDetailTable2()} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            db.Execute(sqlStr, parameters);

        }

        /// <summary>
        /// Removes the Mod_TempTableSuffix rows for the staged bill and then drops all four staging
        /// tables. The delete comes first because it reads the bill id and type from the index
        /// staging table, which the following statement drops.
        /// </summary>
        protected override void DropModifyTempTable(IDbContext db)
        {
            var sqlStr = $@"delete from Mod_TempTableSuffix where billnumberid in (select billnumberid from ##ModifyTable_SubcontractBackIndex_{Table_Suffix}) and billtype in (select billtype from ##ModifyTable_SubcontractBackIndex_{Table_Suffix});
                         drop TABLE ##ModifyTable_SubcontractBackIndex_{Table_Suffix};
                         drop TABLE ##ModifyTable_SubcontractBackBill_Product_{Table_Suffix};
                         drop TABLE ##ModifyTable_SubcontractBackBill_Detail_{Table_Suffix};
                         drop TABLE ##ModifyTable_SubcontractBackBill_Serial_{Table_Suffix};";
            db.Execute(sqlStr);
        }
    }
}
