using Ac.Model.Attr;
using System;

namespace Ac.Model.System.ExcelNew
{
    /// <summary>
    /// 导入字段配置实体类
    /// </summary>
    [Serializable]
    public class ImportColumnConfigDto
	{
		/// <summary>
		/// 表头Id
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// 表头标题名称
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 表头字段名称
		/// </summary>
		public string DtColumn { get; set; }

		/// <summary>
		/// 是否必填
		/// </summary>
		public bool Required { get; set; }

		/// <summary>
		/// 有条件时是否必填
		/// </summary>
		public bool RequiredCondition { get; set; }

		/// <summary>
		/// 是否全部文档：0 表头，其他 表体
		/// </summary>
		public int Area { get; set; }

		/// <summary>
		/// 实体属性名
		/// </summary>
		public string PropertyName { get; set; }

    }
}
