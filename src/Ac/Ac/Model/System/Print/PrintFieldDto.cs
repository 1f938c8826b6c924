/*
 * Pairs a print field name with a dataField string.
 */
using System;
namespace Ac.Model.System.Print
{
	[Serializable]
	public class PrintFieldDto
	{
		public string name { get; set; }
		public string dataField { get; set; }
	}
}
