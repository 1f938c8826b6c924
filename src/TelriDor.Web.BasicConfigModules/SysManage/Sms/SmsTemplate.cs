/*
 * Lists SMS templates through a pager data source and deletes a template by id. With an empty bill
 * type the source returns every template, except in versions that hide one category of bill types.
 * A non-empty bill type narrows the list to general templates plus those for that type.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;


namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
	public class SmsTemplate : DbPage
	{
		/// <summary>
		/// 页面初始化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			Context["Templates"] = new SmsTemplatePagerSource(string.Empty);
		}

		/// <summary>
		/// 删除模板
		/// </summary>
		/// <param name="templateId"></param>
		/// <returns></returns>
		[WebMethod]
		public bool DeleteTemplate(int  templateId)
		{
			DbHelper.AddParameter("id", templateId);
            // Returns true when at least one row was deleted and false for an unknown id.
            return DbHelper.ExecuteNonQuerySQL("delete from SMSTemplate where id=@id") != 0;
		}
	}

	/// <summary>
	/// 模块数据源
	/// </summary>
	[Serializable]
	public class SmsTemplatePagerSource : DbPagerDataSource
	{
		/// <summary>
		/// 单据类型
		/// </summary>
		private string _billType;

		public SmsTemplatePagerSource(string billType)
		{
			this._billType = billType;
		}

		protected override DataTable DoQuery()
		{
			using (var helper = CreateDbHelper(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, true))
			{
				var sql = new StringBuilder();
				if(!string.IsNullOrEmpty(_billType))
				{
					helper.AddParameter("@BillType",_billType);
					sql.Append("SELECT * FROM SMSTemplate WHERE (templatetype=0 OR smsbilltype=@BillType)");
				}
				else
				{
					// The always-true condition lets the version filter below be added with AND in
					// either branch.
					sql.Append("SELECT * FROM SMSTemplate WHERE 1=1");
				}
				if (TelriDor.Web.Core.VersionInfo.IsS1OrS3Version())
					sql.Append(" AND SMSBillType NOT IN(SELECT Billtype FROM BillName WHERE BillNames='暂估类')");
				return helper.ExecuteSQL(sql.ToString());
			}
		}
	}
}
