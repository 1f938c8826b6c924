/*
 * Holds the filters for the request plan list, all as strings that the data provider binds
 * unchanged to procedure parameters. Dates arrive as text. Some fields default to an empty string,
 * while others stay null until set.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.RequestPlan {
    [Serializable]
    public class RequestPlanParam : PageBaseParams {
        /// <summary>
        /// The four date fields, PCTypeID and ETypeID have no initializer, so they are bound as
        /// null unless the caller sets them.
        /// </summary>
        public String StartDate {
            get;
            set;
        }

        public String EndDate {
            get;
            set;
        }

        public String RequestStartDate {
            get;
            set;
        }

        public String RequestEndDate {
            get;
            set;
        }

        public String BillCode {
            get;
            set;
        } = "";

        public String PCTypeID {
            get;
            set;
        }

        public String BrandID {
            get;
            set;
        } = "";

        public String PTypeID {
            get;
            set;
        } = "";

        public String ETypeID {
            get;
            set;
        }

        public String DTypeID {
            get;
            set;
        } = "";

        public String Comment {
            get;
            set;
        } = "";
         

        public String Explain {
            get;
            set;
        } = "";
         
        public String Remarks {
            get;
            set;
        } = "";
        public String PlanState {
            get;
            set;
        } = "";
    }
}
