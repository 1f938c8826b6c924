/*
 * Saves, reads and deletes procedure master records, working through stored procedures and direct
 * SQL. Every public method creates a new context from the injected factory, stores it in the
 * IDbContext property and disposes it when its using block ends, so no connection outlives a call.
 * EditProcedure packs the fifty user-defined fields into a one-row table and sends it with the
 * scalar fields to GP_InsertProcedure, then returns the procedure's output message.
 * DeleteAllProcedure calls DeleteProcedure once per item and collects failures instead of stopping
 * at the first one. DeleteProcedure replaces the shared IDbContext property with its own context.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Repository;
using JalviTec.ORM;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.Manufacture.Core.Domain.Base.Procedure;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Procedure
{
    /// <summary>
    /// Transient service, so each resolution gets a new instance and its own IDbContext property.
    /// </summary>
    public class ProcedureService : IProcedureService, ITransientDependency
    {
        /// <summary>
        /// Factory passed in through the constructor; it is used to create a new context at the
        /// start of every method.
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            get;
        }

        /// <summary>
        /// Holds the context of the method currently running. Each method assigns it before use,
        /// and it points to a disposed context once that method's using block has ended.
        /// </summary>
        protected IDbContext IDbContext
        {
            get;
            set;
        }

        public ProcedureService(IDbContextFactory dbContextFactory)
        {
            this.DbContextFacotry = dbContextFactory;
        }

        public string EditProcedure(ProcedureDto dto)
        {
            // Column layout of the table-valued parameter: rowid, then UD1 to UD50, 51 columns in
            // all. The row writes below use lowercase names such as "ud1". These still resolve
            // because a DataTable column lookup falls back to a case-insensitive match when no
            // exact match exists.
            string[] arr = new string[51]
            {
                "rowid",
                "UD1",
                "UD2",
                "UD3",
                "UD4",
                "UD5",
                "UD6",
                "UD7",
                "UD8",
                "UD9",
                "UD10",
                "UD11",
                "UD12",
                "UD13",
                "UD14",
                "UD15",
                "UD16",
                "UD17",
                "UD18",
                "UD19",
                "UD20",
                "UD21",
                "UD22",
                "UD23",
                "UD24",
                "UD25",
                "UD26",
                "UD27",
                "UD28",
                "UD29",
                "UD30",
                "UD31",
                "UD32",
                "UD33",
                "UD34",
                "UD35",
                "UD36",
                "UD37",
                "UD38",
                "UD39",
                "UD40",
                "UD41",
                "UD42",
                "UD43",
                "UD44",
                "UD45",
                "UD46",
                "UD47",
                "UD48",
                "UD49",
                "UD50"
            };
            DataTable dataTable = new DataTable();
            string[] array = arr;
            foreach (string columnName in array)
            {
                DataColumn column = new DataColumn(columnName);
                dataTable.Columns.Add(column);
            }

            var customData = dto.CustomData;
            // A row is added only when at least one field holds data. UD1–UD10 and UD31–UD50 count
            // when they are non-null. UD11–UD30 count only when they are non-null and non-empty.
            // For example, if UD12 is "" and every other field is null, no row is added and the
            // table is sent with its columns but zero rows.
            if (customData != null && (customData.UD1 != null || customData.UD2 != null || customData.UD3 != null || customData.UD4 != null || customData.UD5 != null || customData.UD6 != null || customData.UD7 != null || customData.UD8 != null || customData.UD9 != null || customData.UD10 != null || !string.IsNullOrEmpty(customData.UD11) || !string.IsNullOrEmpty(customData.UD12) || !string.IsNullOrEmpty(customData.UD13) || !string.IsNullOrEmpty(customData.UD14) || !string.IsNullOrEmpty(customData.UD15) || !string.IsNullOrEmpty(customData.UD16) || !string.IsNullOrEmpty(customData.UD17) || !string.IsNullOrEmpty(customData.UD18) || !string.IsNullOrEmpty(customData.UD19) || !string.IsNullOrEmpty(customData.UD20) || !string.IsNullOrEmpty(customData.UD21) || !string.IsNullOrEmpty(customData.UD22) || !string.IsNullOrEmpty(customData.UD23) || !string.IsNullOrEmpty(customData.UD24) || !string.IsNullOrEmpty(customData.UD25) || !string.IsNullOrEmpty(customData.UD26) || !string.IsNullOrEmpty(customData.UD27) || !string.IsNullOrEmpty(customData.UD28) || !string.IsNullOrEmpty(customData.UD29) || !string.IsNullOrEmpty(customData.UD30) || customData.UD31 != null || customData.UD32 != null || customData.UD33 != null || customData.UD34 != null || customData.UD35 != null || customData.UD36 != null || customData.UD37 != null || customData.UD38 != null || customData.UD39 != null || customData.UD40 != null || customData.UD41 != null || customData.UD42 != null || customData.UD43 != null || customData.UD44 != null || customData.UD45 != null || customData.UD46 != null || customData.UD47 != null || customData.UD48 != null || customData.UD49 != null || customData.UD50 != null))
            {
                DataRow dataRow = dataTable.NewRow();
                // At most one row is ever added, so rowid is always 1.
                dataRow["rowid"] = 1;
                dataRow["ud1"] = customData.UD1;
                dataRow["ud2"] = customData.UD2;
                dataRow["ud3"] = customData.UD3;
                dataRow["ud4"] = customData.UD4;
                dataRow["ud5"] = customData.UD5;
                dataRow["ud6"] = customData.UD6;
                dataRow["ud7"] = customData.UD7;
                dataRow["ud8"] = customData.UD8;
                dataRow["ud9"] = customData.UD9;
                dataRow["ud10"] = customData.UD10;
                dataRow["ud11"] = customData.UD11;
                dataRow["ud12"] = customData.UD12;
                dataRow["ud13"] = customData.UD13;
                dataRow["ud14"] = customData.UD14;
                dataRow["ud15"] = customData.UD15;
                dataRow["ud16"] = customData.UD16;
                dataRow["ud17"] = customData.UD17;
                dataRow["ud18"] = customData.UD18;
                dataRow["ud19"] = customData.UD19;
                dataRow["ud20"] = customData.UD20;
                dataRow["ud21"] = customData.UD21;
                dataRow["ud22"] = customData.UD22;
                dataRow["ud23"] = customData.UD23;
                dataRow["ud24"] = customData.UD24;
                dataRow["ud25"] = customData.UD25;
                dataRow["ud26"] = customData.UD26;
                dataRow["ud27"] = customData.UD27;
                dataRow["ud28"] = customData.UD28;
                dataRow["ud29"] = customData.UD29;
                dataRow["ud30"] = customData.UD30;
                dataRow["ud31"] = customData.UD31;
                dataRow["ud32"] = customData.UD32;
                dataRow["ud33"] = customData.UD33;
                dataRow["ud34"] = customData.UD34;
                dataRow["ud35"] = customData.UD35;
                dataRow["ud36"] = customData.UD36;
                dataRow["ud37"] = customData.UD37;
                dataRow["ud38"] = customData.UD38;
                dataRow["ud39"] = customData.UD39;
                dataRow["ud40"] = customData.UD40;
                dataRow["ud41"] = customData.UD41;
                dataRow["ud42"] = customData.UD42;
                dataRow["ud43"] = customData.UD43;
                dataRow["ud44"] = customData.UD44;
                dataRow["ud45"] = customData.UD45;
                dataRow["ud46"] = customData.UD46;
                dataRow["ud47"] = customData.UD47;
                dataRow["ud48"] = customData.UD48;
                dataRow["ud49"] = customData.UD49;
                dataRow["ud50"] = customData.UD50;
                dataTable.Rows.Add(dataRow);
            }

            // The new context goes to both the local and the property; the calls below use the
            // property, and the using disposes the same object.
            using (IDbContext iDbContext = this.IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@ProcedureID", dto.ProcedureID);
                // An empty or null ParID is replaced by "00000" before it is sent.
                sdp.Add("@ParId", (!string.IsNullOrEmpty(dto.ParID)) ? dto.ParID : "00000");
                sdp.Add("@Type", dto.Type);
                sdp.Add("@UserCode", dto.UserCode);
                sdp.Add("@FullName", dto.FullName);
                // The operator comes from the session's EID, not from the dto.
                sdp.Add("@operatorid", SessionManager.EID);
                sdp.Add("@Remarks", dto.Remarks);
                sdp.Add("@WID", dto.WID);
                sdp.Add("@WorkGroupID", dto.WorkGroupID);
                sdp.Add("@EquipmentID", dto.EquipmentID);
                sdp.Add("@StandardHours", dto.StandardHours);
                sdp.Add("@PrepareHours", dto.PrepareHours);
                sdp.Add("@PricingType", dto.PricingType);
                sdp.Add("@SalaryHor", dto.SalaryHor);
                sdp.Add("@Salary", dto.Salary);
                sdp.Add("@name", dto.Name);
                sdp.Add("@pycode", dto.PyCode);
                sdp.Add("@TB_UserDefine", dataTable);
                // Output parameter holding a string of up to 100 characters. Its input value 0 is
                // overwritten by the procedure.
                sdp.Add("@msg", 0, DbType.String, ParameterDirection.Output, 100);
                IDbContext.Execute("GP_InsertProcedure",
                               param: sdp,
                               transaction: null,
                               commandTimeout: null,
                               commandType: CommandType.StoredProcedure);
                // Read after Execute returns, because output values are only filled in once the
                // command has run.
                return sdp.Get<string>("@msg");
            }
        }

        /// <summary>
        /// Returns the first row for the given ID, with the workshop, work group and equipment
        /// names added through left joins. A missing reference leaves only that name null and does
        /// not drop the row.
        /// </summary>
        public IHashObject GetProcedureItem(int ProcedureID)
        {
            using (IDbContext iDbContext = this.IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@ProcedureID", ProcedureID);

                IHashObject result = this.IDbContext.SelectFirstRow("select p.*,w.FullName as wname,wg.FullName as workgroupname,e.FullName as ename from Bas_Procedure p left join Bas_Workshop w on p.WID=w.WID left join Bas_WorkGroup wg on p.WorkGroupID=wg.WorkGroupID left join Bas_Equipment e on p.EquipmentID=e.EquipmentID  where p.ProcedureID=@ProcedureID", sdp);
                // A null result means no procedure has this ID, and callers receive null.
                if (result == null)
                {
                    return null;
                }
                return result;
            }
        }

        /// <summary>
        /// Deletes each item in turn and returns one entry for each item that failed, holding the
        /// exception message and the item's fullname. An empty list means every deletion succeeded.
        /// </summary>
        public List<Galbenia.Web.Script.HashObject> DeleteAllProcedure(HashObjectList data)
        {
            List<HashObject> list = new List<HashObject>();
            // The loop does not use this context directly. Each DeleteProcedure call creates and
            // disposes its own context and overwrites the IDbContext property.
            using (IDbContext iDbContext = this.IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject item in data)
                {
                    try
                    {
                        // An item with no "typeid" key is passed on as "".
                        string value = item.GetValue<string>("typeid", "");
                        this.DeleteProcedure(value);
                    }
                    catch (Exception ex)
                    {
                        HashObject hashObject = new HashObject();
                        hashObject["error"] = ex.Message;
                        hashObject["fullname"] = item.GetValue<string>("fullname", "");
                        list.Add(hashObject);
                    }
                }
                return list;
            }
        }

        public void DeleteProcedure(string typeid)
        {
            using (IDbContext iDbContext = this.IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@typeid", typeid);
                sdp.Add("@Type", 3);
                IDbContext.Execute("GP_DeleteWorkBase",
                               param: sdp,
                               transaction: null,
                               commandTimeout: null,
                               commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Reads the single user-defined row for a procedure. UD1–UD30 are returned as stored, and
        /// UD31–UD50 are converted to float in SQL so they arrive as floating-point values.
        /// </summary>
        public IHashObject GetProcedureUserDefine(int ProcedureID)
        {
            using (IDbContext iDbContext = this.IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@ProcedureID", ProcedureID);
                string sql = @"SELECT TOP 1 ProcedureID ,
 UD1 ,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
 Convert(float, UD31) AS UD31, Convert(float, UD32) AS UD32, Convert(float, UD33) AS UD33, Convert(float, UD34) AS UD34, Convert(float, UD35) AS UD35,
 Convert(float, UD36) AS UD36, Convert(float, UD37) AS UD37, Convert(float, UD38) AS UD38, Convert(float, UD39) AS UD39, Convert(float, UD40) AS UD40,
 Convert(float, UD41) AS UD41, Convert(float, UD42) AS UD42, Convert(float, UD43) AS UD43, Convert(float, UD44) AS UD44, Convert(float, UD45) AS UD45,
 Convert(float, UD46) AS UD46, Convert(float, UD47) AS UD47, Convert(float, UD48) AS UD48, Convert(float, UD49) AS UD49, Convert(float, UD50) AS UD50
from dbo.Bas_Procedure_UserDefine where ProcedureID = @ProcedureID";
                IHashObject result = this.IDbContext.SelectFirstRow(sql, sdp);
                return result;
            }
        }
    }
}
