using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeProfit
{
	/// <summary>
	/// 生产预估毛利单页面权限项
	/// </summary>
	public enum SelfMadeProfitBillPagePowerItem
	{
		/// <summary>
		/// 查看
		/// </summary>
		[Power("生产预估毛利单查看权限", false)]
		SeePage = 0,

		/// <summary>
		/// 录入
		/// </summary>
		[Power("生产预估毛利单录入", false)]
		SaveDraft = 1,

		/// <summary>
		/// 修改
		/// </summary>
		[Power("生产预估毛利单修改", false)]
		Modify = 2,

		/// <summary>
		/// 删除
		/// </summary>
		[Power("生产预估毛利单删除", false)]
		Delete = 3,

		/// <summary>
		/// 打印
		/// </summary>
		[Power("生产预估毛利单打印", false)]
		Print = 4,

		/// <summary>
		/// 导出
		/// </summary>
		[Power("生产预估毛利单导出", false)]
		Export = 5,
	}
}
