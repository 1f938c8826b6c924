/*
 * Pairs a cargo id and a Kid with their names, each defaulting to 0 or an empty string.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// It is marked Serializable as well as EntityClass.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]

    public class CargoStockDto
    {
        public int CargoID { get; set; } = 0;

        /// <summary>
        /// 必须返回CargoFullName
        /// </summary>
        public string CargoFullName { get; set; } = "";

        public int Kid { get; set; } = 0;

        /// <summary>
        /// 必须返回Kfullname
        /// </summary>
        public string Kfullname { get; set; } = "";

    }
}
