namespace Ac.Model.System
{
    /// <summary>
    /// Bound from application configuration; the logging switches below are independent, so each
    /// one must be turned on by itself.
    /// </summary>
    public class AcAppSetting
    {
		/// <summary>
		/// 当前数据类型 
		/// parallels - 并联,
		/// parallels_beta - 内部使用的开发环境,
		/// serially - 串联
		/// </summary>
		public SystemType AcSourceType { get; set; }

		/// <summary>
		/// 是否开启SqlSugar的SQL日志
		/// </summary>
		public bool AcSqlLogEnable { get; set; }

		/// <summary>
		/// SQL日志配置中，SQL执行超过多少毫秒则会进行log Error
		/// </summary>
		public int AcSqlLogMilliSecond { get; set; }

		/// <summary>
		/// [开发模式下使用] 是否开启每次sql日志记录到Txt
		/// </summary>
		public bool AcSqlTxtLogEnable { get; set; }

		/// <summary>
		/// 是否写入访问接口参数日志
		/// 访问异步方法中请求的参数并写入TXT文档,自行判断类型
		/// </summary>
		public bool AcApiWriteRequestParameterLog { get; set; }
		/// <summary>
		/// 是否写入访问接口异常日志
		/// 访问接口异常请求的写入TXT文档
		/// </summary>
		public bool AcApiWriteRequestExceptionLog { get; set; }
		/// <summary>
		/// 是否写入响应内容日志
		/// 写入UserAction状态码和结果的TXT文档
		/// </summary>
		public bool AcApiWriteResponseLog { get; set; }
		/// <summary>
		/// 是否写入响应内容错误代码日志
		/// 响应错误代码，100状态异常的写入TXT文档,自行判断类型
		/// </summary>
		public bool AcApiWriteResponseErrorLog { get; set; }

    }
}
