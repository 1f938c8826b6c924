/*
 * Loads every detail step of one procedure flow into memory, ordered by showorder, for a grid with
 * totals on the wage columns. The flow is chosen by queryParams.procedureflowid, which is set
 * through the constructor or SetQueryParams.
 */
using System;
using System.IO;

using Galbenia.Dependency;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Manufacture.Core.Domain.Base.Procedure;

using System.Data;
 

namespace TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow
{
	 [Serializable()]
 	 public class ProcedureFlowDetailDataProvider : MemoryDataProviderBase<ProcedureFlowParams>
	{
		public ProcedureFlowDetailDataProvider(ProcedureFlowParams param,bool  firstSkipQuery = false)
			:base(ConnectionUtils.GetSessionConnectionString,param,firstSkipQuery)
		{
    		}
		
        public override void SetQueryParams(ProcedureFlowParams argument)
        {
            queryParams = argument;
        }
		/// <summary>
		/// Each detail row is joined to its procedure (inner join, so a detail with no matching
		/// procedure is dropped) and to its next procedure, work group, equipment, workshop and
		/// employee (left joins). AllowOverMove becomes '√' or an empty string. A null or 0
		/// PricingType maps to the first of two fixed labels, and any other value maps to the
		/// second. Attachments of BaseType 4 supply the first file name wrapped in blue font
		/// markup, and the ids and names joined with commas through FOR XML PATH, with STUFF
		/// removing the leading comma. Only UD1–UD25 of the flow's user-defined row are included.
		/// </summary>
		protected override DataTable Query()
        {
			SqlDbParameters sdp = new SqlDbParameters();
			sdp.Add("@procedureflowid", queryParams.procedureflowid);			
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string sql = @"select p.UserCode,p.FullName,np.UserCode npusercode,np.FullName npfullname, case when isnull(pd.AllowOverMove,0)=0 then '' else '√'end allowovermovestr,
case when isnull(pd.PricingType,0)=0 then '计件' else '计时' end as pricingtype,pd.Remarks,
pd.Salary,pd.SalaryHor,w.FullName as wfullname,wg.FullName as wgfullname,eq.FullName as eqfullname,e.FullName as efullname,(select isnull( (select top 1 '<font style=''color: blue;''>'+ filename +'</font>' from Bas_AttachFiles where BaseId=pd.Id and BaseType=4),'')) procedurefilestr
	   ,(SELECT STUFF( (SELECT ',' + convert(nvarchar(max),id) FROM Bas_AttachFiles WHERE BaseId=pd.Id and BaseType=4 FOR xml path('') ),1,1,'' )) fileids
	   ,(SELECT STUFF( (SELECT ',' + convert(nvarchar(max),FileName) FROM Bas_AttachFiles WHERE BaseId=pd.Id and BaseType=4 FOR xml path('') ),1,1,'' )) filenames,pud.UD1,pud.UD2,pud.UD3,pud.UD4,pud.UD5,pud.UD6,pud.UD7,pud.UD8,pud.UD9,pud.UD10,pud.UD11,pud.UD12,pud.UD13,
pud.UD14,pud.UD15,pud.UD16,pud.UD17,pud.UD18,pud.UD19,pud.UD20,pud.UD21,pud.UD22,pud.UD23,pud.UD24,pud.UD25
from Bas_ProcedureFlow_Detail pd inner join Bas_Procedure p on pd.ProcedureID=p.ProcedureID left join Bas_Procedure np on pd.NextProcedureID=np.ProcedureID 
left join Bas_WorkGroup wg on pd.WorkGroupID=wg.WorkGroupID left join Bas_Equipment eq on pd.EquipmentID=eq.EquipmentID left join Bas_Workshop w on pd.WID=w.WID 
left join Bas_Employee e on pd.EID=e.EID left join Bas_ProcedureFlow_UserDefine pud on pud.ProcedureFlowid=pd.procedureflowid and pud.PFDetailID=pd.id where pd.procedureflowid=@procedureflowid order by pd.showorder";
                return context.QueryDataTable(sql, sdp);
            }
        }
		
        /// <summary>
        /// Requests summary totals for the salaryhor and salary columns.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("salaryhor");
            items.Add("salary");
         }
	}
}
