using System.ComponentModel;

namespace Ac.Model.Enum.Asset
{
    /// <summary>
    /// 固定资产状态
    /// </summary>
    [global::System.Serializable]
    public enum AssetStateType
    {
        /// <summary>
        /// 未知状态
        /// </summary>
        [Description("未知状态")]
        None,


        /// <summary>
        /// 初始化
        /// </summary>
        [Description("初始化")]
        Initialization,
        /// <summary>
        /// 未入账
        /// </summary>
        [Description("未入账")]
        NotRecorded,
        /// <summary>
        /// 已入账
        /// </summary>
        [Description("已入账")]
        Recorded,

        /// <summary>
        /// 已折旧
        /// </summary>
        [Description("已折旧")]
        Depreciation,


        /// <summary>
        /// 已清理
        /// </summary>
        [Description("已清理")]
        Cleaned,

        /// <summary>
        /// The names the asset lists filter by: no state chosen means all states (the inventory
        /// list then takes In (1,2,3,5)); an opening card in use is 1 and a card after opening is 3,
        /// as AssetDecreaseListService restores them (Using / InUseAfterStartingUpsage).
        /// </summary>
        全部 = None,
        Null = None,
        在用 = Initialization,
        Normal = Initialization,
        已审批 = Recorded,
        Inventory = Recorded,
        /// <summary>
        /// The states the asset import gives: a card imported at opening (正常) is 1, one found by
        /// inventory while the ledger is open (折旧中) is 3, as the decrease list restores them.
        /// </summary>
        正常 = Initialization,
        折旧中 = Recorded,
        /// <summary>
        /// The asset bills' names: an entry bill books a card that is not booked (the entry list
        /// sets it back to 2), a decrease bill clears a booked one, and the decrease list restores
        /// a card to 1 (opening) or 3 (after opening)
        /// </summary>
        HasBook = Recorded,
        NoBook = NotRecorded,
        Unrecognized = NotRecorded,
        Cleared = Cleaned,
        Using = Initialization,
        InUseAfterStartingUpsage = Recorded
    }
}
