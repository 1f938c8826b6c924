/*
 * Supports copying one bill's column settings to other bill types. CopyToOtherBill settles the
 * candidate bill type list, taken either from the page parameters or from GetBillTypes, and hands
 * those same params to BillTypeDataProvider. The provider lists the user-definable header
 * configurations (IsBillUserDefine=1, DetailPart=0) of those types, except the current one. Save
 * passes the source type and the chosen targets to Web_CopySaveBillDiyColumnsConfig. Both the
 * candidate list and the query depend on UserConfigSetting.Assets.
 */
using Galbenia.Web.Script;
using TelriDor.Web.DataValidate.SysManage.BillConfigurations;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.Core;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillColumn
{
    /// <summary>
    /// 设置指定类型的单据
    /// </summary>
    [Serializable]
    public class BillTypeDataProvider : MemoryDataProviderBase<BillTypePageParams>
    {
        public BillTypeDataProvider(BillTypePageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        /// <summary>
        /// Picks a query by UserConfigSetting.Assets. At 0, the join to Sys_BillName keeps only
        /// types listed there, and types 84, 85 and 78 get fixed fixed-asset names. Otherwise
        /// ConfigModuleName is used as it is.
        /// </summary>
        protected override DataTable Query()
        {
            string sql = String.Empty;
            //固定资产另外读取
            if (UserConfigSetting.Assets == 0)
            {
                // AllBillTypes goes through SafeBillTypes before entering the SQL, and billtype is
                // an int, so only numbers reach the statement text.
                sql = string.Format(@"select A.ConfigModuleID, A.billtype,case A.billtype when 84 then '固定资产购买单'
                                                                        when 85 then '固定资产变卖单'
                                                                        when 78 then '固定资产折旧单' else ConfigModuleName end as billtypename
                                                from Sys_Column_ConfigMoudle A
                                                inner join Sys_BillName B on A.billtype =B.billtype
                                                where A.IsBillUserDefine=1 AND A.DetailPart=0 AND A.billtype in ({0}) AND A.billtype <> {1} ", SafeBillTypes(queryParams.AllBillTypes), queryParams.billtype);
            }
            else
            {
                sql = string.Format(@"select ConfigModuleID,billtype,ConfigModuleName as billtypename from Sys_Column_ConfigMoudle where IsBillUserDefine=1 AND DetailPart=0 AND billtype in ({0}) and billtype <> {1} ", SafeBillTypes(queryParams.AllBillTypes), queryParams.billtype);
            }


            // A new connection is opened for each query and disposed once the table has been read.
            using (IDbContext conn = DbContextFactory.Create())
            {
                return conn.QueryDataTable(sql);
              
            }
        }

        /// <summary>
        /// Keeps only the comma-separated parts that parse as int, in their canonical form: " 5,
        /// x,012" gives "5,12". With nothing valid it returns "NULL", so the clause becomes in
        /// (NULL), which matches no row, instead of the invalid in ().
        /// </summary>
        private static string SafeBillTypes(string billTypes)
        {
            var list = new List<string>();
            if (!String.IsNullOrEmpty(billTypes))
            {
                foreach (string item in billTypes.Split(','))
                {
                    int value;
                    if (int.TryParse(item.Trim(), out value))
                    {
                        list.Add(value.ToString());
                    }
                }
            }
            return list.Count > 0 ? string.Join(",", list) : "NULL";
        }

        /// <summary>
        /// Copies both fields into the existing queryParams object rather than replacing it.
        /// </summary>
        public override void SetQueryParams(BillTypePageParams argument)
        {
            this.queryParams.AllBillTypes = argument.AllBillTypes;
            this.queryParams.billtype = argument.billtype;
        }
    }

    [Serializable]
    public class BillTypePageParams : IPageParams
    {
        public int billtype { get; set; }
        public string AllBillTypes { get; set; }
    }

    /// <summary>
    /// Save arguments: the source bill type and the target types, both passed to the procedure as
    /// strings.
    /// </summary>
    public class CopyBillTypePamas
    {
        public string BillType { get; set; }
        public string CopyBilltypes { get; set; }
     
    }

    /// <summary>
    /// 单据列设置
    /// 复制设置功能
    /// </summary>
    public class CopyToOtherBill : ParamsPagerController<BillTypePageParams>
    {

        /// <summary>
        /// Params that already carry AllBillTypes are used as given. Otherwise the computed list is
        /// written back into pageParams, so the provider built next filters on the same list the
        /// page shows.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (!String.IsNullOrEmpty(pageParams.AllBillTypes))
            {
                Context["BillTypes"] = pageParams.AllBillTypes;
            }
            else
            {
                string billtypes = GetBillTypes();
                Context["BillTypes"] = billtypes;
                pageParams.AllBillTypes = billtypes;
            }
            Context["BillTypelist"] = new BillTypeDataProvider(pageParams);

        }

        /// <summary>
        /// Builds the default candidate list as a comma-separated string, with each condition
        /// appending a group that starts with a comma. With Assets 0, no other flags set and an S1
        /// or S3 version, the result is the base list plus ",78,84,85", the types Query renames.
        /// </summary>
        private string GetBillTypes()
        {
            string BillTypes = "305,215,185,184,204,300,11,45,160,140,142,143,141,301,34,6,161,144,146,147,145,17,21,201,202,205,206,306,9,14,87,71,88,72,116,115,128,129,4,189,66,190,36,158,93,5,10,57,159,183,312,22,16";
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                BillTypes += ",700,701,703,704,705,706,800,801,802,803,804,805,806,807";
            }
            if (UserConfigSetting.Assets == 1)
            {
                BillTypes += ",212,213,214";
            }
            else
            {
                BillTypes += ",78,84,85";
            }
            if (UserConfigSetting.CombinAtionProduct)
            {
                BillTypes += ",313,12,46";
            }
            if (UserConfigSetting.IsPhysicalsStock)
            {
                BillTypes += ",418,419,420";
            }
            // The groups inside this block, including the fixed one at its end, are added only
            // when IsS1OrS3Version returns false.
            if (!VersionInfo.IsS1OrS3Version())
            {
                if (UserConfigSetting.IfSType)
                {
                    BillTypes += ",187,188";
                }

                if (UserConfigSetting.IsInvoice)
                {
                    BillTypes+=",400,401,402,403,404,405";
                }

                BillTypes += ",148,150,149,151,139,126,165,166,167,168,169,170,171,172,173,174,175,307,311,209,203";

            }
            return BillTypes;
        }


        /// <summary>
        /// Passes both strings to Web_CopySaveBillDiyColumnsConfig as given, without the
        /// SafeBillTypes parsing that the query uses.
        /// </summary>
        [WebMethod]
        public void Save(CopyBillTypePamas pamas)
        {
            using (IDbContext conn = Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparm = new SqlDbParameters();
                dbparm.Add("@billtype", pamas.BillType);
                dbparm.Add("@CopyBilltypes", pamas.CopyBilltypes);
                conn.ExecuteNonQueryProcedure("Web_CopySaveBillDiyColumnsConfig", dbparm);
            }
        }
    }

}
