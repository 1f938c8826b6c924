/*
 * Serves the common comment/explanation list page. The Type query value ('com' or 'exp') sets the
 * titles, the permission flags for toolbar actions, the config id and the filter given to the list
 * data source. Initialize fills the page context and then builds an ExpAndCommentDataSource from
 * the page parameters once NType is set. The web methods delete rows, either directly by table or
 * through IExpAndCommentService, and report the highest existing code.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Services;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment
{
    [NeedLogin]
    public class ExpAndComment : ParamsPagerController<ExpAndCommentListPageParams>
    {
        public IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }

        private void InitializeContext()
        {
            // Every later step calls Equals on this value, so the Type query parameter must be
            // present.
            string NType = this.Request.QueryString["Type"];

            // Any Type other than 'com' gets the explanation title, and any Type other than 'exp'
            // gets the comment edit title.
            this.Context["Title"] = NType.Equals("com")?"常用摘要":"常用说明";
            this.Context["edittitle"] = NType.Equals("exp") ? "说明" : "摘要";
            
            this.Context["AddVisible"] = true;
            this.Context["ModVisible"] = true;
            this.Context["DelVisible"] = true;
            this.Context["isImport"] = true;

            // Branches on the title text set above, so Type 'com' takes the comment permissions
            // and every other Type takes the explanation ones.
            if (((string)(this.Context["Title"])).ToString() == "常用摘要")
            {
                this.Context["isAdd"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_ADD;
                this.Context["isModify"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_MODIFY;
                this.Context["isDelete"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_DELETE;
                this.Context["isPrint"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_PRINT;
                this.Context["isExport"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_EXPORT;
                this.Context["isImport"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_COM_IMPORT;
            }
            else
            {
                this.Context["isAdd"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_ADD;
                this.Context["isModify"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_MODIFY;
                this.Context["isDelete"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_DELETE;
                this.Context["isPrint"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_PRINT;
                this.Context["isExport"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_EXPORT;
                this.Context["isImport"] = LimitSetting.LIMIT_COMMON_EXPANDCOM_EXP_IMPORT;
            }
            // NType must be set before the data source is built, because the data source passes it
            // to the stored procedure as the list filter.
            pageParams.NType = NType;
            this.Context["dataSource"] = new ExpAndCommentDataSource(pageParams);           
        }

        /// <summary>
        /// Replaces the base config id for the two known types: Type 'com' gives 'Comment_0' and
        /// 'exp' gives 'Explain_0'. Any other type keeps the base id with '_0' appended.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string QueryType = base.InitConfigId(entity);
            if (this.Request.QueryString["Type"].Equals("com"))
            {
                QueryType = "Comment";
            }

            if (this.Request.QueryString["Type"].Equals("exp"))
            {
                QueryType = "Explain";
            }
            return string.Format("{0}_0", QueryType);
        }

        //删除
        [WebMethod]
        public int DeleteList(string ids, string NType)
        {
            // Any NType other than 'com' targets the explanation table. ids is sent as one
            // parameter and split on ',' by f_split, and the rows whose ID equals its column a are
            // deleted.
            string TableName = NType.Equals("com") ? "Bas_OftenComment" : "Bas_OftenExplain";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sqlstr = string.Format("delete t from {0} t inner join f_split(@ids,',')f on t.ID=f.a", TableName);
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@ids", ids);
                return db.Execute(sqlstr, para);
            };

        }

        //删除
        [WebMethod]
        public int Delete(ExpAndCommentDto dto)
        {
            using (var svcWrapper = Dependencies.GetService<IExpAndCommentService>())
            {
                return svcWrapper.Object.Delete(dto);
            };

        }

        [WebMethod]
        public string GetMaxUsercode(string NType)
        {
            string TableName = NType.Equals("com") ? "Bas_OftenComment" : "Bas_OftenExplain";
            // UserCode is compared as text in descending order, so '9' ranks above '10'.
            string sqlstr = string.Format("select top 1 UserCode from {0} order by UserCode desc", TableName);
            string ret = "";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                ret = db.ExecuteScalar<string>(sqlstr);
            };

            // A null scalar, such as when the table has no rows, becomes an empty string.
            if (ret != null)
            {
                return ret;
            }
            return "";
        }

    }

}
