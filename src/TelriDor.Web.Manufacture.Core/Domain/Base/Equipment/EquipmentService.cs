/*
 * Stores, reads and deletes equipment records, opening a new database context from the injected
 * factory inside each method and disposing it when that method ends. EditEquipment packs up to
 * fifty custom fields into a one-row DataTable, sends it with the equipment fields to a stored
 * procedure, and returns that procedure's output message. The read methods fetch either the
 * equipment row with employee, department and status names joined in, or its custom-field row.
 * DeleteAllEquipment calls DeleteEquipment for each entry and gathers the failures instead of
 * stopping at the first one. Each method also stores its new context in the IDbContext property
 * and runs its SQL through that property.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System.Linq;
using System.Data;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System;
using TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Equipment
{
    public class EquipmentService : IEquipmentService, ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Holds whichever context was created most recently on this instance. Inside
        /// DeleteAllEquipment it is replaced by the context DeleteEquipment creates for each entry.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        public EquipmentService(IDbContextFactory dbContextFactory)
        {
            DbContextFacotry = dbContextFactory;
        }


        public string EditEquipment(EquipmentDto dto)
        {
            // Gives the table 51 columns: "rowid" plus UD1 to UD50. They are created without a
            // type, so DataTable treats them as string columns. This is the layout sent as the
            // @TB_UserDefine table parameter.
            string[] arry = {"rowid","UD1","UD2","UD3","UD4","UD5","UD6","UD7","UD8", "UD9", "UD10", "UD11", "UD12","UD13",
                "UD14", "UD15", "UD16", "UD17", "UD18", "UD19", "UD20", "UD21", "UD22", "UD23", "UD24","UD25","UD26","UD27",
                "UD28","UD29","UD30","UD31","UD32","UD33","UD34","UD35","UD36","UD37","UD38","UD39","UD40","UD41","UD42",
                "UD43","UD44","UD45","UD46","UD47","UD48","UD49","UD50" };
            var dt = new DataTable();
            foreach (string d in arry)
            {
                DataColumn cel = new DataColumn(d);
                dt.Columns.Add(cel);
            }
            var user = dto.CustomData;
            // A row is added only when CustomData exists and at least one field holds a value.
            // UD1–UD10 and UD31–UD50 count as empty only when null, while UD11–UD30 also count as
            // empty when they are "". For example, if every field is null except UD12 = "", the
            // check treats the data as empty. The table is then sent with zero rows.
            if (user != null && !(user.UD1 == null && user.UD2 == null && user.UD3 == null && user.UD4 == null && user.UD5 == null &&
                user.UD6 == null && user.UD7 == null && user.UD8 == null && user.UD9 == null && user.UD10 == null && string.IsNullOrEmpty(user.UD11) &&
                string.IsNullOrEmpty(user.UD12) && string.IsNullOrEmpty(user.UD13) && string.IsNullOrEmpty(user.UD14) && string.IsNullOrEmpty(user.UD15) &&
                string.IsNullOrEmpty(user.UD16) && string.IsNullOrEmpty(user.UD17) && string.IsNullOrEmpty(user.UD18) && string.IsNullOrEmpty(user.UD19) &&
                string.IsNullOrEmpty(user.UD20) && string.IsNullOrEmpty(user.UD21) && string.IsNullOrEmpty(user.UD22) && string.IsNullOrEmpty(user.UD23) &&
                string.IsNullOrEmpty(user.UD24) && string.IsNullOrEmpty(user.UD25) && string.IsNullOrEmpty(user.UD26) && string.IsNullOrEmpty(user.UD27) &&
                string.IsNullOrEmpty(user.UD28) && string.IsNullOrEmpty(user.UD29) && string.IsNullOrEmpty(user.UD30) && user.UD31 == null && user.UD32 == null && user.UD33 == null && user.UD34 == null &&
                user.UD35 == null && user.UD36 == null && user.UD37 == null && user.UD38 == null && user.UD39 == null && user.UD40 == null && user.UD41 == null && user.UD42 == null &&
                user.UD43 == null && user.UD44 == null && user.UD45 == null && user.UD46 == null && user.UD47 == null && user.UD48 == null && user.UD49 == null && user.UD50 == null))
            {
                DataRow row = dt.NewRow();

                // The table never holds more than one row, so the row id is always 1.
                row["rowid"] = 1;
                // DataRow lookup by column name ignores case here, so "ud1" finds the "UD1"
                // column.
                row["ud1"] = user.UD1;
                row["ud2"] = user.UD2;
                row["ud3"] = user.UD3;
                row["ud4"] = user.UD4;
                row["ud5"] = user.UD5;
                row["ud6"] = user.UD6;
                row["ud7"] = user.UD7;
                row["ud8"] = user.UD8;
                row["ud9"] = user.UD9;
                row["ud10"] = user.UD10;
                row["ud11"] = user.UD11;
                row["ud12"] = user.UD12;
                row["ud13"] = user.UD13;
                row["ud14"] = user.UD14;
                row["ud15"] = user.UD15;
                row["ud16"] = user.UD16;
                row["ud17"] = user.UD17;
                row["ud18"] = user.UD18;
                row["ud19"] = user.UD19;
                row["ud20"] = user.UD20;
                row["ud21"] = user.UD21;
                row["ud22"] = user.UD22;
                row["ud23"] = user.UD23;
                row["ud24"] = user.UD24;
                row["ud25"] = user.UD25;
                row["ud26"] = user.UD26;
                row["ud27"] = user.UD27;
                row["ud28"] = user.UD28;
                row["ud29"] = user.UD29;
                row["ud30"] = user.UD30;
                row["ud31"] = user.UD31;
                row["ud32"] = user.UD32;
                row["ud33"] = user.UD33;
                row["ud34"] = user.UD34;
                row["ud35"] = user.UD35;
                row["ud36"] = user.UD36;
                row["ud37"] = user.UD37;
                row["ud38"] = user.UD38;
                row["ud39"] = user.UD39;
                row["ud40"] = user.UD40;
                row["ud41"] = user.UD41;
                row["ud42"] = user.UD42;
                row["ud43"] = user.UD43;
                row["ud44"] = user.UD44;
                row["ud45"] = user.UD45;
                row["ud46"] = user.UD46;
                row["ud47"] = user.UD47;
                row["ud48"] = user.UD48;
                row["ud49"] = user.UD49;
                row["ud50"] = user.UD50;
                dt.Rows.Add(row);
            }
            // The context is bound both to the local db variable and to the IDbContext property.
            // The using block disposes it before the method returns.
            using (IDbContext db = IDbContext = DbContextFacotry.Create())
            {
                var p = new SqlDbParameters();
                p.Add("@EquipmentID", dto.EquipmentID);
                // A null or empty parent id is sent as "00000" rather than as a null value.
                p.Add("@ParId", string.IsNullOrEmpty(dto.ParID)? "00000":dto.ParID);
                p.Add("@Type", dto.Type);
                p.Add("@UserCode", dto.UserCode);
                p.Add("@FullName", dto.FullName);
                p.Add("@Name", dto.Name);
                p.Add("@PyCode", dto.PyCode);
                // The operator comes from the current session, while @EID below comes from the
                // dto. The two can differ.
                p.Add("@operatorid", SessionManager.EID);
                p.Add("@Remarks", dto.Remarks);
                p.Add("@EquipmentStandard", dto.EquipmentStandard);
                p.Add("@EquipmentStatusID", dto.EquipmentStatusID);
                p.Add("@EquipmentType", dto.EquipmentType);
                p.Add("@Location",dto.Location);
                p.Add("@PassTime",dto.PassTime);
                p.Add("@EID", dto.EID);
                p.Add("@Did", dto.DID);
                p.Add("@TB_UserDefine", dt);
                // Declares an output string parameter of size 100 with an initial value of 0. The
                // stored procedure writes its result message into it.
                p.Add("@msg",0, System.Data.DbType.String, System.Data.ParameterDirection.Output, 100);
                IDbContext.Execute("GP_InsertEquipment", p, null, null, CommandType.StoredProcedure);
                // The output value can only be read after Execute has run. Whatever message the
                // procedure set is returned to the caller as is.
                return p.Get<string>("@msg");
            }
        }

        public IHashObject GetEquipmentItem(int EquipmentID)
        {
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                var p = new SqlDbParameters();
                p.Add("@EquipmentID",EquipmentID);
                // Left joins keep the equipment row even when no matching employee, department or
                // status exists. In that case ename, dname or equipmentstatusname comes back as
                // null.
                string sql = @"select be.*,e.FullName as ename,d.FullName as dname,es.Name as equipmentstatusname from Bas_Equipment be left join Bas_Employee e on be.EID=e.EID left join Bas_Department d on be.DID=d.DID 
left join Bas_EquipmentStatus es on be.EquipmentStatusID=es.ID where be.EquipmentID=@EquipmentID";
                var data = IDbContext.SelectFirstRow(sql, p);
                if (data == null)
                    return null;
                    return data;
            }
        }

        /// <summary>
        /// Returns one entry per failed deletion, holding the exception message and that item's
        /// "fullname". An empty list means every entry was deleted without an exception.
        /// </summary>
        public List<HashObject> DeleteAllEquipment(HashObjectList data)
        {
            List<HashObject> list = new List<HashObject>();
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject obj in data)
                {

                    try
                    {
                        // A missing "typeid" value is read as "" and still passed on to
                        // DeleteEquipment.
                        string typeid = obj.GetValue<string>("typeid", "");
                        this.DeleteEquipment(typeid);
                    }
                    catch (Exception e)
                    {
                        HashObject hash = new HashObject();
                        hash["error"] = e.Message;
                        hash["fullname"] = obj.GetValue<string>("fullname", "");
                        list.Add(hash);
                    }
                    
                }
                return list;
            }
        }



        public void DeleteEquipment(string typeid)
        {
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@typeid", typeid);
                p.Add("@Type", 2);
                IDbContext.Execute("GP_DeleteWorkBase", p, null, null, CommandType.StoredProcedure);
            }
        }

        public IHashObject GetEquipmentUserDefine(int EquipmentID)
        {
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@EquipmentID", EquipmentID);

                // TOP 1 limits the result to a single row for the equipment id. UD31–UD50 are
                // converted to float so they come back as numbers, while UD1–UD30 are returned as
                // stored.
                string sql = @"SELECT TOP 1 EquipmentID ,
 UD1 ,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
 Convert(float, UD31) AS UD31, Convert(float, UD32) AS UD32, Convert(float, UD33) AS UD33, Convert(float, UD34) AS UD34, Convert(float, UD35) AS UD35,
 Convert(float, UD36) AS UD36, Convert(float, UD37) AS UD37, Convert(float, UD38) AS UD38, Convert(float, UD39) AS UD39, Convert(float, UD40) AS UD40,
 Convert(float, UD41) AS UD41, Convert(float, UD42) AS UD42, Convert(float, UD43) AS UD43, Convert(float, UD44) AS UD44, Convert(float, UD45) AS UD45,
 Convert(float, UD46) AS UD46, Convert(float, UD47) AS UD47, Convert(float, UD48) AS UD48, Convert(float, UD49) AS UD49, Convert(float, UD50) AS UD50
from dbo.Bas_Equipment_UserDefine where EquipmentID = @EquipmentID";

                // The first row is returned as is, with columns named EquipmentID and UD1 to UD50.
                var data = IDbContext.SelectFirstRow(sql, p);
                return data;
            }
        }
    }
}
