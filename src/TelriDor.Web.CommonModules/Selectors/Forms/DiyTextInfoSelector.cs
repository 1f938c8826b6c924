/*
 * Backs a selector for custom text entries stored in Bas_OftenTextCustom. TextCustomPageParams
 * carries the request, and DiyTextInfoProvider.Query turns it into one SQL statement. When a bill
 * type or base info is requested, GetTextColumn looks up the entry IDs configured for that column,
 * and GetParid picks the starting category from those IDs when no ParId is given. A non-empty
 * filter searches across categories; otherwise only the children of the chosen parent are listed,
 * ordered by UserCode.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Caches;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    [Serializable]
    public class TextCustomPageParams : PageBaseParams
    {
        public TextCustomPageParams()
            : base()
        {
            this.Filter = string.Empty;
        }
        /// <summary>
        /// 查询
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// configID
        /// </summary>
        public string ConfigID { get; set; }
        /// <summary>
        /// datafield
        /// </summary>
        public string DataField { get; set; }

        /// <summary>
        /// 是否基本信息
        /// </summary>
        public bool IsbaseInfo { get; set; }

        /// <summary>
        /// 类别
        /// </summary>
        public string ParId { get; set; }
        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IfMult { get; set; }

        /// <summary>
        /// 是否可以选类别
        /// </summary>
        public bool IfSelParid { get; set; }
    }

    [Serializable]
    public class DiyTextInfoProvider : MemoryDataProviderBase<TextCustomPageParams>
    {
        public DiyTextInfoProvider(TextCustomPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        { }

        /// <summary>
        /// Only turns a null queryParams.Filter into an empty string. The argument is not read, so
        /// the parameters given to the constructor stay in effect.
        /// </summary>
        public override void SetQueryParams(TextCustomPageParams argument)
        {
            queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }


        protected override DataTable Query()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = "SELECT id,usercode,content,typeid,parid,Level,deleted,soncount,sonnum FROM Bas_OftenTextCustom where 1=1 ";
                var args = new SqlDbParameters();

                var textcolumn = "";
                // Runs the column lookup only for a bill type above zero or when IsbaseInfo is
                // set; otherwise textcolumn stays empty and GetParid returns its default.
                if (queryParams.BillType > 0 || queryParams.IsbaseInfo)
                {
                    textcolumn = GetTextColumn(queryParams.BillType, queryParams.ConfigID, queryParams.DataField, db);
                    // An empty result or "0" applies no restriction. The clause keeps rows whose
                    // typeId is a prefix of a listed entry's typeId, or has it as a prefix. The
                    // "not exists" branch keeps every row when none of the listed IDs match a row.
                    if (!string.IsNullOrEmpty(textcolumn) && textcolumn != "0")
                    {
                        args.Add("@textcolumn", textcolumn);
                        sql += " AND (ID IN (select b2.ID from Bas_OftenTextCustom b1 inner join  f_split(@textcolumn,',')s on b1.ID=s.a inner join Bas_OftenTextCustom  b2 on b1.typeId like b2.typeId+'%' union all\r\nselect b2.ID from Bas_OftenTextCustom b1 inner join  f_split(@textcolumn,',')s on b1.ID=s.a inner join Bas_OftenTextCustom  b2 on b2.typeId like b1.typeId+'%') or not exists(select * From Bas_OftenTextCustom b1 inner join f_split(@textcolumn,',')s on b1.ID=s.a))";
                    }
                }

                //类别
                args.Add("@parid", string.IsNullOrEmpty(queryParams.ParId) ? GetParid(db, textcolumn) : queryParams.ParId);

                //条件
                if (!string.IsNullOrEmpty(queryParams.Filter))
                {
                    // @parid has already been added, so this does not change the current query; it
                    // only rewrites the shared queryParams object.
                    queryParams.ParId = "00000";//搜索时，搜全部的
                    // Because @filter is non-empty here, the sonnum test reduces to sonnum=0,
                    // which leaves out entries that have children, as well as the '00000' typeid
                    // row.
                    sql += " and (UserCode LIKE '%'+@filter+'%' OR Content LIKE '%'+@filter+'%') and (sonnum=0 or isnull(@filter,'')='') and typeid !='00000'";
                    args.Add("@filter", queryParams.Filter);
                }
                else
                {
                    sql += " and parid=@parid ";
                }
                sql += " ORDER BY UserCode";
                return db.QueryDataTable(sql, args);
            }
        }

        /// <summary>
        /// An empty textid returns '00000' without querying. Otherwise a listed entry's typeid is
        /// returned only if some ImportType occurs exactly once among the listed IDs and at least
        /// one listed entry has sonnum&gt;0. If not, '00000' is returned.
        /// </summary>
        public string GetParid(IDbContext db, string textid)
        {
            if (!string.IsNullOrEmpty(textid))
            {
                var args = new SqlDbParameters();
                args.Add("@textid", textid);
                string sql = @"if exists(select ImportType from Bas_OftenTextCustom b inner join f_split(@textid,',')f on b.ID=f.a group by b.ImportType having(COUNT(*)=1)) and exists(select * from Bas_OftenTextCustom b inner join f_split(@textid,',')f on b.ID=f.a where b.sonnum>0)
	select top 1 b.typeid from Bas_OftenTextCustom b inner join f_split(@textid,',')f on b.ID=f.a 
else
	select '00000' as typeid";
                return db.QueryFirstOrDefault<string>(sql, args);
            }
            else
            {
                return "00000";
            }
        }

        /// <summary>
        /// Reads textcolumnid for the named column of the bill type. With no ConfigID, or "0", the
        /// match is limited to modules with detailPart = 0; otherwise it uses the given module.
        /// Query later passes the result to f_split as a comma-separated ID list.
        /// </summary>
        public string GetTextColumn(int BillType, string ConfigID, string DataField, IDbContext db)
        {
            var args = new SqlDbParameters();
            args.Add("@billtype", BillType);
            args.Add("@datafield", DataField ?? string.Empty);
            var sql = @"select textcolumnid from sys_column_configmoudle a inner join Sys_Column_UserDefine b
                            on a.configModuleid = b.configmoduleid inner join Sys_Column_UserDefineDisplayName c on b.columnid = c.columnid
                            where a.billtype = @billtype and c.columnname = @datafield";
            if (string.IsNullOrEmpty(ConfigID) || ConfigID == "0")
            {
                sql += " and a.detailPart = 0";
            }
            else
            {
                sql += " and a.configModuleid = @configid";
                args.Add("@configid", ConfigID);
            }
            return db.QueryFirstOrDefault<string>(sql, args);
        }
    }

}
