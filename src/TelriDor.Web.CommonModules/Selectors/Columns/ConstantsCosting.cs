namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    /// <summary>
    /// 成本核算方式 as the batch and serial selectors compare a product's costing method
    /// </summary>
    public static class ConstantsCosting
    {
        public enum GrassCostingMethodHz
        {
            /// <summary>
            /// 单批次 (the selectors' IfCostingThree)
            /// </summary>
            MethodSingleBatch = 3,
            // numbers not shown by the project
            MethodHaveGn = 6,
            MethodDateMultiUnit = 7
        }

        public enum CostingMethodType
        {
            MethodFive = 5
        }
    }
}
