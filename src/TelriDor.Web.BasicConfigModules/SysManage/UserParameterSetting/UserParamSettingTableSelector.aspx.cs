/*
 * Backs the bill-type selector page: Initialize sets captions from Type and hands the page a data
 * source that lists every bill type with its name.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting
{
    public class UserParamSettingTableSelector : ParamsPagerController<UserParamSettingPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Type 1 gives the report-type title and caption; any other value, including 0, gives
            // the bill-type wording.
            this.Context["title"] =this.pageParams.Type == 1 ? "报表类型选择":"单据类型选择" ;
            this.Context["cap"] = this.pageParams.Type == 1 ? "报表类型：" : "单据类型：";
            this.Context["label"] ="单据类型：";
            this.Context["dataSource"] = new UserParamSettingTableSource(this.pageParams);
        }



    }

    [Serializable]
    public class UserParamSettingTableSource : TypedDbPagerDataSource<UserParamSettingPageParams>
    {
        public UserParamSettingTableSource(UserParamSettingPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString)
        {
            this.queryParams = pageParams;
        }

        protected override DataTable DoQuery()
        {
            // The query takes no filter from queryParams, so every row of Sys_BillName is
            // returned, with BillName renamed ConfigModuleName.
            string sql = "SELECT BillType,BillName AS ConfigModuleName FROM dbo.Sys_BillName";
            using (var session = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return session.QueryDataTable(sql);
            }
        }

        public override void SetQueryParams(UserParamSettingPageParams argumnet)
        {
            // A null argument keeps the parameters already held.
            if (argumnet == null) return;
            this.queryParams = argumnet;
        }




    }
}
