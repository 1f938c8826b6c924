using System;
using System.Security.Cryptography.X509Certificates;

namespace TelriDor.Web.Models.Report
{
    /// <summary>
    /// This inherits the 32 head_ fields, so one row holds both header and line user-defined
    /// values. For example, head_billdiy_ud3 and detail_billdiy_ud3 sit side by side. Every field
    /// is a string, even where the bill model keeps the same slot as a decimal or an int. Numbers
    /// and IDs therefore arrive as text and must be parsed before use. The lower-case names with
    /// their head_ and detail_ prefixes are what callers match on, so renaming a property breaks
    /// that match.
    /// </summary>
    public class DetailUserDefineModel : IndexUserDefineModel
    {
        /// <summary>
        /// 子表 billdiy_ud1
        /// </summary>
        public String detail_billdiy_ud1 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud2
        /// </summary>
        public String detail_billdiy_ud2 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud3
        /// </summary>
        public String detail_billdiy_ud3 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud4
        /// </summary>
        public String detail_billdiy_ud4 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud5
        /// </summary>
        public String detail_billdiy_ud5 { get; set; }

        /// <summary>
        /// 子表 billdiy_ud6
        /// </summary>
        public String detail_billdiy_ud6 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud7
        /// </summary>
        public String detail_billdiy_ud7 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud8
        /// </summary>
        public String detail_billdiy_ud8 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud9
        /// </summary>
        public String detail_billdiy_ud9 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud10
        /// </summary>
        public String detail_billdiy_ud10 { get; set; }

        /// <summary>
        /// 子表 billdiy_ud11
        /// </summary>
        public String detail_billdiy_ud11 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud12
        /// </summary>
        public String detail_billdiy_ud12 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud13
        /// </summary>
        public String detail_billdiy_ud13 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud14
        /// </summary>
        public String detail_billdiy_ud14 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud15
        /// </summary>
        public String detail_billdiy_ud15 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud16
        /// </summary>
        public String detail_billdiy_ud16 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud17
        /// </summary>
        public String detail_billdiy_ud17 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud18
        /// </summary>
        public String detail_billdiy_ud18 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud19
        /// </summary>
        public String detail_billdiy_ud19 { get; set; }

        /// <summary>
        /// 子表 billdiy_ud20
        /// </summary>
        public String detail_billdiy_ud20 { get; set; }

        /// <summary>
        /// 子表 billdiy_ud21
        /// </summary>
        public String detail_billdiy_ud21 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud22
        /// </summary>
        public String detail_billdiy_ud22 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud23
        /// </summary>
        public String detail_billdiy_ud23 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud24
        /// </summary>
        public String detail_billdiy_ud24 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud25
        /// </summary>
        public String detail_billdiy_ud25 { get; set; }

        /// <summary>
        /// 子表 billdiy_ud26
        /// </summary>
        public String detail_billdiy_ud26 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud27
        /// </summary>
        public String detail_billdiy_ud27 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud28
        /// </summary>
        public String detail_billdiy_ud28 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud29
        /// </summary>
        public String detail_billdiy_ud29 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud30
        /// </summary>
        public String detail_billdiy_ud30 { get; set; }

        /// <summary>
        /// 子表 billdiy_ud31
        /// </summary>
        public String detail_billdiy_ud31 { get; set; }
        /// <summary>
        /// 子表 billdiy_ud32
        /// </summary>
        public String detail_billdiy_ud32 { get; set; }


    }
}
