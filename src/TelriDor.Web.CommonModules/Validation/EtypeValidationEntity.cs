namespace TelriDor.Web.CommonModules.Validation
{    
        /// <summary>
        /// Staff record returned by the batch lookup. The remarks name the source column for each
        /// property, and the interface tags name the matching external field.
        /// </summary>
        public class EtypeValidationEntity
        {

            /// <summary>
            /// 职员内码
            /// </summary>
            /// <remarks>kid</remarks>
            /// <interface>K3ENCODEd</interface>
            public int KID { get; set; }

            /// <summary>
            /// 职员简名
            /// </summary>
            /// <remarks>etype.name</remarks>
            /// <interface>FUllname</interface>
            public string Name { get; set; }

            /// <summary>
            /// 性别
            /// </summary>
            /// <remarks>etype.sex</remarks>
            /// <interface>Sex</interface>
            public string Sex { get; set; }
        } 
}
