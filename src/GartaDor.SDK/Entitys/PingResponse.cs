/*
 * Empty reply to the ping call; only the base reply fields apply.
 */
using System;

namespace GartaDor.SDK.Entitys
{
	[Serializable]
	public class PingResponse : AopResponse
	{

	}
}
