/*
 * Saves, reads and deletes work groups through stored procedures and direct SQL. SaveWorkGroup
 * flattens the member list and the custom fields into two DataTables and passes them as
 * table-valued parameters, along with an output message. The read methods return hash objects, and
 * the employee list is attached to the group row under "emplist". Every method creates a new
 * context from the factory and also stores it in the IDbContext property for as long as its using
 * block runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Dynamic;
using Galbenia.Web.Script;
using DbType = System.Data.DbType;


namespace TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup
{
   /// <summary>
   /// ITransientDependency marks the service for per-resolve registration in the container.
   /// </summary>
   public class WorkGroupService : IWorkGroupService, ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Each method reassigns this property when it opens a context. It refers to the context of
        /// whichever call most recently started.
        /// </summary>
        protected IDbContext IDbContext { get; set; } 

        public WorkGroupService(IDbContextFactory dbContextFactory)
        {
            DbContextFacotry = dbContextFactory;
        }

        public string SaveWorkGroup(WorkGroupDto dto)
        {
            #region 员工表
            // These column names have to match the table types that GP_InsertWorkGroup expects for
            // its two table parameters.
            string[] empcolunm = new string[] { "rowid", "erowid", "eid", "etypeinfo", "comment" };
            string[] definecolunm = new string[] { "rowid", "UD1", "UD2", "UD3", "UD4", "UD5", "UD6", "UD7", "UD8", "UD9", "UD10", "UD11", "UD12", "UD13", "UD14", "UD15", "UD16", "UD17", "UD18", "UD19", "UD20", "UD21", "UD22",
                "UD23", "UD24","UD25","UD26","UD27","UD28","UD29","UD30","UD31","UD32","UD33","UD34","UD35","UD36","UD37","UD38","UD39","UD40",
                "UD41","UD42","UD43","UD44","UD45","UD46","UD47","UD48","UD49","UD50"};
            DataTable dtEmp = new DataTable();
            DataTable dtDefine = new DataTable();
            foreach (var item in empcolunm)
            {
                DataColumn dc = new DataColumn(item);
                dtEmp.Columns.Add(dc);
            }
            foreach (var item in definecolunm)
            {
                DataColumn dc = new DataColumn(item);
                dtDefine.Columns.Add(dc);
            }
            // erowid numbers members 1, 2, 3 in list order. For example, a list of three employees
            // gives erowid values 1 to 3, each with rowid 0.
            int empRowId = 1;//员工的行号
            foreach (var emp in dto.EmpList)
            {
                DataRow dr = dtEmp.NewRow();
                dr["rowid"] = 0;
                dr["erowid"] = empRowId;
                dr["eid"] = emp.Eid;
                dr["etypeinfo"] = "";
                // DataRow lookup by name ignores case when the match is unique, so "Comment" finds
                // the "comment" column.
                dr["Comment"] = emp.Comment;
                dtEmp.Rows.Add(dr);
                empRowId++;
            }
            #region 自定义表
            var c = dto.CustomData;

            // A custom row is added only when at least one field is set. UD1–UD10 and UD31–UD50
            // are checked for null, while UD11–UD30 are text and must also be non-empty. With no
            // field set, dtDefine is still passed but has zero rows.
            if (c != null && (c.UD1 != null ||
                c.UD2 != null ||
                c.UD3 != null ||
                c.UD4 != null ||
                c.UD5 != null ||
                c.UD6 != null ||
                c.UD7 != null ||
                c.UD8 != null ||
                c.UD9 != null ||
                c.UD10 != null ||
                !string.IsNullOrEmpty(c.UD11) ||
                !string.IsNullOrEmpty(c.UD12) ||
                !string.IsNullOrEmpty(c.UD13) ||
                !string.IsNullOrEmpty(c.UD14) ||
                !string.IsNullOrEmpty(c.UD15) ||
                !string.IsNullOrEmpty(c.UD16) ||
                !string.IsNullOrEmpty(c.UD17) ||
                !string.IsNullOrEmpty(c.UD18) ||
                !string.IsNullOrEmpty(c.UD19) ||
                !string.IsNullOrEmpty(c.UD20) ||
                !string.IsNullOrEmpty(c.UD21) ||
                !string.IsNullOrEmpty(c.UD22) ||
                !string.IsNullOrEmpty(c.UD23) ||
                !string.IsNullOrEmpty(c.UD24) ||
                !string.IsNullOrEmpty(c.UD25) ||
                !string.IsNullOrEmpty(c.UD26) ||
                !string.IsNullOrEmpty(c.UD27) ||
                !string.IsNullOrEmpty(c.UD28) ||
                !string.IsNullOrEmpty(c.UD29) ||
                !string.IsNullOrEmpty(c.UD30) ||
                c.UD31 != null ||
                c.UD32 != null ||
                c.UD33 != null ||
                c.UD34 != null ||
                c.UD35 != null ||
                c.UD36 != null ||
                c.UD37 != null ||
                c.UD38 != null ||
                c.UD39 != null ||
                c.UD40 != null ||
                c.UD41 != null ||
                c.UD42 != null ||
                c.UD43 != null ||
                c.UD44 != null ||
                c.UD45 != null ||
                c.UD46 != null ||
                c.UD47 != null ||
                c.UD48 != null ||
                c.UD49 != null ||
                c.UD50 != null))

            {

                DataRow dr = dtDefine.NewRow();
                // The custom-data row always uses rowid 1, and the lower-case "ud" names resolve
                // to the "UD" columns because the lookup ignores case.
                dr["rowid"] = 1;
                dr["ud1"] = c.UD1;
                dr["ud2"] = c.UD2;
                dr["ud3"] = c.UD3;
                dr["ud4"] = c.UD4;
                dr["ud5"] = c.UD5;
                dr["ud6"] = c.UD6;
                dr["ud7"] = c.UD7;
                dr["ud8"] = c.UD8;
                dr["ud9"] = c.UD9;
                dr["ud10"] = c.UD10;
                dr["ud11"] = c.UD11;
                dr["ud12"] = c.UD12;
                dr["ud13"] = c.UD13;
                dr["ud14"] = c.UD14;
                dr["ud15"] = c.UD15;
                dr["ud16"] = c.UD16;
                dr["ud17"] = c.UD17;
                dr["ud18"] = c.UD18;
                dr["ud19"] = c.UD19;
                dr["ud20"] = c.UD20;
                dr["ud21"] = c.UD21;
                dr["ud22"] = c.UD22;
                dr["ud23"] = c.UD23;
                dr["ud24"] = c.UD24;
                dr["ud25"] = c.UD25;
                dr["ud26"] = c.UD26;
                dr["ud27"] = c.UD27;
                dr["ud28"] = c.UD28;
                dr["ud29"] = c.UD29;
                dr["ud30"] = c.UD30;
                dr["ud31"] = c.UD31;
                dr["ud32"] = c.UD32;
                dr["ud33"] = c.UD33;
                dr["ud34"] = c.UD34;
                dr["ud35"] = c.UD35;
                dr["ud36"] = c.UD36;
                dr["ud37"] = c.UD37;
                dr["ud38"] = c.UD38;
                dr["ud39"] = c.UD39;
                dr["ud40"] = c.UD40;
                dr["ud41"] = c.UD41;
                dr["ud42"] = c.UD42;
                dr["ud43"] = c.UD43;
                dr["ud44"] = c.UD44;
                dr["ud45"] = c.UD45;
                dr["ud46"] = c.UD46;
                dr["ud47"] = c.UD47;
                dr["ud48"] = c.UD48;
                dr["ud49"] = c.UD49;
                dr["ud50"] = c.UD50;
                dtDefine.Rows.Add(dr);
            }
            #endregion

            #endregion

            // The using disposes the new context at the end of the call, while the property keeps
            // the reference.
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                var p = new SqlDbParameters();



                p.Add("@WorkGroupID", dto.WorkGroupID);
                // An empty or null ParID is saved under the root code "00000".
                p.Add("@ParId", string.IsNullOrEmpty(dto.ParID)?"00000":dto.ParID);
                p.Add("@Type", dto.Type);
                p.Add("@UserCode", dto.UserCode);
                p.Add("@FullName", dto.FullName);
                p.Add("@Name", dto.Name);
                p.Add("@SID", dto.SID);
                // The operator ID is taken from the session, not from the DTO.
                p.Add("@EID", SessionManager.EID);
                p.Add("@Pycode", dto.PyCode);
                p.Add("@Remarks", dto.Remarks);
                p.Add("@TB_WorkGroup_Emp", dtEmp);
                p.Add("@TB_UserDefine", dtDefine);
                // This is an output parameter limited to 100 characters; the stored procedure
                // fills it and it is read after Execute.
                p.Add("@msg", "", DbType.String, ParameterDirection.Output, 100);
                IDbContext.Execute("GP_InsertWorkGroup", p, null, null, CommandType.StoredProcedure);
                return p.Get<string>("@msg");
            }
        }



        /// <summary>
        /// Returns null when no work group has this ID. Otherwise the group row gets an "emplist"
        /// entry with its members.
        /// </summary>
        public IHashObject GetWorkGroupItem(int workgroupid)
        {
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                var p = new SqlDbParameters();
                p.Add("@workgroupid", workgroupid);
                var row = IDbContext.SelectFirstRow("select * from bas_workgroup where workgroupid=@workgroupid ", p);
                if (row == null)
                    return null;
                // The inner joins drop members whose employee has no matching department row. The
                // left join keeps members without an assist row, whose tel is then null. Rows come
                // in showorder order.
                string str1 = @"select e.eid,e.deleted as edeleted,d.fullname as dfullname,e.typeid,e.usercode,e.fullname,we.comment,ea.tel from bas_employee e  left join bas_employee_assist ea on ea.eid=e.eid 
inner join Bas_WorkGroup_Employee we on we.eid=e.eid inner join bas_department d on e.did=d.did where we.workgroupid=@workgroupid order by we.showorder";
                // The same parameter set is reused because both queries bind only @workgroupid.
                row["emplist"] = IDbContext.Select(str1, p);
                return row;
            }
        }

        /// <summary>
        /// Deletes each row's typeid one by one and keeps going past failures. Each failure adds an
        /// entry with the error message and the row's fullname, so an empty list means every delete
        /// succeeded.
        /// </summary>
        public List<HashObject> DeleteAllWorkGroup(HashObjectList data)
        {
            List<HashObject> list = new List<HashObject>();
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject row in data)
                {
                    try
                    {
                        // A row without typeid passes an empty string to DeleteWorkGroup.
                        string typeId = row.GetValue("typeid", "");
                        DeleteWorkGroup(typeId);
                    }
                    catch (Exception ex)
                    {
                        HashObject error = new HashObject();
                        error["error"] = ex.Message;
                        error["fullname"] = row.GetValue("fullname", "");
                        list.Add(error);
                        continue;
                    }
                }
                return list;
            }
        }


        /// <summary>
        /// 删除班组
        /// </summary>
        /// <param name="typeid"></param>
        public void DeleteWorkGroup(string typeid)
        {
            // This opens its own context, so within DeleteAllWorkGroup each delete runs on a
            // separate context from the one the outer method opened.
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@typeid", typeid);
                // Type 1 is the value sent to GP_DeleteWorkBase for this work-group delete.
                parameters.Add("@Type", 1);
                IDbContext.Execute("GP_DeleteWorkBase", parameters, null, null, CommandType.StoredProcedure);
            }
        }


        public IHashObject GetWorkGroupUserDefine(int workgroupid)
        {
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                //查询班组的自定义数据
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@workgroupid", workgroupid);
                // UD31–UD50 are converted to float so the numeric fields come back as
                // floating-point numbers. Only the first matching row is read.
                string sql = @"SELECT TOP 1 workgroupid ,
 UD1 ,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
 Convert(float, UD31) AS UD31, Convert(float, UD32) AS UD32, Convert(float, UD33) AS UD33, Convert(float, UD34) AS UD34, Convert(float, UD35) AS UD35,
 Convert(float, UD36) AS UD36, Convert(float, UD37) AS UD37, Convert(float, UD38) AS UD38, Convert(float, UD39) AS UD39, Convert(float, UD40) AS UD40,
 Convert(float, UD41) AS UD41, Convert(float, UD42) AS UD42, Convert(float, UD43) AS UD43, Convert(float, UD44) AS UD44, Convert(float, UD45) AS UD45,
 Convert(float, UD46) AS UD46, Convert(float, UD47) AS UD47, Convert(float, UD48) AS UD48, Convert(float, UD49) AS UD49, Convert(float, UD50) AS UD50
from dbo.Bas_WorkGroup_UserDefine where workgroupid = @workgroupid";
                // The result is whatever SelectFirstRow returns, which can be null when the group
                // has no custom row.
                return IDbContext.SelectFirstRow(sql, parameters);
            }
        }
    }
}
