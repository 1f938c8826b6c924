/*
 * Lists the contacts of one Bas_BType record, identified by DealbID, for a selector page. The
 * controller publishes a ReceiverDataSource under "linkmanlist", then reads the record's deleted
 * flag and name, and chooses which modify limit applies. ReceiverDataSource queries
 * Bas_BType_LinkMan, optionally narrowed by a text filter, and SetQueryParams replaces both
 * DealbID and Filter. ReceiverPageParams carries those two values, and Filter starts out empty.
 */
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 核算单位BType节点属性公共选择器
    /// </summary>
    public class ReceiverSelector : ParamsPagerController<ReceiverPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["linkmanlist"] = new ReceiverDataSource(this.pageParams);
            BTypeInfo();
        }
        /// <summary>
        /// 获取子属性
        /// </summary>
        public void BTypeInfo()
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@BID", pageParams.DealbID);
                string strsql = @"select isclient,deleted,fullname from Bas_BType where BID = @BID";

                // When no Bas_BType row has this BID, deleted, fullname and IsModify are left
                // unset.
                var objRow = dc.SelectFirstRow(strsql, p);
                if (objRow != null)
                {
                    this.Context["deleted"] = objRow.GetValue<string>("deleted");
                    this.Context["fullname"] = objRow.GetValue<string>("fullname");
                    // An isclient value of 1 selects the client modify limit; any other value
                    // selects the supplier limit.
                    if (objRow.GetValue<int>("isclient") == 1)
                    {
                        this.Context["IsModify"] = LimitSetting.LIMIT_CLIENT_BASE_MODIFY;
                    }
                    else
                    {
                        this.Context["IsModify"] = LimitSetting.LIMIT_SUPPLY_BASE_MODIFY;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 逻辑接口人数据提供者
    /// </summary>
    [Serializable]
    public class ReceiverDataSource : MemoryDataProviderBase<ReceiverPageParams>
    {
        /// <summary>
        /// The session connection string accessor and the parameters are handed to the base
        /// provider, which calls Query.
        /// </summary>
        public ReceiverDataSource(ReceiverPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }
        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@BID", this.queryParams.DealbID);

                string strSql = @"select id,LinkMan,LinkSex,LinkBirthDay,LinkJob,
                                LinkCall,LinkTel,LinkMobile,LinkPost,LinkAddress,LinkEmail
                                ,LinkComment,ProvinceName,CityName,ExpAreaName,showorder 
                                from Bas_BType_LinkMan where BID = @BID";
                // The filter is wrapped in % on both sides, so it matches anywhere in LinkMan,
                // LinkTel or LinkMobile. For example, "138" matches "13812345678".
                if (!string.IsNullOrEmpty(this.queryParams.Filter))
                {
                    p.Add("@Filter", "%" + this.queryParams.Filter + "%");
                    strSql += " and (LinkMan LIKE @Filter or LinkTel like @Filter or LinkMobile like @Filter )";
                }
                // ORDER BY is appended after the optional filter clause so that the statement
                // stays valid with or without the filter.
                strSql += " ORDER BY id";

                return dc.QueryDataTable(strSql, p);
            }
        }
        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(ReceiverPageParams argument)
        {
            // DealbID and Filter are both copied from the new parameters.
            this.queryParams.DealbID = argument.DealbID;
            this.queryParams.Filter = argument.Filter;
        }
    }
    /// <summary>
    /// 联系人选择器页面调用参数
    /// </summary>
    [Serializable]
    public class ReceiverPageParams : PageBaseParams
    {
        public int DealbID { set; get; }
        public ReceiverPageParams()
        {
            // Filter starts empty, so Query adds no LIKE clause until a filter is set.
            Filter = string.Empty;
        }
        /// <summary>
        /// 过滤字符串
        /// </summary>
        public string Filter { set; get; }
    }
}
