namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
	public class Template
	{
		/// <summary>
		/// 模板编号
		/// </summary>
		public string TemplateCode { get; set; }
		
		/// <summary>
		/// 模板名称
		/// </summary>
		public string TemplateName { get; set; }
		/// <summary>
		/// 内容
		/// </summary>
		public string Content { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Comment { get; set; }
		/// <summary>
		/// 单据类型
		/// </summary>
		public int BillType { get; set; }
		/// <summary>
		/// 模板类型
		/// </summary>
		public int TemplateType { get; set; }
		/// <summary>
		/// 模板Id
		/// </summary>
		public int Id { get; set; }
	}

	public class TemplateSendConfig
	{
		public int Id { get; set; }
		/// <summary>
		/// 模板编号
		/// </summary>
		public string SmsTemplateCode { get; set; }

		/// <summary>
		/// 模板名称
		/// </summary>
		public string SmsTemplateName { get; set; }

		/// <summary>
		/// 内容
		/// </summary>
		public string SmsTemplateContent { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		public string SmsBeizhu { get; set; }

		public int Flag { get; set; }

		public bool Selected { get; set; }

		public int TemplateId { get; set; }
	}
}
