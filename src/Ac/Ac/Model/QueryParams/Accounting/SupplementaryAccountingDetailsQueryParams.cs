using System;

namespace Ac.Model.QueryParams.Accounting
{
	/// <summary>
	/// 辅助核算明细表
	/// </summary>
	[Serializable]
	public class SupplementaryAccountingDetailsQueryParams
	{
	}
}
