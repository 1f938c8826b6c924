/*
 * Backs the template editing page: Initialize supplies the selectable bill types and the two
 * template kinds. SaveTemplate rejects a code or name already used by another template, then
 * either inserts a new row or, for a positive Id, updates the existing one through UpdateTemplate.
 * Both paths return an empty string when no row was affected and a success message otherwise.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.SysManage.Sms.ConfigProviders;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
	public class SmsEditTemplate :DbPage
	{
		
		public override void Initialize()
		{
			base.Initialize();
			Context["TemplateBillTypes"] = GetTemplateBillTypes();
			// Flag 0 marks a general template and 1 a bill-specific one. SmsTemplatePagerSource
			// and SmsTemplateSendConfigSelector treat templatetype 0 as usable for every bill
			// type.
			Context["TemplateTypes"] = new List<object>()
			                          	{
			                          		new {flag = 0 , name = "通用"},
			                          		new {flag = 1 , name = "单据专用"}
			                          	};
		}

		[WebMethod]
		public string SaveTemplate(Template template)
		{
			DbHelper.AddParameter("smstemplatecode", template.TemplateCode);
			DbHelper.AddParameter("smstemplatename", template.TemplateName);
			DbHelper.AddParameter("id", template.Id);

			// Excluding the template's own id lets an edit keep its code and name. A new template
			// with Id 0 collides with any row that shares either value.
			var sqlStr = "select smstemplatecode from SMSTemplate where (smstemplatecode=@smstemplatecode or smstemplatename=@smstemplatename) and id <> @id";
			var resultRow = DbHelper.SelectFirstRow(sqlStr);
			if(resultRow != null)
			{
				throw new Exception("已经存在相同编号或是相同名称的短信模板！");
			}
			// Ids above zero are edits, and zero or a negative id means a new template.
			if(template.Id > 0)
			{
				return UpdateTemplate(template);
			}
			sqlStr = @"  INSERT INTO SMSTemplate(smstemplatecode,smstemplatename,smstemplatecontent,smsbeizhu,templatetype,smsbilltype) values(@smstemplatecode,@smstemplatename,@smstemplatecontent,@smsbeizhu,@templatetype,@smsbilltype) ";
			
			DbHelper.AddParameter("@smstemplatecode", template.TemplateCode);
			DbHelper.AddParameter("@smstemplatename", template.TemplateName);
			DbHelper.AddParameter("@smstemplatecontent", template.Content);
			DbHelper.AddParameter("@smsbeizhu", template.Comment.AsEmptyIfNull());
			DbHelper.AddParameter("@templatetype", template.TemplateType);
			DbHelper.AddParameter("@smsbilltype", template.BillType);
			if(DbHelper.ExecuteNonQuerySQL(sqlStr) == 0)
			{
				return string.Empty;
			}
			return "保存短信模板成功！";
		}

		private string UpdateTemplate(Template template)
		{
            // The second statement copies the new code, name, content and comment into the
            // SMSBillType rows linked to this template through templateid, so those rows stay in
            // step with it.
            var sqlStr = @"
                    Update SMSTemplate set smstemplatecode=@smstemplatecode,smstemplatename=@smstemplatename,smstemplatecontent=@smstemplatecontent,smsbeizhu=@smsbeizhu,templatetype=@templatetype,smsbilltype=@smsbilltype where id=@id
                    Update SMSBillType set smstemplatecode=@smstemplatecode,smstemplatename=@smstemplatename,smstemplatecontent=@smstemplatecontent,smsbeizhu=@smsbeizhu
                    where templateid=@id  ";
			
			DbHelper.AddParameter("@smstemplatecode", template.TemplateCode);
			DbHelper.AddParameter("@smstemplatename", template.TemplateName);
			DbHelper.AddParameter("@smstemplatecontent", template.Content);
			DbHelper.AddParameter("@smsbeizhu", template.Comment.AsEmptyIfNull());
			DbHelper.AddParameter("@templatetype", template.TemplateType);
			DbHelper.AddParameter("@smsbilltype", template.BillType);
			DbHelper.AddParameter("@id", template.Id);
			if (DbHelper.ExecuteNonQuerySQL(sqlStr) == 0)
			{
				return string.Empty;
			}
			return "修改短信模板成功！";
		}

		private IHashObjectList GetTemplateBillTypes()
		{
            var sqlStr = "SELECT * From SMSBillType ";
			// In these versions, bill types listed under one BillName category are hidden.
			// SmsTemplatePagerSource applies the same filter.
			if (TelriDor.Web.Core.VersionInfo.IsS1OrS3Version())
				sqlStr += " WHERE SMSBillType NOT IN(SELECT Billtype FROM BillName WHERE BillNames='暂估类')";
            return DbHelper.Select(sqlStr);
		}
	}
}
