/*
 * Provides a single-choice selector for procedure flows. The grid's data source runs the stored
 * procedure Web_ImportProcedureFlowList with the page filters and the current operator's EID, and
 * it queries even on first load. When the user picks a flow, GetProcedureFlow returns that flow's
 * detail rows with the joined procedure, workshop, group, equipment and employee names and the
 * user-defined fields. The nested params class carries the filters from page to query.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.Procedure;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Base.Selector
{
    /// <summary>
    /// 工序流程选择器(单选)
    /// </summary>
    public class ProcedureFlowSelector : ParamsPagerController<ProcedureFlowSelector.ProcedureFlowPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["DataSource"] = new ProcedureFlowDataSource(this.pageParams);
        }

        [WebMethod]
        public HashObject GetProcedureFlow(int procedureflowid)
        {
            // The table is wrapped under the key "data" so the client receives an object instead
            // of a bare table.
            HashObject retHO = new HashObject();
            var param = new SqlDbParameters();
            param.Add("@procedureflowid", procedureflowid);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The inner join drops detail rows whose procedure no longer exists; the left
                // joins keep rows whose workshop, group, equipment, employee or next procedure is
                // missing. hasallowovermove is '√' for any nonzero AllowOverMove, and '' when it
                // is 0 or null, because isnull turns null into 0. UD1 to UD25 are renamed
                // billdiy_ud1 to billdiy_ud25.
                var sql = @"select pd.ProcedureID,p.UserCode,p.FullName,pd.pricingtype,pd.NextProcedureID,np.UserCode nextusercode,np.FullName nextfullname,pd.AllowOverMove, case when isnull(pd.AllowOverMove,0)=0 then '' else '√'end hasallowovermove,
                                pd.Remarks,pd.Salary,pd.SalaryHor,pd.WID,w.FullName as wfullname,pd.WorkGroupID,wg.FullName as workgroupfullname,pd.EquipmentID,eq.FullName as equipmentfullname,pd.EID,e.FullName as efullname
                                ,pfu.UD1 as billdiy_ud1,pfu.UD2 as billdiy_ud2,pfu.UD3 as billdiy_ud3,pfu.UD4 as billdiy_ud4,pfu.UD5 as billdiy_ud5,pfu.UD6 as billdiy_ud6,pfu.UD7 as billdiy_ud7,pfu.UD8 as billdiy_ud8,pfu.UD9 as billdiy_ud9,pfu.UD10 as billdiy_ud10,pfu.UD11 as billdiy_ud11,pfu.UD12 as billdiy_ud12,pfu.UD13 as billdiy_ud13,pfu.UD14 as billdiy_ud14,
                                pfu.UD15 as billdiy_ud15,pfu.UD16 as billdiy_ud16,pfu.UD17 as billdiy_ud17,pfu.UD18 as billdiy_ud18,pfu.UD19 as billdiy_ud19,pfu.UD20 as billdiy_ud20,pfu.UD21 as billdiy_ud21,pfu.UD22 as billdiy_ud22,pfu.UD23 as billdiy_ud23,pfu.UD24 as billdiy_ud24,pfu.UD25 as billdiy_ud25
                                from Bas_ProcedureFlow_Detail pd inner join Bas_Procedure p on pd.ProcedureID=p.ProcedureID left join Bas_Procedure np on pd.NextProcedureID=np.ProcedureID 
                                left join Bas_WorkGroup wg on pd.WorkGroupID=wg.WorkGroupID left join Bas_Equipment eq on pd.EquipmentID=eq.EquipmentID left join Bas_Workshop w on pd.WID=w.WID 
                                left join Bas_Employee e on pd.EID=e.EID 
                                left join Bas_ProcedureFlow_UserDefine pfu on pd.id=pfu.pfdetailid
                                where pd.procedureflowid=@procedureflowid order by showorder";
                retHO["data"] = dbContext.QueryDataTable(sql, param);
            }
            return retHO;
        }


        /// <summary>
        /// （工序选择器）
        /// </summary>
        [Serializable]
        public class ProcedureFlowDataSource : MemoryDataProviderBase<ProcedureFlowPageParams>
        {
            /// <summary>
            /// Connects through the session's connection string.
            /// </summary>
            public ProcedureFlowDataSource(ProcedureFlowPageParams pageParams)
                : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
            {
            }
            /// <summary>查询参数赋值</summary>
            /// <param name="argParams"></param>
            public override void SetQueryParams(ProcedureFlowPageParams argParams)
            {
                this.queryParams = argParams;
                //使第一次初始化时也查询出数据
                this.IsFirstSkipQuery = false;
            }
            /// <summary>查询方法</summary>
            protected override DataTable Query()
            {
                // Each filter is sent as a parameter. Maker has no default, so it can arrive as
                // null; FullName is not sent.
                var param = new SqlDbParameters();
                param.Add("@pid", this.queryParams.Pid);
                param.Add("@FlowUserCode", this.queryParams.FlowUserCode);
                param.Add("@FlowFullName", this.queryParams.FlowFullName);
                param.Add("@IfAudit", this.queryParams.IfAudit);
                param.Add("@Comment", this.queryParams.Comment);
                param.Add("@Maker", this.queryParams.Maker);
                param.Add("@OperatorID", SessionManager.EID);
                DataTable dt;
                // The context is disposed as soon as the stored procedure returns its table.
                using (var dbContext = DbContextFactory.Create())
                {
                    dt = dbContext.QueryDataTable("Web_ImportProcedureFlowList", param, null, null, System.Data.CommandType.StoredProcedure);
                }
                return dt;
            }
        }

        /// <summary>
        /// 工序流程页面参数
        /// </summary>
        [Serializable, EntityClassAttribute(LowerCaseKey = true)]
        public class ProcedureFlowPageParams : IPageParams
        {
            /// <summary>
            /// 父级id
            /// </summary>
            public string Pid { get; set; } = string.Empty;
            /// <summary>
            /// 名称
            /// </summary>
            public string FullName { get; set; } = string.Empty;
            /// <summary>
            /// 编码
            /// </summary>
            public string FlowUserCode { get; set; } = string.Empty;
            /// <summary>
            /// 名称
            /// </summary>
            public string FlowFullName { get; set; } = string.Empty;
            public string IfAudit { get; set; } = "1";
            /// <summary>
            /// 备注
            /// </summary>
            public string Comment { get; set; } = string.Empty;
            /// <summary>
            /// 制单
            /// </summary>
            public string Maker { get; set; }
        }
    }
}
