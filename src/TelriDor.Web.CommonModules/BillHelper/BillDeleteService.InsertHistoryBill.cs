/*
 * Before a bill is deleted, this code copies its rows into log tables as JSON, keyed by bill id,
 * bill type and bill code. It first looks up the bill type's configured table names in
 * Sys_billname. Each configured table is read and logged, then a fixed set of stock, list,
 * attachment and print tables is read and logged. For some stock tables it also copies the
 * non-red-word rows into Main_InOut_Del. Every query and insert runs on the caller's dbContext and
 * its current transaction, so a caller can commit or roll back the whole snapshot together with
 * the delete that follows it.
 */
using System.Linq;
using Galbenia.Web.Script;
using System.Data;
using JalviTec.ORM;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public partial class BillDeleteService : Galbenia.Web.Ajax.WebService
    {
        /// <summary>
        /// 删除时将与单据相关的数据插入历史表
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        /// <param name="dbContext"></param>
        public void InsertHistoryBill(long billnumberid, int billtype, string billcode, int draft, int redWord, int EID, IDbContext dbContext)
        {
            // A bill code is looked up with GetBillCode only when none was given and the id is
            // positive. With billnumberid 0 or below and no code, the empty or null code is
            // written to every log row as is.
            if (string.IsNullOrEmpty(billcode) && billnumberid > 0)
            {
                billcode = GetBillCode(billnumberid, billtype);
            }

            //从billname表中查询单据所对应的表名
            string sql = @"select IndexTable,DetailTable,DetailTable2,UserDefineIndexTable,UserDefineDetailTable,SerialDetailTable 
                from Sys_billname where billtype = @BillType";
            // One parameter collection serves almost every statement below. Entries added for one
            // insert are still present when later selects and inserts run with it.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillType", billtype);
            // Only the first matching configuration row is used. If the bill type has no row,
            // nothing is logged at all, including the stock, list, attachment and print tables,
            // because every block sits inside this check.
            IHashObject hash = dbContext.SelectFirstRow(sql, parameters, dbContext.Transaction);
            if (hash != null && hash.Count > 0)
            {
                // These two values are added only once a configuration row is found. They feed the
                // WHERE clauses of all later selects, and @RedWord fills the RedWord column of
                // every log insert, while the selects themselves do not filter on it.
                parameters.Add("@BillNumberId", billnumberid);
                parameters.Add("@RedWord", redWord);

                //主表
                string tableName = hash.GetValue<string>("indextable");
                // An empty or missing index table name for this bill type skips the index snapshot
                // without error.
                if (!string.IsNullOrEmpty(tableName))
                {
                    // The table name comes from the configuration row and is joined into the SQL
                    // text, because a table name cannot be passed as a parameter. Only the bill
                    // type and id are bound as parameters.
                    sql = "select * from " + tableName + " where billtype = @BillType and billnumberid = @BillNumberId";
                    DataTable dt = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                    // The whole result set becomes one JSON string, so each source table gives at
                    // most one log row, however many rows the bill has there.
                    string json = DataTableToJson(dt);
                    // When DataTableToJson returns null or empty, no log row is written for this
                    // table. The configured-table blocks rely on this check alone and do not test
                    // the row count first.
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Index(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        // The insert values go into the same collection the select just used, so
                        // @BillType and the bill id already in it supply those insert columns.
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", tableName);
                        // SourceTable stores the configured table name, so a reader of the log can
                        // tell which physical table the JSON came from.
                        dbContext.Execute(sql, parameters, dbContext.Transaction);
                    }
                }

                //从表
                tableName = hash.GetValue<string>("detailtable");
                // The detail table is handled exactly like the index table, except for the log
                // table it writes to.
                if (!string.IsNullOrEmpty(tableName))
                {
                    // Same filter as the index read: rows must match both the bill type and the
                    // bill id.
                    sql = "select * from " + tableName + " where billtype = @BillType and billnumberid = @BillNumberId";
                    DataTable dt = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                    string json = DataTableToJson(dt);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // Both detail tables write to one log table, and the DetailType column
                        // tells their snapshots apart.
                        sql = @"insert into Bill_DeleteOperateLog_Detail(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,DetailType,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@DetailType,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        // The tag "DetailTable" marks rows that came from the first detail table
                        // configured for this bill type.
                        parameters.Add("@DetailType", "DetailTable");
                        parameters.Add("@SourceTable", tableName);
                        dbContext.Execute(sql, parameters, dbContext.Transaction);
                    }
                }

                //从表2
                tableName = hash.GetValue<string>("detailtable2");
                // A bill type with no second detail table in Sys_billname simply skips this block.
                if (!string.IsNullOrEmpty(tableName))
                {
                    sql = "select * from " + tableName + " where billtype = @BillType and billnumberid = @BillNumberId";
                    DataTable dt = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                    string json = DataTableToJson(dt);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Detail(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,DetailType,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@DetailType,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        // The tag "DetailTable2" separates these rows from the first detail
                        // table's rows in the shared detail log.
                        parameters.Add("@DetailType", "DetailTable2");
                        parameters.Add("@SourceTable", tableName);
                        dbContext.Execute(sql, parameters, dbContext.Transaction);
                    }
                }

                //自定义主表
                tableName = hash.GetValue<string>("userdefineindextable");
                // User-defined index data is optional per bill type and is skipped when no table
                // is configured.
                if (!string.IsNullOrEmpty(tableName))
                {
                    sql = "select * from " + tableName + " where billtype = @BillType and billnumberid = @BillNumberId";
                    DataTable dt = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                    string json = DataTableToJson(dt);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // User-defined index and detail snapshots share one log table, told apart
                        // by UserDefineType.
                        sql = @"insert into Bill_DeleteOperateLog_UserDefine(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,UserDefineType,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@UserDefineType,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        // The tag "UserDefineIndex" marks the snapshot of the user-defined index
                        // table.
                        parameters.Add("@UserDefineType", "UserDefineIndex");
                        parameters.Add("@SourceTable", tableName);
                        dbContext.Execute(sql, parameters, dbContext.Transaction);
                    }
                }

                //自定义从表
                tableName = hash.GetValue<string>("userdefinedetailtable");
                // The user-defined detail table follows the same steps as the user-defined index
                // table above.
                if (!string.IsNullOrEmpty(tableName))
                {
                    sql = "select * from " + tableName + " where billtype = @BillType and billnumberid = @BillNumberId";
                    DataTable dt = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                    string json = DataTableToJson(dt);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_UserDefine(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,UserDefineType,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@UserDefineType,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        // The tag "UserDefineDetail" marks the snapshot of the user-defined detail
                        // table in the shared user-defined log.
                        parameters.Add("@UserDefineType", "UserDefineDetail");
                        parameters.Add("@SourceTable", tableName);
                        dbContext.Execute(sql, parameters, dbContext.Transaction);
                    }
                }

                //序列号
                tableName = hash.GetValue<string>("serialdetailtable");
                // The serial number snapshot goes to its own log table,
                // Bill_DeleteOperateLog_Serial.
                if (!string.IsNullOrEmpty(tableName))
                {
                    // Unlike the other configured tables, this filter uses only the bill id. Every
                    // serial row with that id is captured, whatever its bill type.
                    sql = "select * from " + tableName + " where billnumberid = @BillNumberId";
                    DataTable dt = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                    string json = DataTableToJson(dt);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // The serial log has no type column, because only one serial table is
                        // configured per bill type.
                        sql = @"insert into Bill_DeleteOperateLog_Serial(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", tableName);
                        dbContext.Execute(sql, parameters, dbContext.Transaction);
                    }
                }
                #region 物流
                // The stock tables below are fixed names, queried for every bill type that has a
                // configuration row, whether or not the bill touches stock.
                sql = "select * from dbo.Main_InOutStockTable where billtype = @BillType and billnumberid = @BillNumberId";
                DataTable stockTable = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                // An empty result skips both the JSON conversion and the insert. For a bill with
                // no stock rows in this table, nothing is logged from it.
                if (stockTable.Rows.Count > 0)
                {
                    string json = DataTableToJson(stockTable);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // Every fixed table in this section logs to Bill_DeleteOperateLog_Others.
                        // SourceTable holds a literal label, since no configuration row names
                        // these tables.
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", "Main_InOutStockTable");
                        dbContext.Execute(sql, parameters, dbContext.Transaction);

                        // Besides the JSON snapshot, the rows are copied column by column into
                        // Main_InOut_Del. The literal RedWord=0 limits the copy to rows with red
                        // word 0, whatever redWord was passed in.
                        sql = @"INSERT Main_InOut_Del(BillNumberId,BillDate,BillTime,BillType,ID,SortID,PID,IsProduct,RelativeProductRowID,RedWord,PostTime)
                        SELECT BillNumberId,BillDate,BillTime,BillType,ID,SortID,PID,IsProduct,RelativeProductRowID,RedWord,PostTime
                        FROM Main_InOutStockTable
                        WHERE BillNumberId=@billnumberid AND BillType=@billtype AND RedWord=0 ";
                        // A fresh collection holds only the two values this copy statement uses,
                        // separate from the shared collection with its many accumulated entries.
                        SqlDbParameters parameters1 = new SqlDbParameters();
                        parameters1.Add("@billnumberid", billnumberid);
                        parameters1.Add("@billtype", billtype);
                        dbContext.Execute(sql, parameters1, dbContext.Transaction);

                    }
                }
                // The allot stock table is read with the same bill type and id filter as the main
                // stock table.
                sql = "select * from dbo.Main_InOutStockTable_Allot where billtype = @BillType and billnumberid = @BillNumberId";
                stockTable = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                if (stockTable.Rows.Count > 0)
                {
                    string json = DataTableToJson(stockTable);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", "Main_InOutStockTable_Allot");
                        dbContext.Execute(sql, parameters, dbContext.Transaction);

                        // The constant 1 is written into IsAllot to mark copied rows as coming
                        // from the allot table. Unlike the main stock copy, IsProduct and
                        // RelativeProductRowID are not carried over.
                        sql = @"INSERT Main_InOut_Del(BillNumberId,BillDate,BillTime,BillType,ID,SortID,PID,IsAllot,RedWord,PostTime)
                        SELECT BillNumberId,BillDate,BillTime,BillType,ID,SortID,PID,1,RedWord,PostTime
                        FROM Main_InOutStockTable_Allot
                        WHERE BillNumberId=@billnumberid AND BillType=@billtype AND RedWord=0 ";
                        // As in the main stock copy, a separate two-value collection supplies the
                        // bill id and type for the insert-select.
                        SqlDbParameters parameters1 = new SqlDbParameters();
                        parameters1.Add("@billnumberid", billnumberid);
                        parameters1.Add("@billtype", billtype);
                        dbContext.Execute(sql, parameters1, dbContext.Transaction);

                    }
                }
                // This block queries Main_InOutStockTable_Allot again and logs the result under
                // the label Main_InOutStockTable_Allot_First. It makes no Main_InOut_Del copy.
                sql = "select * from dbo.Main_InOutStockTable_Allot where billtype = @BillType and billnumberid = @BillNumberId";
                stockTable = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                if (stockTable.Rows.Count > 0)
                {
                    string json = DataTableToJson(stockTable);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        // The label stored here differs from the table name in the select above,
                        // so the log row names Main_InOutStockTable_Allot_First as its source.
                        parameters.Add("@SourceTable", "Main_InOutStockTable_Allot_First");
                        dbContext.Execute(sql, parameters, dbContext.Transaction);

                    }
                }
                // The First stock table is only snapshotted as JSON; no rows from it are copied
                // into Main_InOut_Del.
                sql = "select * from dbo.Main_InOutStockTable_First where billtype = @BillType and billnumberid = @BillNumberId";
                stockTable = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                if (stockTable.Rows.Count > 0)
                {
                    string json = DataTableToJson(stockTable);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", "Main_InOutStockTable_First");
                        dbContext.Execute(sql, parameters, dbContext.Transaction);

                    }
                }
                // The subcontract stock table is read with the same bill type and id filter as the
                // other stock tables.
                sql = "select * from dbo.Main_InOutStockTable_Subcontract where billtype = @BillType and billnumberid = @BillNumberId";
                stockTable = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                if (stockTable.Rows.Count > 0)
                {
                    string json = DataTableToJson(stockTable);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", "Main_InOutStockTable_Subcontract");
                        dbContext.Execute(sql, parameters, dbContext.Transaction);

                        // The constant 1 in IsSubcontract marks copied rows as subcontract stock,
                        // while IsProduct and RelativeProductRowID are carried over from the
                        // source rows.
                        sql = @"INSERT Main_InOut_Del(BillNumberId,BillDate,BillTime,BillType,ID,SortID,PID,IsSubcontract,IsProduct,RelativeProductRowID,RedWord,PostTime)
                        SELECT BillNumberId,BillDate,BillTime,BillType,ID,SortID,PID,1,IsProduct,RelativeProductRowID,RedWord,PostTime
                        FROM Main_InOutStockTable_Subcontract
                        WHERE BillNumberId=@billnumberid AND BillType=@billtype AND RedWord=0 ";
                        // Again only the bill id and type are bound, in their own collection, for
                        // this copy.
                        SqlDbParameters parameters1 = new SqlDbParameters();
                        parameters1.Add("@billnumberid", billnumberid);
                        parameters1.Add("@billtype", billtype);
                        dbContext.Execute(sql, parameters1, dbContext.Transaction);
                    }
                }
                // The workshop stock table follows the same pattern as the subcontract table.
                sql = "select * from dbo.Main_InOutStockTable_WorkShop where billtype = @BillType and billnumberid = @BillNumberId";
                stockTable = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                if (stockTable.Rows.Count > 0)
                {
                    string json = DataTableToJson(stockTable);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", "Main_InOutStockTable_WorkShop");
                        dbContext.Execute(sql, parameters, dbContext.Transaction);

                        // The constant 1 in IsWorkShop tags these copies. Together with IsAllot
                        // and IsSubcontract, this flag tells Main_InOut_Del which stock table each
                        // row came from, while rows from the main stock table set none of the
                        // three.
                        sql = @"INSERT Main_InOut_Del(BillNumberId,BillDate,BillTime,BillType,ID,SortID,PID,IsWorkShop,IsProduct,RelativeProductRowID,RedWord,PostTime)
                        SELECT BillNumberId,BillDate,BillTime,BillType,ID,SortID,PID,1,IsProduct,RelativeProductRowID,RedWord,PostTime
                        FROM Main_InOutStockTable_WorkShop
                        WHERE BillNumberId=@billnumberid AND BillType=@billtype AND RedWord=0 ";
                        // The workshop copy also binds only the bill id and type, in a collection
                        // of its own.
                        SqlDbParameters parameters1 = new SqlDbParameters();
                        parameters1.Add("@billnumberid", billnumberid);
                        parameters1.Add("@billtype", billtype);
                        dbContext.Execute(sql, parameters1, dbContext.Transaction);
                    }
                }
                #endregion

                //Main_ListTable
                string tableNameOther = "Main_ListTable";
                // The list table is read for every configured bill type and logged to the shared
                // Others log under the label Main_ListTable.
                sql = "select * from dbo.Main_ListTable where billtype = @BillType and billnumberid = @BillNumberId ";
                DataTable dtList = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                // A bill with no rows in Main_ListTable adds no log row for it.
                if (dtList.Rows.Count > 0)
                {
                    string json = DataTableToJson(dtList);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", tableNameOther);
                        dbContext.Execute(sql, parameters, dbContext.Transaction);

                    }
                }

                //Bill_AttachFiles
                tableNameOther = "Bill_AttachFiles";
                // Attachment records for the bill are captured the same way, as one JSON row in
                // the Others log.
                sql = "select * from dbo.Bill_AttachFiles where billtype = @BillType and billnumberid = @BillNumberId ";
                DataTable dtBill_AttachFiles = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                if (dtBill_AttachFiles.Rows.Count > 0)
                {
                    string json = DataTableToJson(dtBill_AttachFiles);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", tableNameOther);
                        dbContext.Execute(sql, parameters, dbContext.Transaction);
                    }
                }

                //Bill_PrintRecord
                tableNameOther = "Bill_PrintRecord";
                // Only print records with PrintType 0 are captured. Records of any other print
                // type for this bill are not logged.
                sql = "select * from dbo.Bill_PrintRecord where billtype = @BillType and billnumberid = @BillNumberId and PrintType = 0";
                DataTable dtBill_PrintRecord = dbContext.QueryDataTable(sql, parameters, dbContext.Transaction);
                // When no matching print records exist, the method ends without writing a print
                // snapshot.
                if (dtBill_PrintRecord.Rows.Count > 0)
                {
                    string json = DataTableToJson(dtBill_PrintRecord);
                    if (!string.IsNullOrEmpty(json))
                    {
                        sql = @"insert into Bill_DeleteOperateLog_Others(OperateEID,BillnumberId,BillType,BillCode,Draft,SourceTable,RedWord,JSONContent) 
                            values (@OperateEID,@BillnumberId,@BillType,@BillCode,@Draft,@SourceTable,@RedWord,@JSONContent)";
                        parameters.Add("@OperateEID", EID);
                        parameters.Add("@BillCode", billcode);
                        parameters.Add("@Draft", draft);
                        parameters.Add("@JSONContent", json);
                        parameters.Add("@SourceTable", tableNameOther);
                        dbContext.Execute(sql, parameters, dbContext.Transaction);
                    }
                }
            }
        }
    }
}
