using System;

namespace Tallenex.Model.Asset
{
	/// <summary>
	/// 单据批量操作
	/// </summary>
	[Serializable]
	public class BillBatchHandleDto
	{
		/// <summary>
		/// The Ids of the bills the single OperationType is applied to.
		/// </summary>
		public long[] Ids { get; set; }

		/// <summary>
		/// //0：审核 1：单据反记账 2：记账
		/// </summary>
		public byte OperationType { get; set; }
	}

}
