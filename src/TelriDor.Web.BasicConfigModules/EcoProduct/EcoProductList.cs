/*
 * Drives the eco product list page. It builds two report sources, one for product types and one
 * for the products of the chosen type, and sets button visibility flags. It also exposes web
 * methods that delete a type or a product through the same stored procedures the edit pages use,
 * and that suggest a starting usercode for a type. The sources read the current operator and
 * account from SessionManager each time they query.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Validation.Validators;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Common;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.Models;
using JalviTec.Standard.Encrypt.AES;

namespace TelriDor.Web.BasicConfigModules.EcoProduct
{
    /// <summary>
    /// 生态产品信息
    /// </summary>
    public class EcoProductList : ReportBaseController<EcoProductListPageParams>
    {
        /// <summary>
        /// The type buttons are always shown, while add, modify, delete and password for products
        /// follow the values in LimitSetting.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["ecoTypeSource"] = new ecoTypeSource(pageParams);
            Context["ecoProductSource"] = new ecoProductSource(pageParams);
            Context["showTypeAdd"] = true;
            Context["showTypeMod"] = true;
            Context["showTypeDel"] = true;
            Context["showAdd"] = LimitSetting.LIMIT_ECOLOGY_PRODUCT_ADD;
            Context["showMod"] = LimitSetting.LIMIT_ECOLOGY_PRODUCT_MODIFY;
            Context["showDel"] = LimitSetting.LIMIT_ECOLOGY_PRODUCT_DELETE;
            Context["showPwd"] = LimitSetting.LIMIT_ECOLOGY_PRODUCT_PASSWORD;
            Context["showKey"] = true;
        }

        /// <summary>
        /// 删除生态产品类型
        /// </summary>
        [WebMethod]
        public int delEcoProductType(IHashObject data)
        {
            // Deletes a product type through Gp_DealEcoProductType: only nid and ntype come from
            // the client, and the name fields are sent empty. The procedure's return value is
            // passed back as is, or -1 when none is returned.
            int status = -1;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@OperatorID", SessionManager.EID);
                sqlParams.Add("@nid", data.GetValue<string>("nid", "0"));
                sqlParams.Add("@fullname", "");
                sqlParams.Add("@comment", "");
                sqlParams.Add("@ntype", data.GetValue<string>("ntype", ""));
                status = ctx.ExecuteReturnValueProcedure("Gp_DealEcoProductType", sqlParams);
            }
            return status;
        }

        /// <summary>
        /// Returns the first UserCode of the type in descending order, as the database sorts that
        /// column. A type with no products gives a null scalar, which becomes "".
        /// </summary>
        [WebMethod]
        public string GetMaxUsercode(string typenid)
        {
            string Sql = @"select top 1 UserCode from Sys_EcoProduct where typenid = @typenid order by UserCode desc";
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@typenid", typenid);
            string usercode = "";
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                usercode = ctx.ExecuteScalar<string>(Sql, sqlParams);
            }
            if (usercode != null) 
            {
                return usercode;
            }
            return "";

        }

        /// <summary>
        /// 删除生态产品
        /// </summary>
        [WebMethod]
        public int delEcoProduct(IHashObject data)
        {
            // Deletes a product through Gp_DealEcoProduct with every field but nid and ntype left
            // empty. Unlike Save, it sends no @ztkey or @content and opens no transaction.
            int status = -1;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@OperatorID", SessionManager.EID);
         
                sqlParams.Add("@nid", data.GetValue<string>("nid", "0"));
               
                sqlParams.Add("@usercode", "");
               
                sqlParams.Add("@fullname", "");
                sqlParams.Add("@typenid", "");
                sqlParams.Add("@siteurl", "");
                sqlParams.Add("@loginurl", "");
                sqlParams.Add("@loginpage", "");
                sqlParams.Add("@ztname", "");
                sqlParams.Add("@ztdbname", "");
                sqlParams.Add("@comment", "");
                sqlParams.Add("@ntype", data.GetValue<string>("ntype", ""));
                status = ctx.ExecuteReturnValueProcedure("Gp_DealEcoProduct",sqlParams);
            }
            return status;

        }


        /// <summary>
        /// Always returns an empty string; the row argument is not read.
        /// </summary>
        [WebMethod]
        [NeedSyncProxy]
        public string getTokenData(IHashObject row)
        {
           return "";
        }


        /// <summary>
        /// Returns a default ReportPageInfo with no settings changed.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

    }

    /// <summary>
    /// Lists product types for the current operator through Web_QueryEcoProductType; page
    /// parameters are stored but not used in the query.
    /// </summary>
    [Serializable]
    public class ecoTypeSource : ReportMemoryDataSource<EcoProductListPageParams>
    {
        public ecoTypeSource(EcoProductListPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument)
        {
        }


        protected override System.Data.DataTable Query()
        {
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@OperatorId", SessionManager.EID);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var r = ctx.QueryDataTable("Web_QueryEcoProductType", sqlParams, null, null, CommandType.StoredProcedure);
                return r;
            }
        }

        public override void SetQueryParams(EcoProductListPageParams argument)
        {
            this.queryParams = argument;
        }


        public override string reportName()
        {
            return "生态产品";
        }
    }

    /// <summary>
    /// Lists products for the current operator and account, filtered by the page's typenid. The app
    /// root path is passed in, so the procedure can build URLs from it.
    /// </summary>
    [Serializable]
    public class ecoProductSource : ReportMemoryDataSource<EcoProductListPageParams>
    {
        public ecoProductSource(EcoProductListPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument)
        {
        }


        protected override System.Data.DataTable Query()
        {
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@OperatorId", SessionManager.EID);
            sqlParams.Add("@typenid", queryParams.typenid);
            sqlParams.Add("@RootUrl", WebUtils.AppRootPath);
            sqlParams.Add("@AccountID", SessionManager.AccountId());
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var r = ctx.QueryDataTable("Web_QueryEcoProduct", sqlParams, null, null, CommandType.StoredProcedure);
                return r;
            }
        }

        public override void SetQueryParams(EcoProductListPageParams argument)
        {
            this.queryParams = argument;
        }


        public override string reportName()
        {
            return "生态产品";
        }
    }

    [Serializable]
    public class EcoProductListPageParams : PageBaseParams
    {
        /// <summary>
        /// Kept as a string and passed to Web_QueryEcoProduct as it is, so an empty or missing
        /// value reaches the procedure unchanged.
        /// </summary>
        public string typenid { get; set; }
    }
}
