/*
 * Holds a list of T items and a separately set itemCount.
 */
using System;
using System.Collections.Generic;
namespace Ac.Model.System.Print
{
	[Serializable]
	public class PrintDataDto<T>
	{
		public int itemCount { get; set; }
		public List<T> itemList { get; set; }
	}
}
