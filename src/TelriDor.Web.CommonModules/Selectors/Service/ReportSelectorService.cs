/*
 * Provides the base web service the report selector services inherit, plus a per-operator record
 * of the last chosen item for each selector kind. SaveLastSelectInfo passes a client record to
 * GP_ReportSelector_SaveLastSelect. GetLastSelectInfo reads that record back with SQL assembled
 * from a TypeInfo that getTypeInfo picks by SelectorType. For some kinds the query is first
 * narrowed by the operator's manager setting, read from Sys_Loginuser. The keys written by the
 * save side (id, parid, usercode, fullname) come back under the same names, and showorder comes
 * back as selectedindex.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// Holds the names that GetLastSelectInfo splices into its SQL text. ManagerName defaults to an
    /// empty string, which turns off both the manager lookup and the function join.
    /// </summary>
    public class TypeInfo
    {
        public string Table { get; set; }

        public string Id { get; set; }

        public string FuntionName { get; set; }

        public string Type { get; set; }

        public string ManagerName { get; set; } = "";
    }

    /// <summary>
    /// ReportSelector 的摘要说明
    /// </summary>
    public class ReportSelectorService : WebService
    {
        /// <summary>
        /// Resolved from the container on every access, so each Create call uses whatever factory
        /// is registered under the empty key at that moment.
        /// </summary>
        protected IDbContextFactory DbContextFactory => IocInstance.Resolve<IDbContextFactory>("");

        [WebMethod]
        [NeedSyncProxy]
        public void SaveLastSelectInfo(IHashObject record)
        {
            using (var context = DbContextFactory.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@ID", record.GetValue<string>("id"));
                param.Add("@parid", record.GetValue<string>("parid"));
                param.Add("@usercode", record.GetValue<string>("usercode"));
                param.Add("@fullname", record.GetValue<string>("fullname"));
                param.Add("@operatorid", SessionManager.EID);
                param.Add("@Type", record.GetValue<string>("type"));
                // Record keys are read in lower case; a missing showorder saves 0 as
                // @SelectedIndex.
                param.Add("@SelectedIndex", record.GetValue<int>("showorder", 0));
                context.ExecuteNonQueryProcedure("GP_ReportSelector_SaveLastSelect", param);
            }
        }

        [WebMethod]
        [NeedSyncProxy]
        public IHashObject GetLastSelectInfo(SelectorType type)
        {
            using (var context = DbContextFactory.Create())
            {
                IHashObject result = new HashObject();
                // 获取 Manager 查询详细和 operatorId
                SqlDbParameters commonParam = new SqlDbParameters();
                commonParam.Add("@operatorid", SessionManager.EID);
                // The table, key column, function, type code and manager column used below all
                // come from this mapping.
                var typeInfo = getTypeInfo(type);
                IHashObject managerInfo = new HashObject();
                // Only kinds mapped with a manager column read the operator's value from
                // Sys_Loginuser.
                if (!string.IsNullOrEmpty(typeInfo.ManagerName))
                {
                    string userManagerInfoSQL = $"SELECT {typeInfo.ManagerName} FROM dbo.Sys_Loginuser WHERE EID = @operatorid";
                    managerInfo = context.SelectFirstRow(userManagerInfoSQL, commonParam);
                }
                // 获取 上次查询记录 信息
                commonParam.Add("@operatorid", SessionManager.EID);
                // The record table is joined to the entity table on its key column; for Ptype this
                // reads INNER JOIN Bas_PType D ON RD.ID = D.Pid.
                var sql = $@"  SELECT TOP 1
                                            RD.ID ,
                                            D.ParId ,
                                            D.UserCode ,
                                            D.FullName ,
                                            RD.OperatorId ,
                                            RD.SelectedIndex
                                    FROM    dbo.Sys_ReportSelector_RecordLastSelect RD
                                            INNER JOIN {typeInfo.Table} D ON RD.ID = D.{typeInfo.Id}";
                if (!string.IsNullOrEmpty(typeInfo.ManagerName))
                {
                    // The column value is read under its lower-cased name. A value of "00000" adds
                    // no join, while any other value, including a missing one that defaults to "",
                    // adds the function join. For example, Ktype with another value adds INNER
                    // JOIN DBO.F_KType_All(@operatorid) FD ON FD.Kid = D.Kid.
                    if (managerInfo.GetValue<string>(typeInfo.ManagerName.ToLower(), "").ToString() != "00000")
                    {
                        sql += $@"   INNER JOIN {typeInfo.FuntionName}(@operatorid) FD ON FD.{typeInfo.Id} = D.{typeInfo.Id} ";
                    }
                }
                sql += @" WHERE RD.OperatorId = @operatorid";
                // Category ("PC") is the only kind that does not filter on D.deleted.
                if (typeInfo.Type != "PC")
                {
                    sql += @" AND D.deleted = 0 ";
                }
                // The type code goes into the text as a literal, for example AND RD.[Type] = 'PB'.
                sql += $@" AND RD.[Type] = '{typeInfo.Type}'; ";
                var row = context.ExecuteFirstRowSQL(sql, commonParam);
                // With no matching row, the result stays an empty HashObject rather than null.
                if (row != null)
                {
                    result["id"] = row["id"];
                    result["parid"] = row["parid"];
                    result["usercode"] = row["usercode"];
                    result["fullname"] = row["fullname"];
                    result["operatorid"] = row["operatorid"];
                    result["selectedindex"] = row["selectedindex"];
                }
                return result;
            }
        }

        /// <summary>
        /// Ptype, Dtype, Etype, Ktype and WorkShop set a manager column and a function. Brand,
        /// category, Btype and AreaType set only table, id and type code, so they skip the manager
        /// lookup. A SelectorType outside these cases returns a TypeInfo with only the default
        /// ManagerName set.
        /// </summary>
        private TypeInfo getTypeInfo(SelectorType type)
        {
            TypeInfo info = new TypeInfo();
            switch (type)
            {
                case SelectorType.Ptype:
                    info.ManagerName = "MangerPTypeID";
                    info.Table = "Bas_PType";
                    info.Id = "Pid";
                    info.FuntionName = "DBO.F_PType_All";
                    info.Type = "P";
                    break;

                case SelectorType.Dtype:
                    info.ManagerName = "MangerDTypeID";
                    info.Table = "Bas_Department";
                    info.Id = "Did";
                    info.FuntionName = "DBO.F_DType_All";
                    info.Type = "D";
                    break;

                case SelectorType.Etype:
                    info.ManagerName = "MangerETypeID";
                    info.Table = "Bas_Employee";
                    info.Id = "Eid";
                    info.FuntionName = "DBO.F_EType_All";
                    info.Type = "E";
                    break;

                case SelectorType.Ktype:
                    info.ManagerName = "MangerKTypeID";
                    info.Table = "Bas_Stock";
                    info.Id = "Kid";
                    info.FuntionName = "DBO.F_KType_All";
                    info.Type = "K";
                    break;

                case SelectorType.WorkShop:
                    info.ManagerName = "MangerWTypeID";
                    info.Table = "Bas_Workshop";
                    info.Id = "Wid";
                    info.FuntionName = "DBO.F_WType_All";
                    info.Type = "W";
                    break;

                case SelectorType.PtypeBrand:
                    info.Table = "Bas_Brand";
                    info.Id = "BrandID";
                    info.Type = "PB";
                    break;

                case SelectorType.PtypeCategory:
                    info.Table = "Bas_PTypeCategory";
                    info.Id = "PCID";
                    info.Type = "PC";
                    break;

                case SelectorType.Btype:
                    info.Table = "Bas_BType";
                    info.Id = "BID";
                    info.Type = "B";
                    break;

                case SelectorType.AreaType:
                    info.Table = "Bas_AreaType";
                    info.Id = "ARID";
                    info.Type = "A";
                    break;
            }
            return info;
        }
    }
}
