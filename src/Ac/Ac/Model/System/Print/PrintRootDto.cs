/*
 * Combines the list of detail field definitions with the detail data of T items.
 */
using System;
using System.Collections.Generic;
namespace Ac.Model.System.Print
{
	[Serializable]
	public class PrintRootDto<T>
	{
		public List<PrintFieldDto> detailFields { get; set; }
		public PrintDataDto<T> detailData { get; set; }
	}
}
