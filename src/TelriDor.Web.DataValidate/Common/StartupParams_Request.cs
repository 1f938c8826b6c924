/*
 * Defines a serializable request-parameter type that adds nothing to PageBaseParams but also
 * implements IRequestParams.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.DataValidate.Common {
	[Serializable]
	public class StartupParams_Request : PageBaseParams, TelriDor.Web.DataValidate.Interfaces.IRequestParams {
	}
}
