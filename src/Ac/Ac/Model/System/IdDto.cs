/*
 * Wraps a single long Id for passing one record identifier.
 */
using System;
namespace Ac.Model.System
{
	[Serializable]
	public class IdDto
	{
		public long Id { get; set; }
	}
}
