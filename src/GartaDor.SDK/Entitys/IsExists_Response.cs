/*
 * Reply to the existence check: an int Exists flag, the dog number and the user count.
 */
using System;

namespace GartaDor.SDK.Entitys
{
	[Serializable]
	public class IsExists_Response : AopResponse
	{
		public int Exists { get; set; }

		public string DogNumber { get; set; }

		public int UserCount { get; set; }
	}
}
