/*
 * Serves the flat list view of custom text records. Initialize puts permission flags, a title
 * chosen by FromPage and a leaf-record data provider into Context. Web methods delete the selected
 * rows and look up the highest sibling code. TextCustomLineDataProvider runs the list query, which
 * is limited to leaf rows below Parid, filtered by code and content, and has an optional path
 * column. Each method opens and disposes its own database context.
 */
using System;
using System.Linq;
using System.Data;

using JalviTec.ORM;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;

using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.TextCustom
{
    /// <summary>
    /// 常用自定义线性表
    /// </summary>
    public class TextCustomLine : ParamsPagerController<TextCustomPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["isAdd"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_EXPORT;
            // FromPage switches the title between query mode and list mode.
            Context["title"] = pageParams.FromPage?"常用自定义查询": "常用自定义线性表";
            Context["isImport"] = LimitSetting.LIMIT_TEXT_CUSTOM_BASE_IMPORT;
            // ShowPath is stored under two keys that differ only in case, "showpath" and
            // "ShowPath".
            Context["showpath"] = pageParams.ShowPath;
            Context["list"] = new TextCustomLineDataProvider(pageParams);
            Context["ShowPath"] = pageParams.ShowPath;
        }

        /// <summary>
        /// 删除线性表数据，删除选中
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [WebMethod]
        public int Delete(string ids)
        {
            // Without delete permission nothing runs and 0 is returned.
            if (!LimitSetting.LIMIT_TEXT_CUSTOM_BASE_DELETE)
            {
                return 0;
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@ids", ids);
                // ids is a comma-separated list that f_split breaks apart. The update groups the
                // selected rows by parid and lowers each parent's sonnum by the number of its
                // selected children; for example, ids "3,5" sharing one parent lower it by 2. The
                // delete then removes just those rows, not their descendants. The update must run
                // first because it reads the rows being deleted.
                var sql = @"update t set sonnum-=tt.num from Bas_OftenTextCustom t inner join (select parid,COUNT(tt.ID) num from  Bas_OftenTextCustom tt  
inner join f_split(@ids,',')f on tt.ID=f.a group by tt.parid)tt on t.TypeID=tt.parid
;delete t from Bas_OftenTextCustom t inner join f_split(@ids,',')f on t.ID=f.a";
                return db.Execute(sql, param);
            }
        }

        /// <summary>
        /// 获取同级最大编码
        /// </summary>
        /// <param name="parid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode(string parid)
        {
            // The same sibling lookup as the tree page: the highest UserCode under parid, or an
            // empty string when there is none.
            var sql = @"select top 1 UserCode from Bas_OftenTextCustom where parid=@parid order by UserCode desc";
            string code = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                code = db.ExecuteScalar<string>(sql, new { parid = parid }, null, null, CommandType.Text);

            }
            if (code != null)
            {
                return code;
            }
            return "";
        }

    }

    /// <summary>
    /// 线性表数据提供器
    /// </summary>
    [Serializable]
    public class TextCustomLineDataProvider : MemoryDataProviderBase<TextCustomPageParam>
    {
        /// <summary>
        /// 线性表数据提供器构造函数
        /// </summary>
        /// <param name="queryParams">参数集合</param>
        public TextCustomLineDataProvider(TextCustomPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {      

        }

        /// <summary>
        /// 设置查询条件
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(TextCustomPageParam argument)
        {
            // Parid is not copied, so it keeps the value given to the constructor while code,
            // content and ShowPath follow the new filters.
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.Content = argument.Content;
            this.queryParams.ShowPath = argument.ShowPath;
        }

        protected override DataTable Query()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // A null or empty Parid becomes 00000, which the query treats as no subtree limit.
                param.Add("@parid", string.IsNullOrEmpty(queryParams.Parid) ? "00000" : queryParams.Parid);
                // Wrapped in % for a contains match; a null UserCode becomes "%%", which matches
                // any non-null code.
                param.Add("@usercode", "%" + queryParams.UserCode + "%");
                param.Add("@content", "%" + queryParams.Content.AsEmptyIfNull() + "%");
                param.Add("@showpath", queryParams.ShowPath);
                // Returns leaf rows (sonnum=0) other than the root whose typeid starts with parid,
                // or every leaf when parid is 00000, ordered by UserCode. When showpath is false
                // or null, VPath is empty; otherwise F_GetPtypePath computes it for each row. For
                // example, parid 00001 matches 00001 and every typeid that begins with it, but
                // 00001 itself is left out while it still has children.
                return db.QueryDataTable(@"if isnull(@showpath,0)=0  SELECT *,'' AS VPath FROM Bas_OftenTextCustom where (typeid like @parid+'%' or @parid='00000') 
and sonnum=0 and typeid !='00000' and usercode like @usercode and content like @content ORDER BY UserCode
else SELECT *,dbo.F_GetPtypePath(typeid,28) AS VPath FROM Bas_OftenTextCustom where (typeid like @parid+'%' or @parid='00000') 
and sonnum=0 and typeid !='00000' and usercode like @usercode and content like @content ORDER BY UserCode ", param);
            }
        }         
    }

}
