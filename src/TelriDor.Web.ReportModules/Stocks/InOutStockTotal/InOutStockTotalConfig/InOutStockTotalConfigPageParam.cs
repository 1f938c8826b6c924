/*
 * Declares an empty serializable parameter type for the stock total configuration page that adds
 * nothing to PageBaseParams.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalConfig
{
	[Serializable]
	public class InOutStockTotalConfigPageParam : PageBaseParams
	{
	}
}
