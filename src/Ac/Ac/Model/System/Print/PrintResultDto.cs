/*
 * Bundles a template name, key field text and an untyped data object.
 */
using System;
namespace Ac.Model.System.Print
{
	[Serializable]
	public class PrintResultDto
	{
		public string templateName { get; set; }
		public string keyFields { get; set; }
		public object data { get; set; }
	}
}
