using System;
using System.Text.Json.Serialization;

namespace Ac.Model
{
	/// <summary>
	/// Plain carrier of a row id and the operation to apply to it; Id is a long so it fits 64-bit
	/// key columns.
	/// </summary>
	[Serializable]
	public class EditBaseDto
	{
		/// <summary>
		/// 数据Id, 对应数据行中 ID 字段的值
		/// </summary>
		public long Id { get; set; }

		/// <summary>
		/// 操作类型， 相关方法为 OperationType
		/// </summary>
		public Enum.OperationType OperationType { get; set; }
	}
}
