/*
 * Login-required script page whose Initialize sets the page Title from the ntype parameter,
 * choosing one caption when it is "exp" and the other for any other value.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.ExpComment {
	[NeedLogin]
	public class ExpAndCommentQuery : Galbenia.Web.Script.Page {
		public IDependencyProvider Dependencies {
			get { return BasicConfigModuleDependencyProvider.Default; }
		}
		public override void Initialize() {
			base.Initialize();
			string ntype = pageParams["ntype"].ToString();
			// Equals here is ordinal and case-sensitive, so a value such as "EXP" gets the summary
			// caption.
			Context["Title"] = ntype.Equals("exp") ? "常用说明" : "常用摘要";
		}
	}
}
