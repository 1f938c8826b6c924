/*
 * Reply to the status call, holding the status as a string.
 */
using System;

namespace GartaDor.SDK.Entitys
{
	[Serializable]
	public class DogInfoStatus_Response:AopResponse
	{
		public string Status { get; set; }

	}
}
