/*
 * Holds a display name and an Id kept as a string.
 */
using System;

namespace Ac.Model.Report
{
    [Serializable]
	public class SubsidiaryLedgerListAtypeDto
	{
		public string FullName { get; set; }

		public string Id { get; set; } 
	}
}
