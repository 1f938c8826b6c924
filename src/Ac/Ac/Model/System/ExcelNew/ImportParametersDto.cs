using System;
using System.Collections.Generic;

namespace Ac.Model.System.ExcelNew
{
    /// <summary>
    /// 导入参数集合
    /// </summary>
    [Serializable]
	public class ImportParametersDto
	{
		/// <summary>
		/// 导入excel格式
		/// </summary>
		public ExcelPreviewConfigDto ExcelConfig { get; set; }

		/// <summary>
		/// 账套配置
		/// </summary>
		public Ac_Sys_Finacial_Setting AcConfig { get; set; }

		/// <summary>
		/// 导入时需要的相关配置
		/// </summary>
		public Dictionary<string, string> BusinessConfig { get; set; }

		/// <summary>
		/// 数字位数字典：key 数字位数类型，value 小数位
		/// </summary>
		public Dictionary<string, Ac_Digit_Configuration_Dto> DigitConfig { get; set; }
	}
}
