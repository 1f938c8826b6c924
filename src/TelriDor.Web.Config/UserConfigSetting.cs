/*
 * Exposes one tenant's user configuration as static, typed, read-only properties. Every property
 * goes through Setting. Setting fetches the cached configuration object from AppCache for the
 * session's tenant on each access and uses an empty hash object when nothing is cached. Each
 * property reads one key from that object and converts it to bool, int, decimal, string or
 * DateTime, sometimes with an explicit default. The InvalidateCache overloads and Clear remove the
 * cache entry so later reads load it again. Separately, the bill-print helpers parse comma lists
 * kept under print keys, and a few date helpers work out week and quarter boundaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.Config
{
    public static class UserConfigSetting
    {
        #region CacheKey
        /// <summary>
        /// Cache key for the configuration entry: the string form of
        /// ClientCacheKeyItems.UserConfig. Setting reads with it, and every InvalidateCache
        /// overload and Clear removes with it. They only act on the same entry while this one value
        /// is used by all of them.
        /// </summary>
        public static string Key
        {
            get { return ClientCacheKeyItems.UserConfig.ToString(); }
        }
        #endregion

        /// <summary>
        /// The static constructor is empty because the class has no static fields to set up. Every
        /// value is fetched through Setting at the moment it is read, so nothing is captured when
        /// the type is first touched.
        /// </summary>
        static UserConfigSetting()
        {
        }

        /// <summary>
        /// Source for every configuration property below. The getter runs a new AppCache lookup on
        /// each access. A read that follows an invalidation therefore sees whatever the cache holds
        /// by then. Reading ten properties in one request costs ten lookups and ten new UserContext
        /// objects.
        /// </summary>
        public static IHashObject Setting
        {
            get
            {
                // The lookup is scoped by the tenant taken from a fresh UserContext for the
                // current session. The same Key therefore gives each tenant its own configuration
                // object, and code running outside a user session gets whatever tenant that
                // context yields.
                var data = AppCache.Get(Key, new TelriDor.Runtime.Session.UserContext().ToSessionTenant());
                // On a miss, a placeholder result is built with an empty HashObject and the
                // current time as its version. The placeholder is only used by this call, so every
                // property read during a miss sees an empty object and gets its fallback value.
                if (data == null)
                {
                    data = new CacheDataResult {Data = new HashObject(), Version = DateTime.Now};
                }
                // The 'as' cast gives null instead of throwing when Data holds something that is
                // not an IHashObject.
                return data.Data as IHashObject;
            }
        }

        public static void InvalidateCache()
        {
            // Removes the entry for the session's own account and company. The Remove arguments
            // are the key, then 0, then the tenant and then the company, in the same order as the
            // explicit overload below. The null-conditional call skips the removal entirely when
            // AppCache.CacheMgrs is null.
            AppCache.CacheMgrs?.Remove(Key, 0, SessionManager.AccountId(), SessionManager.CompanyID );
        }

        public static void InvalidateCache(int tenantId, long companyID)
        {
            // Same removal, but for a tenant and company supplied by the caller rather than read
            // from the session. The caller can therefore invalidate another account's
            // configuration, for example after editing it from an administration page.
            AppCache.CacheMgrs?.Remove(Key, 0, tenantId, companyID);
        }

        public static void Clear()
        {
            // Clear is given only the key, with no tenant or company argument, unlike the
            // InvalidateCache overloads, which always name one tenant and company pair.
            AppCache.CacheMgrs?.Clear(Key);
        }

        /// <summary>
        /// 更新指定账套里的缓存
        /// </summary>
        /// <param name="dbName"></param>
        public static void InvalidateCache(string dbName)
        {
            // Starts as an empty list and is then replaced by the query result. The check further
            // down still guards against Select returning null.
            IHashObjectList list = new HashObjectList();

            // The master context comes from the IoC-resolved factory. The using block disposes it
            // before any cache entry is removed, so no connection stays open during the removal
            // loop.
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                var sql = @"SELECT id,companyid FROM dbo.FMD_AccountList where DBName=@dbname";
                // The database name is bound as the @dbname parameter, not concatenated into the
                // SQL text. Several accounts can point at one database, so the query can return
                // many rows, and each of them is invalidated below.
                list = db.Select(sql, new SqlDbParameters { { "@dbname", dbName } });
            }

            // No matching account rows means there is nothing to invalidate, so the method returns
            // without touching the cache.
            if (list == null || list.Count <= 0) return;

            foreach (var item in list)
            {
                var id = item.GetValue<int>("id");
                // id is read as int and companyid as long, matching the tenant and company
                // parameter types of the two-argument overload. The id takes the tenant position
                // in the Remove call.
                var companyId = item.GetValue<long>("companyid");

                // One Remove per account row. With three accounts on the same database, three
                // entries are removed, each keyed by its own id and company.
                AppCache.CacheMgrs?.Remove(Key, 0, id, companyId);
            }
        }

        #region 单据打印
        /// <summary>
        /// 新单是否可以打印
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintNew(int billType) {
            // Each print helper hands a fixed lowercase key to BillPrintCommon. The key names the
            // action: addstate for new bills, savestate for drafts, passstate for audits, and
            // savealert and passalert for skipping the prompt. The stored value under that key is
            // a comma list of the bill-type numbers the action applies to.
            return BillPrintCommon("addstate", billType);
        }
        /// <summary>
        /// 新单是否可以打印
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintNew(BillType billType)
        {
            // The BillType overloads cast to the enum's integer value. The stored lists must
            // therefore hold those integers, not enum names.
            return BillPrintNew((int)billType);
        }
        /// <summary>
        /// 草稿是否保存时是否需要打印
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintDraft(int billType)
        {
            // Reads savestate. The result is true only when the bill type's number appears as a
            // whole entry in that comma list, and false when the key is missing.
            return BillPrintCommon("savestate", billType);
        }
        /// <summary>
        /// 草稿是否保存时是否需要打印
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintDraft(BillType billType)
        {
            // Cast overload. The bill type is matched by its underlying integer in the savestate
            // list.
            return BillPrintDraft((int)billType);
        }
        /// <summary>
        /// 审核时是否需要打印
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintOrder(int billType)
        {
            // Example: with passstate stored as '1,11,45', BillPrintOrder(11) returns true and
            // BillPrintOrder(4) returns false. Matching is on whole entries, so 4 does not match
            // the 45 entry.
            return BillPrintCommon("passstate", billType);
        }
        /// <summary>
        ///  审核时是否需要打印
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintOrder(BillType billType)
        {
            // Cast overload for the audit-print check. It looks up the same passstate list as the
            // int version.
            return BillPrintOrder((int)billType);
        }
        /// <summary>
        /// 草稿是否保存单不需要弹出提示
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintDraftSkip(int billType)
        {
            // savealert uses the same list format as the other print keys. A missing key and an
            // unlisted bill type both give false.
            return BillPrintCommon("savealert", billType);
        }
        /// <summary>
        /// 草稿是否保存单不需要弹出提示
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintDraftSkip(BillType billType)
        {
            // Cast overload for the draft-prompt check, forwarding the enum's integer value to the
            // savealert lookup.
            return BillPrintDraftSkip((int)billType);
        }
        /// <summary>
        /// 审核单不需要弹出提示
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintOrderSkip(int billType)
        {
            // passalert is matched without trimming. A value stored as '11, 45', with a space
            // after the comma, yields the entry ' 45', which does not equal '45'.
            return BillPrintCommon("passalert", billType);
        }
        /// <summary>
        ///  审核单不需要弹出提示
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static bool BillPrintOrderSkip(BillType billType)
        {
            // Cast overload for the audit-prompt check, forwarding to the passalert lookup.
            return BillPrintOrderSkip((int)billType);
        }
        /// <summary>
        /// 单据可打印张数：0为无限制All
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public static int BillFullPrintCount(int billType)
        {
            // printnum holds billType=count entries separated by commas, for example '11=2,45=0'.
            // BillFullPrintCount(11) returns 2. For 45 it returns 0, which the summary treats as
            // unlimited. A bill type that is not listed also returns 0.
            if (Setting.ContainsKey("printnum"))
            {
                // The ?? turns a null stored value into an empty string, so Split always has a
                // string to work on.
                string[] educational = (Setting.GetValue<string>("printnum", "") ?? "").Split(',');
                foreach(string s in educational){
                    // Each entry should have the form number=number. An entry without '=' or with
                    // a non-numeric part is skipped. An empty stored value splits to one empty
                    // entry, which is also skipped.
                    string[] ss = s.Split('=');
                    int key, count;
                    // int.TryParse with its default style accepts surrounding spaces and a sign,
                    // so ' 11 = 2' still matches 11 with count 2. The first matching entry wins,
                    // so in '11=2,11=5' the 5 is never reached. For '11=2=9', only ss[1] is read,
                    // giving 2.
                    if(ss.Length > 1 && int.TryParse(ss[0], out key) && key == billType && int.TryParse(ss[1], out count)){
                        return count;
                    }
                }
                // The key is present but no entry matched. This returns the same 0 as a missing
                // key, so callers cannot tell an absent list from an unlisted bill type.
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// 单据可打印张数：0为无限制All
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public static int BillFullPrintCount(BillType billType)
        {
            // Cast overload. The enum's integer is compared against the parsed left-hand side of
            // each printnum entry.
            return BillFullPrintCount((int)billType);
        }

        /// <summary>
        /// 单据打印通用配置方法
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        private static bool BillPrintCommon(string configName, int billType)
        {
            // Presence is tested with configName as passed, but the value is read with
            // configName.ToLower(). Every caller in this class passes a lowercase literal, so both
            // refer to the same key.
            if (Setting.ContainsKey(configName))
            {
                // The ?? guards a null stored value. An empty value splits into one empty entry,
                // which never equals a bill-type number.
                string[] educational = (Setting.GetValue<string>(configName.ToLower(), "") ?? "").Split(',');
                foreach (string s in educational)
                {
                    // Convert.ToString on an int gives plain decimal digits, and Equals compares
                    // the strings exactly. An entry of '011' therefore does not match 11, even
                    // though int parsing would accept it.
                    if (Convert.ToString(billType).Equals(s))
                    {
                        return true;
                    }
                }
                // A present key whose list lacks the bill type returns false, the same result as a
                // missing key. Only an exact listed entry switches the action on.
                return false;
            }
            return false;
        }
        /// <summary>
        /// 单据打印通用配置方法
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        private static bool BillPrintCommon(string configName, BillType billType)
        {
            // Cast overload kept alongside the int version. The enum's underlying integer is the
            // value searched for in the comma list.
            return BillPrintCommon(configName, (int)billType);
        }
        #endregion

        #region  系统配置
     
        /// <summary>
        /// 是否启用平均成本价
        /// </summary>
        public static bool AverageCostPrice
        {
            // Like most flags below, this reads a lowercase key with no explicit default. When the
            // key is unset, the result is whatever GetValue<bool> produces without one. The int,
            // decimal and string readers that follow work the same way.
            get { return Setting.GetValue<bool>("averagecostprice"); }
        }
        /// <summary>
        /// 是否使用外币账
        /// </summary>
        public static bool IsForeignCurrency
        {
            get { return Setting.GetValue<bool>("isforeigncurrency"); }
        }
        /// <summary>
        /// 是否使用入库码编辑
        /// </summary>
        public static bool IfUseEntryCodeEXT
        {
            get { return Setting.GetValue<bool>("ifuseentrycodeext"); }
        }
        /// <summary>
        /// 是哪种成本价计算方式（手工录入，订货差价，领料成本价，领料实时成本价，汇总成本价）
        /// </summary>
        public static int Costing
        {
            // The stored integer is returned without a range check. Mapping it to the calculation
            // methods named in the summary is up to the code that reads it.
            get { return Setting.GetValue<int>("costing"); }
        }
        /// <summary>
        /// 左侧栏是否显示可用数量 bool型
        /// </summary>
        public static bool GridCount
        {
            get { return Setting.GetValue<bool>("gridcount"); }
        }
        /// <summary>
        /// 是否使用商品税率 bool型
        /// </summary>
        public static bool AssessType
        {
            get { return Setting.GetValue<bool>("assesstype"); }
        }
        /// <summary>
        /// 是否有调拨通用单据 bool型
        /// </summary>
        public static bool IfMoveBillUserDefined
        {
            get { return Setting.GetValue<bool>("ifmovebilluserdefined"); }
        }
        /// <summary>
        /// 最大单据数量
        /// </summary>
        public static int BillMaxCount
        {
            // 500 is passed to GetValue as the default value for this key.
            get { return Setting.GetValue<int>("billmaxcount", 500); }
        }
        /// <summary>
        /// 单据表格默认行数（未设置时取框架的默认行数）
        /// </summary>
        public static int BillDefaultRowCount
        {
            // The fallback is the framework's Settings.DefaultRowCount rather than a literal.
            // Changing that framework value also changes what this property returns when the key
            // is unset.
            get { return Setting.GetValue<int>("billdefaultrowcount", Galbenia.Web.Script.Settings.DefaultRowCount); }
        }
        /// <summary>
        /// 单据打印的附件图片个数
        /// </summary>
        public static int BillFilePrint
        {
            get { return Setting.GetValue<int>("billfileprint"); }
        }
        /// <summary>
        /// 销售单据确认后是否自动刷新单价,0不刷新，1刷新，当前价<>单据价 ，2强制刷新，不提示
        /// </summary>
        public static int IfRefreshSaleBillDetailPrice
        {
            // The three modes 0, 1 and 2 from the summary are passed through as stored. A value
            // outside them reaches callers unchanged, because nothing here validates it.
            get { return Setting.GetValue<int>("ifrefreshsalebilldetailprice"); }
        }
        /// <summary>
        /// 采购单据确认后是否自动刷新成本价 ，0不刷新，1刷新，当前价<>单据价 ，2强制刷新，不提示 
        /// </summary>
        public static int IfRefreshBuyBillDetailPrice
        {
            // Same three-state scheme as the sale-side property above, read from its own key. The
            // two can be set independently.
            get { return Setting.GetValue<int>("ifrefreshbuybilldetailprice"); }
        }
        /// <summary>
        /// 关闭此开关 酒业 终端账毛利明细中日期是否加入时分秒  原if(acprofit()and not acprofitto())
        /// </summary>
        public static bool Acprofit
        {
            // Acprofit and Acprofitto are separate keys read independently. Any combined condition
            // between them has to be built where both are read.
            get { return Setting.GetValue<bool>("acprofit"); }
        }
        /// <summary>
        /// 打开此开关后 终端账统计时日期加入时分秒
        /// </summary>
        public static bool Acprofitto
        {
            get { return Setting.GetValue<bool>("acprofitto"); }
        }
        /// <summary>
        /// 是否启用财务一通用单据余额控制
        /// </summary>
        public static bool Acvhrchk
        {
            // Each finance control flag here reads its own key. Enabling one does not change what
            // the others return.
            get { return Setting.GetValue<bool>("acvhrchk"); }
        }
        /// <summary>
        /// 是否启用财务二对账单余额控制
        /// </summary>
        public static bool Actellerchk
        {
            get { return Setting.GetValue<bool>("actellerchk"); }
        }
        /// <summary>
        /// 统计终端账时,可选择其不生成的业务单据。
        /// </summary>
        public static bool Acsummary
        {
            get { return Setting.GetValue<bool>("acsummary"); }
        }
        /// <summary>
        /// 统计调入预存平，同步收入;统计调出预存平，同步支出
        /// </summary>
        public static bool Acbfsummary
        {
            get { return Setting.GetValue<bool>("acbfsummary"); }
        }
        /// <summary>
        /// 存收提预时，直接检查凭证条件做日记账
        /// </summary>
        public static bool Acpitdataflow
        {
            get { return Setting.GetValue<bool>("acpitdataflow"); }
        }
        /// <summary>
        /// 1库存进销售单，价：引京东价；2调拨单进京东价；3销单京东价
        /// </summary>
        public static int SetPriceName
        {
            // The integer selects one of the modes listed in the summary and is returned as
            // stored.
            get { return Setting.GetValue<int>("setpricename"); }
        }
        /// <summary>
        /// 销售出库录入的批号在库存中不存在，则提示"批号不存在"
        /// </summary>
        public static bool Acnobatchchk
        {
            get { return Setting.GetValue<bool>("acnobatchchk"); }
        }
        /// <summary>
        /// 具体单据中商品相同时，序列号不能相同
        /// </summary>
        public static bool Acallowthesame
        {
            get { return Setting.GetValue<bool>("acallowthesame"); }
        }
        /// <summary>
        /// 序列号引用前调拨单不可修改
        /// </summary>
        public static bool Acnomodno
        {
            get { return Setting.GetValue<bool>("acnomodno"); }
        }
        /// <summary>
        /// 自增凭证流水号
        /// </summary>
        public static bool Acvhflowno
        {
            get { return Setting.GetValue<bool>("acvhflowno"); }
        }
        /// <summary>
        /// 堆叠式流水码组成(日+单据编号)；累计式流水码组成(月+单据编号)
        /// </summary>
        public static bool Acvhsortpiod
        {
            get { return Setting.GetValue<bool>("acvhsortpiod"); }
        }
        /// <summary>
        /// 累计式流水号组成排除年份
        /// </summary>
        public static bool Acvhsortyear
        {
            get { return Setting.GetValue<bool>("acvhsortyear"); }
        }
        /// <summary>
        /// 是否使用商品赠品流水
        /// </summary>
        public static bool IsFreeItem
        {
            get { return Setting.GetValue<bool>("isfreeitem"); }
        }
        /// <summary>
        /// 使用服務商品 bool型
        /// </summary>
        public static bool UseServiceProduct
        {
            get { return Setting.GetValue<bool>("useserviceproduct"); }
        }
        /// <summary>
        /// 启用财务系统 bool型
        /// </summary>
        public static bool Finance
        {
            get { return Setting.GetValue<bool>("finance"); }
        }
        /// <summary>
        /// 会员卡模糊查询开关 bool型
        /// </summary>
        public static bool VipCardBlurSearch
        {
            get { return Setting.GetValue<bool>("vipcardblursearch"); }
        }
        /// <summary>
        /// 可用余额的最小值 decimal型
        /// </summary>
        public static decimal MinCanUseCent
        {
            // Read as decimal, so fractional amounts such as 0.5 keep their exact value instead of
            // being rounded by a floating-point type.
            get { return Setting.GetValue<decimal>("mincanusecent"); }
        }
        /// <summary>
        /// 序列号输入不可修改 bool型
        /// </summary>
        public static bool VipCardDoNotInput
        {
            get { return Setting.GetValue<bool>("vipcarddonotinput"); }
        }
        /// <summary>
        /// 使用读卡器设备 bool型
        /// </summary>
        public static bool UseCardReaderEquipment
        {
            get { return Setting.GetValue<bool>("usecardreaderequipment"); }
            // The setter assigns into the object that this access of Setting returned. It does not
            // write to any database or call any InvalidateCache overload.
            set { Setting["usecardreaderequipment"] = value; }
        }
        /// <summary>
        /// 维修项消费积分 int型
        /// </summary>
        public static int RepairItemsIntegral
        {
            get { return Setting.GetValue<int>("repairitemsintegral"); }
        }
        /// <summary>
        /// 维修项消费折扣类型 1-项目折扣 2-会员卡折扣 3-使用两者中高折扣 4两者中低折扣 
        /// </summary>
        public static int RepairItemsDiscountType
        {
            // Values 1 to 4 select the discount rule described in the summary. The integer is
            // passed through without validation.
            get { return Setting.GetValue<int>("repairitemsdiscounttype"); }
        }
        /// <summary>
        /// 余额相关
        /// </summary>
        public static bool VipOverage
        {
            get { return Setting.GetValue<bool>("vipoverage"); }
        }
        /// <summary>
        /// 最低消费金额
        /// </summary>
        public static decimal VipLowerNumber
        {
            // Decimal amount read straight from the configuration, with no explicit default
            // argument.
            get { return Setting.GetValue<decimal>("viplowernumber"); }
        }
        /// <summary>
        /// 充值完送
        /// </summary>
        public static bool VipOverageSend
        {
            get { return Setting.GetValue<bool>("vipoveragesend"); }
        }
        /// <summary>
        /// 积分余额相关
        /// </summary>
        public static bool UpgradePoint
        {
            get { return Setting.GetValue<bool>("upgradepoint"); }
        }
        /// <summary>
        /// 积分余额升级VIP
        /// </summary>
        public static bool UpgradePointToVip
        {
            get { return Setting.GetValue<bool>("upgradepointtovip"); }
        }
        /// <summary>
        /// 积分兑换余额
        /// </summary>
        public static bool VipJfChangeHip
        {
            get { return Setting.GetValue<bool>("vipjfchangehip"); }
        }
        /// <summary>
        /// 积分兑换余额大于该数时可兑换
        /// </summary>
        public static decimal VipJfChangeNumber
        {
            get { return Setting.GetValue<decimal>("vipjfchangenumber"); }
        }
        /// <summary>
        /// 设置会员卡读卡设备传输波特率-0-IC读卡器1200,1-IC读卡器2400 2—IC读卡器： 4800
        /// </summary>
        public static int Vipcardbaud
        {
            // The summary maps 0, 1 and 2 to baud rates. This property returns only the index, and
            // converting it to a rate is left to the reader.
            get { return Setting.GetValue<int>("vipcardbaud"); }
        }
        /// <summary>
        /// 设置读卡设备端口号(2~64)
        /// </summary>
        public static int Vipcardcom
        {
            // The port range 2 to 64 from the summary is not enforced here. Whatever integer is
            // stored is returned.
            get { return Setting.GetValue<int>("vipcardcom"); }
        }
        /// <summary>
        /// 会员卡类型：0symphony,1zebra
        /// </summary>
        public static int Vipcardtype
        {
            get { return Setting.GetValue<int>("vipcardtype"); }
        }
        /// <summary>
        /// 会员卡对应单据发生可回款
        /// </summary>
        public static bool Vipbillstoredbystypeid
        {
            get { return Setting.GetValue<bool>("vipbillstoredbystypeid"); }
        }
        /// <summary>
        /// 新卡密码必需是己用卡刷的顾客
        /// </summary>
        public static bool Newcardneedpassword
        {
            get { return Setting.GetValue<bool>("newcardneedpassword"); }
        }
        /// <summary>
        /// 会员卡CS模式
        /// </summary>
        public static int template
        {
            get { return Setting.GetValue<int>("template"); }
        }
        /// <summary>
        /// 凭证参数 0金额为0自动删除, 1凭证号顺增,2检查凭证借贷是否平, 4使用多币别凭证(汇率年,期),8允许单据中汇率小于设置值生成凭证,512凭证摘要加往来单位名称,1024借贷方不平相差的提示可不允许生成凭证
        /// </summary>
        public static int postingparameter
        {
            // The values are bit flags combined into one integer. For example, 1 | 2 | 512 = 515
            // turns on sequential numbering, the balance check and the partner name in the
            // summary. A single option is tested with (value & flag) != 0.
            get { return Setting.GetValue<int>("postingparameter"); }
        }
        /// <summary>
        /// 凭证参数:0不生成凭证，1一方，2两方,4立即过账，8审核自动过账，16审核时自动生成凭证并系统自动过账
        /// </summary>
        public static int IsInvocation
        {
            // Returned as the stored integer. Interpreting the codes listed in the summary is up
            // to the reader.
            get { return Setting.GetValue<int>("isinvocation"); }
        }
        /// <summary>
        /// 费用结转应收/应付 0不结转费用，1直接结转到应收或应付，2记入待摊费用
        /// </summary>
        public static int expensetoar
        {
            get { return Setting.GetValue<int>("expensetoar"); }
        }
        /// <summary>
        /// 会计年
        /// </summary>
        public static string fyear
        {
            // Kept as a string and not parsed. A caller that needs a number must convert it and
            // handle a missing value itself.
            get { return Setting.GetValue<string>("fyear"); }
        }
        /// <summary>
        /// 外挂程序
        /// </summary>
        public static string wsd
        {
            get { return Setting.GetValue<string>("wsd"); }
        }
        /// <summary>
        /// 外挂程序
        /// </summary>
        public static string wsf
        {
            get { return Setting.GetValue<string>("wsf"); }
        }
        /// <summary>
        /// sql
        /// </summary>
        public static string dsql
        {
            // The stored text is returned as is. This class neither runs nor checks it.
            get { return Setting.GetValue<string>("dsql"); }
        }
         
        /// <summary>
        /// dlinfo
        /// </summary>
        public static string dlinfo
        {
            get { return Setting.GetValue<string>("dlinfo"); }
        }
        /// <summary>
        /// 设置水晶报表导航的数量默认显示5个，最多10个
        /// </summary>
        public static int SetSysNavigation
        {
            get { return Setting.GetValue<int>("setsysnavigation"); }
        }
        /// <summary>
        /// 设置水晶报表导航和备份在桌面的模块显示顺寻:0、桌面1，导航2，备份3
        /// </summary>
        public static int SetSysHomePage
        {
            get { return Setting.GetValue<int>("setsyshomepage"); }
        }
        /// <summary>
        /// 设置快捷方式的显示顺序0、桌面1，导航2，备份3,在终端上用
        /// </summary>
        public static int SetSysDesktop
        {
            get { return Setting.GetValue<int>("setsysdesktop"); }
        }
        /// <summary>
        ///  3.0要弃用此配置(启用订货差价),
        /// </summary>
       [Obsolete("请使用Finance进行替换")]
        public static bool isuseacsystem
        {
            // Uses of this property are flagged with the obsolete message pointing at Finance. It
            // still reads its own isuseacsystem key, not finance.
            get { return Setting.GetValue<bool>("isuseacsystem"); }
        }
        /// <summary>
        /// 是否启用独立业务系统 0-独立客户端模式; 1-独立服务端模式；2-精细化账在移动端时使用服务端模式
        /// </summary>
        public static bool aloneusebsys
        {
            // Read as bool through GetValue<bool>, so the stored value is converted rather than
            // returned as a mode number.
            get { return Setting.GetValue<bool>("aloneusebsys"); }
        }
        /// <summary>
        /// 商品授权与精细化账挂钩
        /// </summary>
        public static bool commoditydatapermissiontofinemanagement
        {
            get { return Setting.GetValue<bool>("commoditydatapermissiontofinemanagement"); }
        }
        /// <summary>
        /// 允许调拨单、其它入或（其它出库单多库存单价等于0的仓库）
        /// </summary>
        public static bool allowzerocostwarehouse
        {
            get { return Setting.GetValue<bool>("allowzerocostwarehouse"); }
        }
         
        /// <summary>
        /// 0成本价为0的仓库只读
        /// </summary>
        public static bool zerocostwarehousereadcategory
        {
            get { return Setting.GetValue<bool>("zerocostwarehousereadcategory"); }
        }
        /// <summary>
        /// 所有税率
        /// </summary>
        public static decimal Alltaxrate
        {
            // 0 is passed explicitly as the default.
            get { return Setting.GetValue<decimal>("alltaxrate", 0); }
        }
        /// <summary>
        /// 国内默认税率
        /// </summary>
        public static decimal DefaultTaxRate
        {
            // 0 is passed explicitly as the default for the domestic rate. It is read
            // independently of alltaxrate above.
            get { return Setting.GetValue<decimal>("defaulttaxrate", 0); }
        }
        /// <summary>
        /// 商品选择或生成单价管控，1启用
        /// </summary>
        public static bool allowtbbillcostprice
        {
            get { return Setting.GetValue<bool>("allowtbbillcostprice"); }
        }
        /// <summary>
        /// 调拨单是否可调出成本为0的或欠货的仓库商品：0不用判断，1成本为0，2欠货，3成本为0或欠货
        /// </summary>
        public static int czbillcostcontroltype
        {
            // Codes 0 to 3 combine the two checks. 3 covers both the zero-cost and the shortage
            // case.
            get { return Setting.GetValue<int>("czbillcostcontroltype"); }
        }
        /// <summary>
        /// 0.一般表格1.网格
        /// </summary>
        public static int Gridtype
        {
            get { return Setting.GetValue<int>("gridtype"); }
        }
        /// <summary>
        /// 折扣控制，默认为0.95 小于此值则为折扣销售（sto_grade:098）
        /// </summary>
        public static decimal ZekouValue
        {
            // 1 is passed as the default value for this decimal setting.
            get { return Setting.GetValue<decimal>("zekouvalue", 1); }
        }
        /// <summary>
        /// 单据审核后打印
        /// </summary>
        public static bool PrintOrder
        {
            get { return Setting.GetValue<bool>("printorder"); }
        }
        /// <summary>
        /// 审核后选择不打印则下次审核时本次不提示(注意：必须PrintOrder=True才有效)
        /// </summary>
        public static bool PrintOrderSkip
        {
            get { return Setting.GetValue<bool>("printorderskip"); }
        }
        /// <summary>
        /// 新增时打印
        /// </summary>
        public static bool PrintNew
        {
            get { return Setting.GetValue<bool>("printnew"); }
        }
        /// <summary>
        /// 使用新单据编号规则，简称新编码规则（每天单据编号从1重新开始）
        /// </summary>
        public static bool Billcodeindex
        {
            get { return Setting.GetValue<bool>("billcodeindex"); }
        }
        /// <summary>
        /// 是否使用出单数量，如果使用，零售开单界面出现ＳＴＥＢ数输入框。
        /// </summary>
        public static bool SaleBillNum
        {
            get { return Setting.GetValue<bool>("salebillnum"); }
        }
        /// <summary>
        /// 单据客户锁定不让修改
        /// </summary>
        public static bool BtypeIsReadonly
        {
            // false is passed explicitly as the default.
            get { return Setting.GetValue<bool>("btypeisreadonly", false); }
        }
        /// <summary>
        /// 记录上次选择的商品
        /// </summary>
        public static bool RecordLastSelectPtype
        {
            // Same explicit false default as the property above, applied to its own key.
            get { return Setting.GetValue<bool>("recordlastselectptype", false); }
        }
        /// <summary>
        /// 自编单据编号 BOOL型 更新至3.0.0，不再支持
        /// </summary>
        public static bool IfBillCode
        {
            // Still reads ifbillcode even though the summary describes the option as no longer
            // supported. Nothing here blocks reading it.
            get { return Setting.GetValue<bool>("ifbillcode"); }
        }
        /// <summary>
        /// 使用无定义码箱价，如果该项为TRUE 则使用箱价己经定义的单位
        /// </summary>
        public static bool NoBillCode
        {
            get { return Setting.GetValue<bool>("nobillcode"); }
        }
        /// <summary>
        /// 使用单价管控 转至3.0单据类型里面进行配置，此配置不具备调试功能
        /// </summary>
        public static bool PriceTrack
        {
            get { return Setting.GetValue<bool>("pricetrack"); }
        }
        /// <summary>
        /// 使用销售订单管理应收额度
        /// </summary>
        public static bool SaleOrderArLimit
        {
            get { return Setting.GetValue<bool>("saleorderarlimit"); }
        }
        /// <summary>
        /// 凭证日期类型
        /// </summary>
        public static int voucherdatetype
        {
            get { return Setting.GetValue<int>("voucherdatetype"); }
        }
        /// <summary>
        /// 购销共用价格
        /// </summary>
        public static bool IsCombinePrice
        {
            get { return Setting.GetValue<bool>("iscombineprice"); }
        }
        /// <summary>
        /// 使用统一优先级
        /// </summary>
        public static bool IsUnifiedPriority
        {
            get { return Setting.GetValue<bool>("isunifiedpriority"); }
        }
        /// <summary>
        /// 已选单据条数
        /// </summary>
        public static int SelectedVoucherCount
        {
            get { return Setting.GetValue<int>("selectedvouchercount"); }
        }
        /// <summary>
        /// 固定资产
        /// </summary>
        public static int Assets
        {
            get { return Setting.GetValue<int>("assets"); }
        }
        /// <summary>
        /// 使用配套业务员
        /// </summary>
        public static int innerstypesaleralation
        {
            get { return Setting.GetValue<int>("innerstypesaleralation"); }
        }
        /// <summary>
        /// 需提示第一个打开的下拉框，0:判断关闭;1:判断打开
        /// </summary>
        public static int TbCount
        {
            get { return Setting.GetValue<int>("tbcount"); }
        }
        /// <summary>
        /// 默认集团版查询
        /// </summary>
        public static string defaultQueryWeb
        {
            get { return Setting.GetValue<string>("defaultqueryweb"); }
        }
        /// <summary>
        /// 打开色彩按钮
        /// </summary>
        public static bool IsDzt
        {
            // Reads isdzt. IsDZT further down reads the same key, so the two return the same value
            // for a given configuration object.
            get { return Setting.GetValue<bool>("isdzt"); }
        }
        /// <summary>
        /// 用于出客户端
        /// </summary>
        public static bool IsCloud
        {
            get { return Setting.GetValue<bool>("iscloud"); }
        }
        /// <summary>
        /// 网络版设置
        /// </summary>
        public static bool IsIntelnet
        {
            get { return Setting.GetValue<bool>("isintelnet"); }
        }
        /// <summary>
        /// 网络版是否检查时间 1：检查；0，false 不检查
        /// </summary>
        public static string IsIntelnetCheckDate
        {
            // Returned as a string, not a bool. The summary's 1, 0 and false are whatever text was
            // stored, so the comparison is left to the reader.
            get { return Setting.GetValue<string>("isintelnetcheckdate"); }
        }
        /// <summary>
        /// 网络版检查天
        /// </summary>
        public static string IsIntelnetCheckDays
        {
            // The number of days is kept as text and is not parsed here.
            get { return Setting.GetValue<string>("isintelnetcheckdays"); }
        }
        /// <summary>
        /// 服务有效期
        /// </summary>
        public static string SstagesValid
        {
            get { return Setting.GetValue<string>("sstagesvalid"); }
        }
        /// <summary>
        /// 账单是否需要签收 0不需要,1需要,2自动处理
        /// </summary>
        public static int AcTellerSign
        {
            // 0, 1 and 2 select the handling mode from the summary and are returned unchanged.
            get { return Setting.GetValue<int>("actellersign"); }
        }
        /// <summary>
        /// 账单生成日记账处理
        /// </summary>
        public static int TeJournal
        {
            get { return Setting.GetValue<int>("tejournal"); }
        }
        /// <summary>
        /// 账单转对账单在已生成日记账是：赋对账状态
        /// </summary>
        public static int TeStatement
        {
            get { return Setting.GetValue<int>("testatement"); }
        }
        /// <summary>
        /// 账单转对账单在已生成日记账是：不允许在对账单列表中出现
        /// </summary>
        public static int TeEndEqual
        {
            get { return Setting.GetValue<int>("teendequal"); }
        }
        /// <summary>
        /// 账单转财务模块走凭证不生成日记账
        /// </summary>
        public static int TeVoucherToJournal
        {
            get { return Setting.GetValue<int>("tevouchertojournal"); }
        }
        /// <summary>
        /// 连锁终端URL
        /// </summary>
        public static string internetaddr
        {
            get { return Setting.GetValue<string>("internetaddr"); }
        }
        /// <summary>
        /// 使用服务商品-使用否，0-默认不使用，1-默认使用 3.2使用bool型
        /// </summary>
        public static int useserviceproduct
        {
            // UseServiceProduct above reads the same useserviceproduct key as a bool. This
            // property reads it as an int, so whatever is stored has to make sense to both
            // conversions.
            get { return Setting.GetValue<int>("useserviceproduct"); }
        }
        /// <summary>
        /// 启用财务系统-是否启用,0-否，1-是,2-精细化账是否启用  3.2使用bool型
        /// </summary>
        public static int finance
        {
            // Finance above reads finance as a bool, and this property reads the same key as an
            // int with the 0, 1 and 2 meanings from the summary.
            get { return Setting.GetValue<int>("finance"); }
        }
        /// <summary>
        /// 设置水晶报表导航的数量默认显示5个，最多10个（修改为：水晶报表列表中顺序号）
        /// </summary>
        public static int VoucherReportIndex
        {
            get { return Setting.GetValue<int>("voucherreportindex"); }
        }
        /// <summary>
        /// 天乙税控盘，第一次开票（新开户服务商）调用此方法维护客户端版本号
        /// </summary>
        public static int lbcount
        {
            get { return Setting.GetValue<int>("lbcount"); }
        }
        /// <summary>
        /// 是否显示广告
        /// </summary>
        public static bool isshowbanner
        {
            get { return Setting.GetValue<bool>("isshowbanner"); }
        }
        ///<summary> 
        ///广告气泡显示的时间
        /// </summary>
        public static int closebannertime
        {
            get { return Setting.GetValue<int>("closebannertime"); }
        }
        /// <summary>
        /// 广告信息批处理显示方式 0：依次显示-2.1以前兼容  1：随机显示 
        /// </summary>
        public static bool allowpopbatch
        {
            get { return Setting.GetValue<bool>("allowpopbatch"); }
        }
        /// <summary>
        /// 天乙税控盘启用月头中管理
        /// </summary>
        public static int beforeisshowbanner
        {
            // Integer read from its own key, independent of the isshowbanner flag above despite
            // the similar name.
            get { return Setting.GetValue<int>("beforeisshowbanner"); }
        }
        /// <summary>
        /// 需要预先向客服申请，否则无效
        /// </summary>
        public static bool IsInvoice
        {
            get { return Setting.GetValue<bool>("isinvoice"); }
        }
        /// <summary>
        /// 图片标识
        /// </summary>
        public static string fxsysflag
        {
            get { return Setting.GetValue<string>("fxsysflag"); }
        }
        /// <summary>
        /// 续费提醒
        /// </summary>
        public static int rgday
        {
            get { return Setting.GetValue<int>("rgday"); }
        }
        /// <summary>
        ///  读取到期时间
        /// </summary>
        public static string rgcheckdate
        {
            get { return Setting.GetValue<string>("rgcheckdate"); }
        }
        /// <summary>
        /// 首页选择样式
        /// </summary>
        public static int IndexPageStyle
        {
            get { return Setting.GetValue<int>("indexpagestyle"); }
        }
        /// <summary>
        /// 首页刷新频率0为关闭，1为按天，2为按时
        /// </summary>
        public static int FrequencyType
        {
            get { return Setting.GetValue<int>("frequencytype"); }
        }
        /// <summary>
        /// 按天刷新首页数据
        /// </summary>
        public static int Day_IndexPagereftime
        {
            get { return Setting.GetValue<int>("day_indexpagereftime"); }
        }
        /// <summary>
        /// 按时刷新首页数据
        /// </summary>
        public static int Time_IndexPagereftime
        {
            get { return Setting.GetValue<int>("time_indexpagereftime"); }
        }
        /// <summary>
        /// 每次刷新得时间
        /// </summary>
        public static DateTime IndexLastTime
        {
            // Converted to DateTime by GetValue. No default is given, so an unset key produces
            // whatever GetValue<DateTime> returns without one.
            get { return Setting.GetValue<DateTime>("indexlasttime"); }
        }
        /// <summary>
        /// 收支单位单据切换时默认转出方案数量
        /// </summary>
        public static int SchemeCount
        {
            get { return Setting.GetValue<int>("schemecount"); }
        }
        /// <summary>
        /// 是否启用红字业务单据
        /// </summary>
        public static int FinanceIsRed
        {
            get { return Setting.GetValue<int>("financeisred"); }
        }
        /// <summary>
        /// 启用红字业务单据下，红字业务单据保存方式
        /// </summary>
        public static int FinanceIsRedSaveType
        {
            get { return Setting.GetValue<int>("financeisredsavetype"); }
        }
        /// <summary>
        /// 启用实体店商品数量编辑功能
        /// </summary>
        public static bool IsPhysicalsStock
        {
            get { return Setting.GetValue<bool>("isphysicalsstock"); }
        }

        /// <summary>
        /// 启用组合商品
        /// </summary>
        public static bool CombinAtionProduct
        {
            // CombinAtionProduct and Iscombinationproduct further down both read
            // combinationproduct, so they always agree for the same configuration object.
            get { return Setting.GetValue<bool>("combinationproduct"); }
        }
        /// <summary>
        /// 启用上架管理
        /// </summary>
        public static bool UseOnShelves
        {
            get { return Setting.GetValue<bool>("useonshelves"); }
        }
        /// <summary>
        /// 启用拣货管理
        /// </summary>
        public static bool UsePickGoods
        {
            get { return Setting.GetValue<bool>("usepickgoods"); }
        }
        /// <summary>
        /// 启用配送管理
        /// </summary>
        public static bool UseTransport
        {
            get { return Setting.GetValue<bool>("usetransport"); }
        }
        /// <summary>
        /// 业务往来单位默认是自身
        /// </summary>
        public static bool UseAtypeFrom
        {
            get { return Setting.GetValue<bool>("useatypefrom"); }
        }
        /// <summary>
        /// 启用经营方式小票价,传统版有用到
        /// </summary>
        public static bool IndependentOutPrice
        {
            get { return Setting.GetValue<bool>("independentoutprice"); }
        }
        /// <summary>
        /// 启用组合商品
        /// </summary>
        public static bool Iscombinationproduct
        {
            // Same key as CombinAtionProduct above. The two properties are interchangeable readers
            // of one setting.
            get { return Setting.GetValue<bool>("combinationproduct"); }
        }
        /// <summary>
        /// 按业务分类独立开关
        /// </summary>
        public static bool StypeIndependentOpen
        {
            get { return Setting.GetValue<bool>("stypeindependentopen"); }
        }
        /// <summary>
        /// 启用色彩系统
        /// </summary>
        public static bool IsDZT
        {
            // Second reader of isdzt alongside IsDzt. Changing that key changes both properties.
            get { return Setting.GetValue<bool>("isdzt"); }
        }
        /// <summary>
        /// 网店系统URL
        /// </summary>
        public static string wdshopurl
        {
            get { return Setting.GetValue<string>("wdshopurl"); }
        }
        /// <summary>
        /// 是否使用金融服务功能
        /// </summary>
        public static bool isShowFinancingServices
        {
            get { return Setting.GetValue<bool>("isshowfinancingservices"); }
        }
        /// <summary>
        /// 是否启用BETA功能 
        /// </summary>
        public static bool isBeta
        {
            get { return Setting.GetValue<bool>("isbeta"); }
        }
        /// <summary>
        /// 是否启用双单位
        /// </summary>
        public static bool DoubleUnit
        {
            get { return Setting.GetValue<bool>("doubleunit"); }
        }
        /// <summary>
        /// 不使用默认数量1
        /// </summary>
        public static bool IifUseGoodsNumber
        {
            // Reads ifusegoodsnumber, the same key as IfUseGoodsNumber further down. The two
            // properties return the same value.
            get { return Setting.GetValue<bool>("ifusegoodsnumber"); }
        }
        /// <summary>
        /// 销售预估成本计算规则0原始进价，1基准价，2最新成本价，3加权平均成本价，4移动平均成本价，5批次定位成本价，6单据录入价
        /// </summary>
        public static int SaleBaseCalcuRule
        {
            // Codes 0 to 6 pick the cost basis listed in the summary. The buy-side and
            // subcontract-side properties below use the same code table with their own keys.
            get { return Setting.GetValue<int>("salebasecalcurule"); }
        }
        /// <summary>
        /// 采购预估实际金额计算规则: 0原始进价，1基准价，2最新成本价，3加权平均成本价，4移动平均成本价，5批次定位成本价，6单据录入价
        /// </summary>
        public static int BuyBaseCalcuRule
        {
            get { return Setting.GetValue<int>("buybasecalcurule"); }
        }
        /// <summary>
        /// 委托加工预估实际金额计算规则: 0原始进价，1基准价，2最新成本价，3加权平均成本价，4移动平均成本价，5批次定位成本价，6单据录入价
        /// </summary>
        public static int SubontractBaseCalcurule
        {
            get { return Setting.GetValue<int>("subontractbasecalcurule"); }
        }
        /// <summary>
        ///  业务往来,无部门所有业务员”
        /// </summary>
        public static bool BtypeAll
        {
            get { return Setting.GetValue<bool>("btypeall"); }
        }
        /// <summary>
        /// 需等到单据日期日过后N天
        /// </summary>
        public static bool PassOneDay
        {
            get { return Setting.GetValue<bool>("passoneday"); }
        }
        /// <summary>
        /// 调拨单转入子仓库数量不可超出转出子仓库数量
        /// </summary>
        public static bool MoveInOutKLimit
        {
            get { return Setting.GetValue<bool>("moveinoutklimit"); }
        }
        /// <summary>
        ///  调账单转入账户余额不能少于转出账户余额
        /// </summary>
        public static bool ChgMoneyALimit
        {
            get { return Setting.GetValue<bool>("chgmoneyalimit"); }
        }
        /// <summary>
        /// 销售订单审核时是否自动刷新价格
        /// </summary>
        public static bool IFSaleOrderSalePrice
        {
            get { return Setting.GetValue<bool>("ifsaleordersaleprice"); }
        }
        /// <summary>
        ///  采购订单审核时是否自动刷新价格
        /// </summary>
        public static bool IFBuyOrderBuyPrice
        {
            get { return Setting.GetValue<bool>("ifbuyorderbuyprice"); }
        }
        /// <summary>
        /// 销售订单审核后是否可刷新已确认量
        /// </summary>
        public static bool IFSaleOrderCanQty
        {
            get { return Setting.GetValue<bool>("ifsaleordercanqty"); }
        }
        /// <summary>
        /// 采购订单审核后是否可刷新已确认量
        /// </summary>
        public static bool IFBuyOrderSureQty
        {
            get { return Setting.GetValue<bool>("ifbuyordersureqty"); }
        }
        /// <summary>
        ///  销售订单己刷新已确认量是否可变更数量
        /// </summary>
        public static bool IFSaleOrderShowQty
        {
            get { return Setting.GetValue<bool>("ifsaleordershowqty"); }
        }
        /// <summary>
        /// 采购订单己刷新已确认量是否可变更数量
        /// </summary>
        public static bool IFBuyOrderShowQty
        {
            get { return Setting.GetValue<bool>("ifbuyordershowqty"); }
        }
        /// <summary>
        /// 销售订单己刷新已确认量是否可变更AR
        /// </summary>
        public static bool IFSaleOrderShowArAp
        {
            get { return Setting.GetValue<bool>("ifsaleordershowarap"); }
        }
        /// <summary>
        /// 采购订单己刷新已确认量是否可变更AP
        /// </summary>
        public static bool IFBuyOrderShowArAp
        {
            get { return Setting.GetValue<bool>("ifbuyordershowarap"); }
        }
        /// <summary>
        /// 使用商品入库码
        /// </summary>
        public static bool IfUsePEntryCode
        {
            get { return Setting.GetValue<bool>("ifusepentrycode"); }
        }
        /// <summary>
        /// 商品型号，相对应的CODE_FIELD1,
        /// </summary>
        public static bool IfUsePStandard
        {
            get { return Setting.GetValue<bool>("ifusepstandard"); }
        }
        /// <summary>
        /// 商品系列
        /// </summary>
        public static bool IfUsePType
        {
            get { return Setting.GetValue<bool>("ifuseptype"); }
        }
        /// <summary>
        /// 商品产地，
        /// </summary>
        public static bool IfUsePArea
        {
            get { return Setting.GetValue<bool>("ifuseparea"); }
        }
        /// <summary>
        /// 启用序列号或批号管理功能
        /// </summary>
        public static bool mngSerial
        {
            get { return Setting.GetValue<bool>("mngserial"); }
        }
        /// <summary>
        /// 启用序列号关联
        /// </summary>
        public static bool serialRelation
        {
            get { return Setting.GetValue<bool>("serialrelation"); }
        }
        /// <summary>
        /// 使用三方会员管理系统
        /// </summary>
        public static bool UseVipManage
        {
            get { return Setting.GetValue<bool>("usevipmanage"); }
        }
        /// <summary>
        /// 采购单据强制录入预估实际购入金额
        /// </summary>
        public static bool NeedBuyAssessMoney1
        {
            get { return Setting.GetValue<bool>("needbuyassessmoney1"); }
        }
        /// <summary>
        /// 使用CRM
        /// </summary>
        public static bool addCRM
        {
            get { return Setting.GetValue<bool>("addcrm"); }
        }
        /// <summary>
        /// CRM默认地址
        /// </summary>
        public static bool defaultCRMURL
        {
            get { return Setting.GetValue<bool>("defaultcrmurl"); }
        }
        /// <summary>
        /// 启用低值易耗品序列号
        /// </summary>
        public static bool mngLendSerial
        {
            get { return Setting.GetValue<bool>("mnglendserial"); }
        }
        /// <summary>
        ///  保存时需录入序列号
        /// </summary>
        public static bool DraftSaveNeedSerial
        {
            get { return Setting.GetValue<bool>("draftsaveneedserial"); }
        }
        /// <summary>
        /// 保存时不强制输入标准数量
        /// </summary>
        public static bool NoNeedQtySave
        {
            get { return Setting.GetValue<bool>("noneedqtysave"); }
        }
        /// <summary>
        /// 审核时不强制输入标准数量
        /// </summary>
        public static bool NoNeedQtyPass
        {
            get { return Setting.GetValue<bool>("noneedqtypass"); }
        }
        /// <summary>
        /// 单据保存单据后自动打印
        /// </summary>
        public static bool PrintDraft
        {
            get { return Setting.GetValue<bool>("printdraft"); }
        }
        /// <summary>
        /// 保存单据时不需要弹出提示
        /// </summary>
        public static bool PrintDraftSkip
        {
            get { return Setting.GetValue<bool>("printdraftskip"); }
        }
        /// <summary>
        /// 单据保存或审核时成本价异常提示
        /// </summary>
        public static bool CostPriceAnomaly
        {
            get { return Setting.GetValue<bool>("costpriceanomaly"); }
        }
        /// <summary>
        /// 取消快速打印选项 bool型 此项需要版本再议
        /// </summary>
        public static bool CloseQuickPrint
        {
            get { return Setting.GetValue<bool>("closequickprint"); }
        }
        /// <summary>
        /// 自动生成出货单强制自动生成临时出库，自动生成入货单强制自动生成临时入库
        /// </summary>
        public static bool IfUsePUnitRate
        {
            get { return Setting.GetValue<bool>("ifusepunitrate"); }
        }
        /// <summary>
        /// 修改此开关后启用重新读取商品单位记忆的功能  增加商品单位分配
        /// </summary>
        public static bool IfUsePAssistantUnit
        {
            get { return Setting.GetValue<bool>("ifusepassistantunit"); }
        }
        /// <summary>
        /// Read as a string rather than a bool, unlike the neighbouring flags. Callers get the
        /// stored text without conversion.
        /// </summary>
        public static string IfUsePAllotCostPrice
        {
            get { return Setting.GetValue<string>("ifusepallotcostprice"); }
        }
        /// <summary>
        /// 销单成本价回写采购单
        /// </summary>
        public static bool CostPriceSaleBack
        {
            get { return Setting.GetValue<bool>("costpricesaleback"); }
        }
        /// <summary>
        /// 采单成本价回写销售订单
        /// </summary>
        public static bool CostPriceBuyBack
        {
            get { return Setting.GetValue<bool>("costpricebuyback"); }
        }
        /// <summary>
        /// Sale-side counterpart of QtyBuyBack below, read from its own key.
        /// </summary>
        public static bool QtySaleBack
        {
            get { return Setting.GetValue<bool>("qtysaleback"); }
        }
        /// <summary>
        /// 采单数量回写销售订单
        /// </summary>
        public static bool QtyBuyBack
        {
            get { return Setting.GetValue<bool>("qtybuyback"); }
        }
        /// <summary>
        /// Plain bool flag read from backaffectscompletestatus, with no explicit default.
        /// </summary>
        public static bool BackAffectsCompleteStatus
        {
            get { return Setting.GetValue<bool>("backaffectscompletestatus"); }
        }
        /// <summary>
        /// Plain bool flag read from allotshowvirtualqty, with no explicit default.
        /// </summary>
        public static bool AllotShowVirtualQty
        {
            get { return Setting.GetValue<bool>("allotshowvirtualqty"); }
        }
        /// <summary>
        /// 使用扫描枪功能
        /// </summary>
        public static bool IfUseScan
        {
            get { return Setting.GetValue<bool>("ifusescan"); }
        }
        /// <summary>
        /// 打开自定义编码规则
        /// </summary>
        public static bool BillCodeConfig
        {
            get { return Setting.GetValue<bool>("billcodeconfig"); }
        }
        /// <summary>
        /// 账号余额检查
        /// </summary>
        public static bool ATypeBalanceCheck
        {
            get { return Setting.GetValue<bool>("atypebalancecheck"); }
        }
        /// <summary>
        /// 采购入库单或出货单审核后是否弹出是否将入库价刷新到商品
        /// </summary>
        public static bool PacketAndReceiveBillPassAutoUpdateSalePrice
        {
            get { return Setting.GetValue<bool>("packetandreceivebillpassautoupdatesaleprice"); }
        }
        /// <summary>
        /// 业务员成本价控制
        /// </summary>
        public static bool UnderCostPriceAlert
        {
            get { return Setting.GetValue<bool>("undercostpricealert"); }
        }
        /// <summary>
        /// 业务员修改单据
        /// </summary>
        public static bool BillEditEmployee
        {
            get { return Setting.GetValue<bool>("billeditemployee"); }
        }
        /// <summary>
        /// 调拨单转入成功时使用业务员！        勾上后，调拨单转出单据时，将业务员带入转入单据中，并按业务员操作库存及计算业绩。
        /// </summary>
        public static bool BillRemStockAndEmployee
        {
            get { return Setting.GetValue<bool>("billremstockandemployee"); }
        }
        /// <summary>
        /// 开票价管理
        /// </summary>
        public static bool AlertSalePriceUnderRecPrice
        {
            get { return Setting.GetValue<bool>("alertsalepriceunderrecprice"); }
        }
        /// <summary>
        ///  库存登账价管理
        /// </summary>
        public static bool AlertSalePriceUnderGoodsStocks
        {
            get { return Setting.GetValue<bool>("alertsalepriceundergoodsstocks"); }
        }
        /// <summary>
        /// 提现核定单审核后自动生成收款单
        /// </summary>
        public static bool AutoCreateResume
        {
            get { return Setting.GetValue<bool>("autocreateresume"); }
        }
        /// <summary>
        /// 启用供车系统
        /// </summary>
        public static bool QGCtrl
        {
            get { return Setting.GetValue<bool>("qgctrl"); }
        }
        /// <summary>
        /// 与采购订单中可用量同步
        /// </summary>
        public static bool BuyOrderSysDate
        {
            get { return Setting.GetValue<bool>("buyordersysdate"); }
        }
        /// <summary>
        /// 使用电子秤
        /// </summary>
        public static bool UseRelectronWeigh
        {
            // Reads userelectronweigh. The lowercase-named userelectronweigh property further down
            // reads the same key.
            get { return Setting.GetValue<bool>("userelectronweigh"); }
        }
        /// <summary>
        /// 使用订货单位数量
        /// </summary>
        public static bool IfUseGoodsNumber
        {
            // Same ifusegoodsnumber key as IifUseGoodsNumber above.
            get { return Setting.GetValue<bool>("ifusegoodsnumber"); }
        }
        /// <summary>
        /// 使用生产日期
        /// </summary>
        public static bool IfUseProduceDate
        {
            get { return Setting.GetValue<bool>("ifuseproducedate"); }
        }
        /// <summary>
        /// 使用有效日期
        /// </summary>
        public static bool IfUseValidDate
        {
            get { return Setting.GetValue<bool>("ifusevaliddate"); }
        }
        /// <summary>
        /// 完善客户生日日期提醒功能
        /// </summary>
        public static int VipBirthDayBj
        {
            get { return Setting.GetValue<int>("vipbirthdaybj"); }
        }
        /// <summary>
        /// 一个商品明细中多个入库码
        /// </summary>
        public static bool IfMultiCode
        {
            get { return Setting.GetValue<bool>("ifmulticode"); }
        }
        /// <summary>
        /// 生成销售单据直接审核
        /// </summary>
        public static bool OrderToSaleBillAudit
        {
            get { return Setting.GetValue<bool>("ordertosalebillaudit"); }
        }
        /// <summary>
        ///  生成采购单据审核
        /// </summary>
        public static bool OrderToBuyBillAudit
        {
            get { return Setting.GetValue<bool>("ordertobuybillaudit"); }
        }
        /// <summary>
        /// 商品授权为无效的商品不能录入单据
        /// </summary>
        public static bool InvalidGoodsForbidSale
        {
            get { return Setting.GetValue<bool>("invalidgoodsforbidsale"); }
        }
        /// <summary>
        /// 顶部使用单行菜单
        /// </summary>
        public static bool IfTopMenu
        {
            get { return Setting.GetValue<bool>("iftopmenu"); }
        }
        /// <summary>
        /// 登入时需要验证
        /// </summary>
        public static bool verifycode
        {
            get { return Setting.GetValue<bool>("verifycode"); }
        }
        /// <summary>
        /// 创凌SMSTEL接口或斯凡特/猎芯科技
        /// </summary>
        public static string smsAccount
        {
            // The account text is returned exactly as stored, and so is the password key below.
            // Neither is transformed here.
            get { return Setting.GetValue<string>("smsaccount"); }
        }
        /// <summary>
        /// 创凌SMSTEL密码或斯凡特/猎芯科技
        /// </summary>
        public static string smsPwd
        {
            get { return Setting.GetValue<string>("smspwd"); }
        }
        /// <summary>
        /// 启用货位管理
        /// </summary>
        public static bool mngcargospace
        {
            get { return Setting.GetValue<bool>("mngcargospace"); }
        }
        /// <summary>
        /// 单据需要选择部门信息
        /// </summary>
        public static bool BillNeedDepartment
        {
            get { return Setting.GetValue<bool>("billneeddepartment"); }
        }
        /// <summary>
        /// 单据流水号前数字
        /// </summary>
        public static string flowlen
        {
            // Kept as a string even though it holds a number. Callers parse it.
            get { return Setting.GetValue<string>("flowlen"); }
        }
        /// <summary>
        /// 注册--使用mac地址激活
        /// </summary>
        public static bool register
        {
            get { return Setting.GetValue<bool>("register"); }
        }
        /// <summary>
        /// 单据编码日期分隔符
        /// </summary>
        public static string BillCodeDateSeparator
        {
            get { return Setting.GetValue<string>("billcodedateseparator"); }
        }
        /// <summary>
        /// 单据编码中间编码10用2替换
        /// </summary>
        public static string BillCodeReplace
        {
            get { return Setting.GetValue<string>("billcodereplace"); }
        }
        /// <summary>
        /// 当单据编号重复时提醒
        /// </summary>
        public static bool AlertBillCodeRepeat
        {
            get { return Setting.GetValue<bool>("alertbillcoderepeat"); }
        }
        /// <summary>
        /// 单据编码规则改变提示
        /// </summary>
        public static bool AlertBillCodeChange
        {
            get { return Setting.GetValue<bool>("alertbillcodechange"); }
        }
        /// <summary>
        /// 单据编码允许重复
        /// </summary>
        public static bool BillCodeAllowRepeat
        {
            get { return Setting.GetValue<bool>("billcodeallowrepeat"); }
        }
        /// <summary>
        /// 流水号规则：YDbyDay根据天,YDbyMonth根据月份
        /// </summary>
        public static string FlowSet
        {
            // The summary names the expected values YDbyDay and YDbyMonth. They are compared as
            // text by readers, since this property returns the raw string.
            get { return Setting.GetValue<string>("flowset"); }
        }
        /// <summary>
        /// 单据编码生成的时间与单据日期是否相同
        /// </summary>
        public static string BillCodeCreateTime
        {
            get { return Setting.GetValue<string>("billcodecreatetime"); }
        }
        /// <summary>
        /// 比较相同品名
        /// </summary>
        public static bool EqualProName
        {
            get { return Setting.GetValue<bool>("equalproname"); }
        }
        /// <summary>
        /// 比较相同入库码
        /// </summary>
        public static bool EqualEntryCode
        {
            get { return Setting.GetValue<bool>("equalentrycode"); }
        }
        /// <summary>
        /// 回访时间间隔
        /// </summary>
        public static int HFDay
        {
            get { return Setting.GetValue<int>("hfday"); }
        }
        /// <summary>
        /// 单据可打印张数
        /// </summary>
        public static int FullPrintCount
        {
            // This is a single global count, separate from the per-bill-type counts that
            // BillFullPrintCount parses out of printnum.
            get { return Setting.GetValue<int>("fullprintcount"); }
        }
        /// <summary>
        /// 超过张数后扫描条码使用密码
        /// </summary>
        public static string FullPrintPassword
        {
            get { return Setting.GetValue<string>("fullprintpassword"); }
        }
        /// <summary>
        /// 低于零售价处理方式
        /// </summary>
        public static int LowSalePriceCheck
        {
            get { return Setting.GetValue<int>("lowsalepricecheck"); }
        }
        /// <summary>
        /// 低于零售价处理密码
        /// </summary>
        public static string LowSalePriceCheckPassWord
        {
            get { return Setting.GetValue<string>("lowsalepricecheckpassword"); }
        }
        /// <summary>
        /// 高于采购价处理方式
        /// </summary>
        public static int TopBuyPriceCheck
        {
            get { return Setting.GetValue<int>("topbuypricecheck"); }
        }
        /// <summary>
        /// 高于采购价处理密码 
        /// </summary>
        public static string TopBuyPriceCheckPassWord
        {
            get { return Setting.GetValue<string>("topbuypricecheckpassword"); }
        }

        /// <summary>
        /// 单据保存时不进行后续提示
        /// </summary>
        public static bool AfterSaveNoAlert
        {
            get { return Setting.GetValue<bool>("aftersavenoalert"); }
        }

        #region 虚拟库存相关的配置
        /// <summary>
        /// 是否启用虚拟库存
        /// </summary>
        public static bool isVirtualStock
        {
            get
            {
                // This region's readers each hit Setting once per access, like every other
                // property.
                return Setting.GetValue<bool>("isvirtualstock");
            }
        }
        /// <summary>
        /// iswd passes true as its default, unlike the other flags in this region, which give none.
        /// </summary>
        public static bool iswd
        {
            get
            {
                return Setting.GetValue<bool>("iswd", true);
            }
        }
        /// <summary>
        /// 审核之后是否发送消息提醒 此处暂作保留，不做开放
        /// </summary>
        public static bool isAuditingMessage
        {
            get
            {
                return Setting.GetValue<bool>("isauditingmessage"); 
            }
        }
        /// <summary>
        /// 显示授权信息 int型
        /// </summary>
        public static bool LincenseDisplay
        {
            get
            {
                // The value is stored as an integer and only exactly 1 counts as on. Values such
                // as 2 or -1 give false.
                return Setting.GetValue<int>("lincensedisplay") == 1;
            }
        }
        /// <summary>
        /// 启用收银机
        /// </summary>
        public static bool IsPosStart
        {
            get
            {
                return Setting.GetValue<bool>("isposstart");
            }
        }
        #endregion

        /// <summary>
        /// 虚拟库存的计算方式
        /// </summary>
        public static int VirtualStockMode
        {
            get
            {
                // The mode integer is returned unchanged. How each mode computes virtual stock is
                // up to the code that reads it.
                return Setting.GetValue<int>("virtualstockmode");
            }
        }
        /// <summary>
        /// 做虚库引用草稿
        /// </summary>
        public static string DraftPosting
        {
            get
            {
                return Setting.GetValue<string>("draftposting");
            }
        }
        /// <summary>
        /// 虚拟库存单据类型
        /// </summary>
        public static string VirtualStockBillType
        {
            get
            {
                // The list of bill types is kept as one string. Splitting it, if needed, is done
                // by the reader.
                return Setting.GetValue<string>("virtualstockbilltype");
            }
        }
        /// <summary>
        /// 虚拟库存所需要的SQL串
        /// </summary>
        public static string VirtualQtySQL
        {
            get
            {
                // The SQL text is only read here. This class never executes it.
                return Setting.GetValue<string>("virtualqtysql");
            }
        }
        /// <summary>
        /// 每次请求使用的表格行数
        /// </summary>
        public static int DocCapacity
        {
            get
            {
                // Returned as stored, with no explicit default passed.
                return Setting.GetValue<int>("doccapacity");
            }
        }
        /// <summary>
        /// 保存帐户输入过的
        /// </summary>
        public static bool saveinput
        {
            get
            {
                return Setting.GetValue<bool>("saveinput");
            }
        }
        /// <summary>
        /// 零售开单保存是自动打印
        /// </summary>
        public static bool RetailbillDirectPrint
        {
            get
            {
                return Setting.GetValue<bool>("retailbilldirectprint");
            }
        }
        /// <summary>
        /// 与销售订单中可用量同步
        /// </summary>
        public static bool SaleOrderSysDate
        {
            get
            {
                return Setting.GetValue<bool>("saleordersysdate");
            }
        }
        /// <summary>
        /// 默认币别
        /// </summary>
        public static string curinfo
        {
            get
            {
                return Setting.GetValue<string>("curinfo");
            }
        }

        /// <summary>
        /// 默认汇率
        /// </summary>
        public static string curdate
        {
            get
            {
                // Despite holding a rate, the value is returned as text and not converted to a
                // number here.
                return Setting.GetValue<string>("curdate");
            }
        }
        /// <summary>
        /// 经营方式变成红颜色的不能删除
        /// </summary>
        public static bool JSCannotBeRedWord
        {
            get { return Setting.GetValue<bool>("jscannotberedword"); }
        }
        /// <summary>
        /// 控制销售数量
        /// </summary>
        public static bool CheckSaleQty
        {
            get { return Setting.GetValue<bool>("checksaleqty"); }
        }
        /// <summary>
        /// 控制采购数量
        /// </summary>
        public static bool CheckBuyQty
        {
            get { return Setting.GetValue<bool>("checkbuyqty"); }
        }
        /// <summary>
        /// 进销一致控制进销数量
        /// </summary>
        public static bool CheckBuySaleQty
        {
            get { return Setting.GetValue<bool>("checkbuysaleqty"); }
        }
        /// <summary>
        /// 当进销一致控制进销数量开启时 存在差异 提示处理方式 0-直接提示 1-控制明细可查
        /// </summary>
        public static int ControlBuySaleQty
        {
            // 0 or 1 selects how a difference is reported when CheckBuySaleQty is on. This
            // property does not itself check that flag.
            get { return Setting.GetValue<int>("controlbuysaleqty"); }
        }
        /// <summary>
        /// Companion integer to ControlBuySaleQty, read from its own key without a default.
        /// </summary>
        public static int ControlBuySaleQtyCheck
        {
            get { return Setting.GetValue<int>("controlbuysaleqtycheck"); }
        }        
        /// <summary>
        /// 控制出货数量
        /// </summary>
        public static bool CheckOrderOrBuyQty
        {
            get { return Setting.GetValue<bool>("checkorderorbuyqty"); }
        }
        /// <summary>
        /// 01对账核单，销售为已确认量
        /// </summary>
        public static int ControlSaleQty
        {
            get { return Setting.GetValue<int>("controlsaleqty"); }
        }
        /// <summary>
        /// Integer option read from controlorderorbuyqtycheck. It is independent of the
        /// ControlOrderOrBuyQty value below.
        /// </summary>
        public static int ControlOrderOrBuyQtyCheck
        {
            get { return Setting.GetValue<int>("controlorderorbuyqtycheck"); }
        }
        /// <summary>
        /// Buy-side counterpart of ControlSaleQty, read from controlbuyqty.
        /// </summary>
        public static int ControlBuyQty
        {
            get { return Setting.GetValue<int>("controlbuyqty"); }
        }
        /// <summary>
        /// 01，对账采购，销售为出货量
        /// </summary>
        public static int ControlOrderOrBuyQty
        {
            get { return Setting.GetValue<int>("controlorderorbuyqty"); }
        }
        /// <summary>
        /// 使用单价管控  0-不使用，1-采购管控  2-销售管控 3-采购和销售管控
        /// </summary>
        public static int PriceTrackType
        {
            // Codes 0 to 3, where 3 enables both purchase and sale control. PriceTrackVerification
            // further down uses the same code scheme under a different key.
            get { return Setting.GetValue<int>("pricetracktype"); }
        }
        /// <summary>
        /// 往来对账业务款不可为负数
        /// </summary>
        public static bool GatherbillMoneyNotGtComplete
        {
            // Stored as an integer and compared with 1, so only exactly 1 turns the rule on.
            get { return Setting.GetValue<int>("gatherbillmoneynotgtcomplete") == 1; }
        }
        /// <summary>
        /// 含税价为空时不复制无税价 该项据需商户反馈在做调整
        /// </summary>
        public static bool buybillincludeprice
        {
            get { return Setting.GetValue<int>("buybillincludeprice") == 1; }
        }

        /// <summary>
        /// 销售订单自动生成赠品
        /// </summary>
        public static bool SaleOrderGift
        {
            // The explicit default 0 makes an unset key compare unequal to 1, so the property
            // reads false. The year-end and reselect flags below use the same pattern.
            get { return Setting.GetValue<int>("saleordergift", 0) == 1; }
        }
        /// <summary>
        /// 年结转入应收款
        /// </summary>
        public static bool CarryJsr
        {
            get { return Setting.GetValue<int>("carryjsr", 0) == 1; }
        }
        /// <summary>
        /// 年结转清除以前年份凭证
        /// </summary>
        public static bool ClearOldBill
        {
            get { return Setting.GetValue<int>("clearoldbill", 0) == 1; }
        }
        /// <summary>
        /// 年结禁止转上月结余
        /// </summary>
        public static bool NoCarryOld
        {
            get { return Setting.GetValue<int>("nocarryold", 0) == 1; }
        }
        /// <summary>
        /// 重选非返售商品时,自动修改已填写的返售数量
        /// </summary>
        public static bool ReSelectNoFs
        {
            get { return Setting.GetValue<int>("reselectnofs", 0) == 1; }
        }
        /// <summary>
        /// 采购订单自动生成赠品
        /// </summary>
        public static bool BuyOrderGift
        {
            get { return Setting.GetValue<int>("buyordergift", 0) == 1; }
        }
        /// <summary>
        /// 微信购物 商户名称
        /// </summary>
        public static string MerchantName
        {
            get { return Setting.GetValue<string>("merchantname"); }
        }
        /// <summary>
        /// 微信购物 商家支付密钥
        /// </summary>
        public static string MerchantPassword
        {
            // The stored secret is returned as plain text from the configuration object, exactly
            // as read.
            get { return Setting.GetValue<string>("merchantpassword"); }
        }
        /// <summary>
        /// 微信购物 微信分配的公众账号ID
        /// </summary>
        public static string MerchantId
        {
            get { return Setting.GetValue<string>("merchantid"); }
        }

        /// <summary>
        /// 商品档案-控制账户数量
        /// </summary>
        public static bool PtypeAccountqty
        {
            // false is passed explicitly, so an unset key reads as off.
            get { return Setting.GetValue<bool>("ptypeaccountqty", false); }
        }
        /// <summary>
        /// 商品档案-下次进入默认记忆模式
        /// </summary>
        public static bool PtypeRememberCheckDefault
        {
            get { return Setting.GetValue<bool>("ptyperemembercheckdefault", false); }
        }
        /// <summary>
        /// 启用 商品档案数量统计 查看
        /// </summary>
        public static bool PtypeVirtualStock
        {
            get { return Setting.GetValue<bool>("ptypevirtualstock", false); }
        }
        /// <summary>
        /// 启用商品档案默认模式-下拉树
        /// </summary>
        public static bool PtyeLeftTree
        {
            get { return Setting.GetValue<bool>("ptyelefttree", false); }
        }
        /// <summary>
        /// 往来对账-付款金额是否可以选择
        /// </summary>
        public static bool paymenforbill
        {
            get { return Setting.GetValue<bool>("paymenforbill", false); }
        }
        /// <summary>
        /// 付款对账-付款金额是否可以选择
        /// </summary>
        public static bool paymentforptype
        {
            get { return Setting.GetValue<bool>("paymentforptype", false); }
        }
        /// <summary>
        /// 单据中账户变量是否显示预警
        /// </summary>
        public static bool ShowAlarmLight
        {
            get { return Setting.GetValue<bool>("showalarmlight"); }
        }
        /// <summary>
        /// 经营方式自动刷新业务往来单位
        /// </summary>
        public static bool Forbtyperefreshetype
        {
            get { return Setting.GetValue<bool>("forbtyperefreshetype"); }
        }

        /// <summary>
        /// 含税价带税基乘税率
        /// </summary>
        public static bool PtypeTaxPreSalePrice
        {
            get { return Setting.GetValue<bool>("ptypetaxpresaleprice"); }
        }

        /// <summary>
        /// 含税价带税基乘税率
        /// </summary>
        public static bool PtypeTaxPreBuyPrice
        {
            get { return Setting.GetValue<bool>("ptypetaxprebuyprice"); }
        }
        /// <summary>
        /// 含税价带税基乘税率
        /// </summary>
        public static bool PtypeTaxPreSubcontractPrice
        {
            get { return Setting.GetValue<bool>("ptypetaxpresubcontractprice"); }
        }
        /// <summary>
        /// 往来对账应收款统计预付金额
        /// </summary>
        public static bool ArapTotalStatisticYFZG
        {
            get { return Setting.GetValue<bool>("araptotalstatisticyfzg"); }
        }
        /// <summary>
        /// 往来对账应付款统计预收金额
        /// </summary>
        public static bool ArapTotalStatisticFCSPTH
        {
            get { return Setting.GetValue<bool>("araptotalstatisticfcspth"); }
        }
        /// <summary>
        /// 送货单审核后自动生成收款单
        /// </summary>
        public static bool SendBillAutoGenerationReceiptBill
        {
            get { return Setting.GetValue<bool>("sendbillautogenerationreceiptbill"); }
        }
        /// <summary>
        /// 赊销单自动生成收款单
        /// </summary>
        public static bool AppraisalBillAutoGenerationReceiptBill
        {
            get { return Setting.GetValue<bool>("appraisalbillautogenerationreceiptbill"); }
        }
        /// <summary>
        /// 单据编号唯一性提示
        /// </summary>
        public static bool CodeRepeatTip
        {
            get { return Setting.GetValue<bool>("coderepeattip"); }
        }
        /// <summary>
        /// 允许委托加工单自动生成销售单
        /// </summary>
        public static bool AllowAutoCreatSale
        {
            get { return Setting.GetValue<bool>("allowautocreatsale"); }
        }
        /// <summary>
        /// 没有效款信息的明细不填入销售单
        /// </summary>
        public static int AllowAutoCreatSaleItem
        {
            get { return Setting.GetValue<int>("allowautocreatsaleitem"); }
        }
        /// <summary>
        /// 自动审核销售单
        /// </summary>
        public static bool AllowAutoPostSale
        {
            get { return Setting.GetValue<bool>("allowautopostsale"); }
        }
        /// <summary>
        ///  自动留存采购订单
        /// </summary>
        public static bool AllowAutoPostSaleOrder
        {
            get { return Setting.GetValue<bool>("allowautopostsaleorder"); }
        }
        /// <summary>
        /// 采购入库单自动释放订单
        /// </summary>
        public static bool AllowAutoCreatBuy
        {
            get { return Setting.GetValue<bool>("allowautocreatbuy"); }
        }
        /// <summary>
        /// 没有效款信息的明细不填入采购单
        /// </summary>
        public static int AllowAutoCreatBuyItem
        {
            get { return Setting.GetValue<int>("allowautocreatbuyitem"); }
        }
        /// <summary>
        /// 自动入库采购单
        /// </summary>
        public static bool AllowAutoPostBuy
        {
            get { return Setting.GetValue<bool>("allowautopostbuy"); }
        }
        /// <summary>
        /// 商品价格追踪 0--不使用  1--使用采购价格追踪  2--使用销售价格追踪  3--使用采购和销售价格追踪
        /// </summary>
        public static int PriceTrackVerification
        {
            // Same 0 to 3 code table as PriceTrackType, but a separate key. Setting one does not
            // change the other.
            get { return Setting.GetValue<int>("pricetrackverification"); }
        }
        /// <summary>
        /// 收款类型 1-金额   2-数量
        /// </summary>
        public static int PaymentSreceived
        {
            get { return Setting.GetValue<int>("paymentsreceived"); }
        }
        /// <summary>
        /// 商品档案维护的最近交易价格 0-最近交易价格取 出货单 1-最近交易价格取 入货出货单 
        /// </summary>
        public static int RecordDealBidByPid
        {
            get { return Setting.GetValue<int>("recorddealbidbypid"); }
        }

        /// <summary>
        /// 使用已变价格处理方式 0-普通方式，1-可生成新单 2-直接打印
        /// </summary>
        public static int CostPriceChange
        {
            // 0, 1 and 2 choose the handling mode from the summary and are returned unchanged.
            get { return Setting.GetValue<int>("costpricechange"); }
        }
        /// <summary>
        ///  导入excel会员时，入会日期不大于系统当前日默认为“系统当前时间”
        /// </summary>
        public static bool Step
        {
            get { return Setting.GetValue<bool>("step"); }
        }
        /// <summary>
        /// 1-单据日期之前的所有单据 2-仅当前月单据 3-仅当前年单据
        /// </summary>
        public static string CountCostByBilldate
        {
            // The range code 1, 2 or 3 is stored and returned as text, not as an int.
            get { return Setting.GetValue<string>("countcostbybilldate"); }
        }
        /// <summary>
        /// true-提货的时候 价格是按照没有提货的时候
        /// </summary>
        public static bool BillTakePreprice
        {
            get { return Setting.GetValue<bool>("billtakepreprice"); }
        }

        /// <summary>
        /// 单据用序列号（批号）选择仓库库存检查
        /// </summary>
        public static bool SerialSelstockCheck
        {
            get { return Setting.GetValue<bool>("serialselstockcheck"); }
        }
        /// <summary>
        /// 往来单位独立核算  往来单位新知单位制东货不互通
        /// </summary>
        public static bool BtypeUnitTrack
        {
            get { return Setting.GetValue<bool>("btypeunittrack"); }
        }
        /// <summary>
        /// 关闭该开关后只计算单据日期和当月和当年的成本平均价
        /// </summary>
        public static bool ChangeDateCalculate
        {
            get { return Setting.GetValue<bool>("changedatecalculate"); }
        }
        /// <summary>
        /// 关闭该开关后采购单入库自动生成的批次编号不按照单据日期生成
        /// </summary>
        public static bool BuybillNumUseBilldate
        {
            get { return Setting.GetValue<bool>("buybillnumusebilldate"); }
        }
        /// <summary>
        /// 关闭该开关时，采购单入库自动生成的生产日祈和过期日期 不按照单据日期生产
        /// </summary>
        public static bool BuybillProdateUseBilldate
        {
            get { return Setting.GetValue<bool>("buybillprodateusebilldate"); }
        }
        /// <summary>
        /// 使用京东宝支付 bool型
        /// </summary>
        public static bool UsedThirdPartyPay
        {
            get { return Setting.GetValue<bool>("usedthirdpartypay"); }
        }

        /// <summary>
        /// 进销存默认日期为单据最近新增的日期
        /// </summary>
        public static bool BillMemoryDate
        {
            get { return Setting.GetValue<bool>("billmemorydate"); }
        }
        /// <summary>
        /// 进销存默认业务往来单位为单据最近录入的业务往来单位
        /// </summary>
        public static bool BillMemoryBtype
        {
            get { return Setting.GetValue<bool>("billmemorybtype"); }
        }
        /// <summary>
        /// 进销存默认部门业务员为单据最近录入的部门业务员
        /// </summary>
        public static bool BillMemoryEtype
        {
            get { return Setting.GetValue<bool>("billmemoryetype"); }
        }
        /// <summary>
        /// 进销存默认仓库为单据最近录入的仓库
        /// </summary>
        public static bool BillMemoryStock
        {
            get { return Setting.GetValue<bool>("billmemorystock"); }
        }
        /// <summary>
        /// 序列号输入相关
        /// </summary>
        public static bool SerialNumberFunction
        {
            get { return Setting.GetValue<bool>("serialnumberfunction"); }
        }
        /// <summary>
        /// 输入序列号后自动打印
        /// </summary>
        public static int SerialNumberPrintDefault
        {
            // Returned as an int even though the summary reads like an on/off option. Callers
            // compare the number themselves.
            get { return Setting.GetValue<int>("serialnumberprintdefault"); }
        }

        /// <summary>
        /// 零售结算可用数量低于负一百提示 
        /// </summary>
        public static bool PhysicalsStockNegativeStock
        {
            get { return Setting.GetValue<bool>("physicalsstocknegativestock"); }
        }

        /// <summary>
        /// 报价单审核时商品不存在进货信息直接入库
        /// </summary>
        public static bool QuoteBillInStock
        {
            get { return Setting.GetValue<bool>("quotebillinstock"); }
        }
        /// <summary>
        /// 报价单审核时商品不存在销售信息直接入库
        /// </summary>
        public static bool QuoteBillOutStock
        {
            get { return Setting.GetValue<bool>("quotebilloutstock"); }
        }
        /// <summary>
        /// 报价单审核时商品存在进货信息，大于等于才入库
        /// </summary>
        public static bool IsgreaterQuoteBillInStock
        {
            get { return Setting.GetValue<bool>("isgreaterquotebillinstock"); }
        }
        /// <summary>
        /// 报价单审核时商品存在销售信息，大于等于才入库
        /// </summary>
        public static bool IsgreaterQuoteBillOutStock
        {
            get { return Setting.GetValue<bool>("isgreaterquotebilloutstock"); }
        }
        /// <summary>
        /// 订单是否需要生成请货单
        /// </summary>
        public static bool OrderyUseRequest
        {
            get { return Setting.GetValue<bool>("orderyuserequest"); }
        }
        /// <summary>
        ///  采购订单单价大于请货单时不能审核
        /// </summary>
        public static bool NotOrderPriceBiggerRequest
        {
            get { return Setting.GetValue<bool>("notorderpricebiggerrequest"); }
        }
        /// <summary>
        /// 采购订单数量大于请货单时不能审核
        /// </summary>
        public static bool NotOrderQtyBiggerRequest
        {
            get { return Setting.GetValue<bool>("notorderqtybiggerrequest"); }
        }
        /// <summary>
        /// 未关联的单据，配送费不单独分摊
        /// </summary>
        public static bool TransportNotnoteShareFee
        {
            get { return Setting.GetValue<bool>("transportnotnotsharefee"); }
        }
        /// <summary>
        /// 启用同品牌不同辅助单位
        /// </summary>
        public static bool IsChangeUnit
        {
            get { return Setting.GetValue<bool>("ischangeunit"); }
        }
        /// <summary>
        /// 手机端消息每日推送时间,格式(09-17)
        /// </summary>
        public static string SMSSendTime
        {
            get { return Setting.GetValue<string>("smssendtime"); }
        }
        /// <summary>
        /// 微信的秘钥
        /// </summary>
        public static string ApiKey
        {
            get { return Setting.GetValue<string>("apikey"); }
        }
        /// <summary>
        /// 生成销售单据时，如果有组合商品，是否自动生成组合商品含明细商品
        /// </summary>
        public static bool AllowAutoCreatCombin
        {
            get { return Setting.GetValue<bool>("allowautocreatcombin"); }
        }
        /// <summary>
        /// 当销售单据存在组合商品未自动生成组合商品明细信息时，不能自动带入销售单据
        /// </summary>
        public static int AllowAutoCreatCombinItem
        {
            get { return Setting.GetValue<int>("allowautocreatcombinitem"); }
        }
        /// <summary>
        /// 使用电子秤
        /// </summary>
        public static bool userelectronweigh
        {
            // Same userelectronweigh key as UseRelectronWeigh above, so both properties return the
            // same value.
            get { return Setting.GetValue<bool>("userelectronweigh"); }
        }
        /// <summary>
        /// 记忆业往来单位，销售员，营业部门
        /// </summary>
        public static bool RemberAtypeinfo
        {
            get { return Setting.GetValue<bool>("remberatypeinfo"); }
        }
        /// <summary>
        /// 保存删除单据的日志
        /// </summary>
        public static bool DelBillLog
        {
            get { return Setting.GetValue<bool>("delbilllog"); }
        }

        /// <summary>
        /// 0-由市场部制定
        /// 1-计算当前仓库辅助单位价为标准单位的N倍价
        /// </summary>
        public static bool CalcMunitPrePriceByBaseWhenNone
        {
            // false is passed explicitly as the default for this bool.
            get { return Setting.GetValue<bool>("calcmunitprepricebybasewhennone", false); }
        }
        /// <summary>
        /// 虚拟库存判断方式 0-允许负库存 1-不允许负库存 2-全部允许负库存 3-全部不允许负库存
        /// </summary>
        public static int VirtualInventoryJudgment
        {
            // 1 is passed as the default, which the summary lists as the mode that disallows
            // negative stock.
            get { return Setting.GetValue<int>("virtualinventoryjudgment", 1); }
        }
        /// <summary>
        /// 会员卡打印条码类型   0-会员卡号   1-入库码   3-商品档案编号
        /// </summary>
        public static string VipPriceSet
        {
            get { return Setting.GetValue<string>("vippriceset");  }
        }
        /// <summary>
        /// 该项待确认使用  作废 V2.0的图片已经做为系统功能增加，不在此设置
        /// </summary>
        [Obsolete("该选项已作废 V2.0的图片已经做为通用功能增加")]
        public static bool PrintGoodsPic
        {
            // Uses are flagged with the obsolete message. The property still reads printgoodspic
            // with a default of true.
            get { return Setting.GetValue<bool>("printgoodspic", true); }
        }
        /// <summary>
        /// 临时称重条码打印类型
        /// </summary>
        public static string WeightPriceSet
        {
            get { return Setting.GetValue<string>("weightpriceset"); }
        }
        /// <summary>
        /// 单据商品精确匹配
        /// </summary>
        public static bool BillPtypeExactMatching
        {
            // The key carries a bill_ prefix, and so do the other bill-search settings below.
            get { return Setting.GetValue<bool>("bill_ptypeexactmatching"); ; }
        }
        /// <summary>
        /// /单据商品分析预过滤查询代码长度
        /// </summary>
        public static string BillFilterPtypeCode
        {
            get { return Setting.GetValue<string>("bill_filterptypecode"); }
        }
        /// <summary>
        /// 单据商品分析预过滤查询编号长度
        /// </summary>
        public static string BillFilterPtypeName
        {
            get { return Setting.GetValue<string>("bill_filterptypename"); }
        }
        ///// <summary>
        ///// 单据商品默认查询显示模式： 0-客户端在线接口查询 1-客户端本地缓存查询 2-服务器端在线接口查询
        ///// </summary>
        public static string BillPtypeSelectMode
        {
            get { return Setting.GetValue<string>("bill_ptypeselectmode"); }
        }
        /// <summary>
        /// 单据商品默认查询为本地查询时 商品查询列设置
        /// </summary>
        public static string BillPtypeSelectModeColumn
        {
            get { return Setting.GetValue<string>("bill_ptypeselectmodecolumn"); }
        }
        /// <summary>
        /// 预收转现金一次记两笔账
        /// </summary>
        public static bool PrecollectCashIsNegative
        {
            // Integer compared with 1, so only exactly 1 turns the rule on.
            get { return Setting.GetValue<int>("precollectcashisnegative") == 1; }
        }
        /// <summary>
        /// 预付转退货现金一次记两笔账
        /// </summary>
        public static bool PrepayCashIsNegative
        {
            get { return Setting.GetValue<int>("prepaycashisnegative") == 1; }
        }
        /// <summary>
        /// 使用商品档案权限分配
        /// </summary>
        public static bool IfUseUserGroup
        {
            get { return Setting.GetValue<int>("ifuseusergroup") == 1; }
        }
        /// <summary>
        /// 单据往来单位默认查询显示模式： 0-客户端在线接口查询 1-客户端本地缓存查询 2-服务器端在线接口查询
        /// </summary>
        public static string BillBtypeSelectMode
        {
            get { return Setting.GetValue<string>("bill_btypeselectmode"); }
        }
        /// <summary>
        ///単据验证金额舍入位置
        /// </summary>
        public static decimal BillMoneyBalance
        {
            // 5 is passed as the default for the money rounding position. It is returned as a
            // decimal even though it describes a position.
            get { return Setting.GetValue<decimal>("bill_moneybalance",5); }
        }
        /// <summary>
        /// 单据验证单价舍入位置
        /// </summary>
        public static decimal BillPriceBalance
        {
            // 3 is passed as the default for the price rounding position. The tax setting below
            // gives no explicit default.
            get { return Setting.GetValue<decimal>("bill_pricebalance", 3); }
        }
        /// <summary>
        /// 単据验证税率舍入位置
        /// </summary>
        public static decimal BillTaxTotalBalance
        {
            get { return Setting.GetValue<decimal>("bill_taxtotalbalance"); }
        }
        /// <summary>
        /// 草稿复制单据数量
        /// </summary>
        public static int DraftCopyBillCount
        {
            // 0 is passed explicitly as the default, and the two draft counters below do the same.
            get { return Setting.GetValue<int>("draftcopybillcount", 0); }
        }
        /// <summary>
        /// 草稿审核单据数量
        /// </summary>
        public static int DraftPassBillCount
        {
            get { return Setting.GetValue<int>("draftpassbillcount", 0); }
        }
        /// <summary>
        /// 草稿删除单据数量
        /// </summary>
        public static int DraftDelBillCount
        {
            get { return Setting.GetValue<int>("draftdelbillcount", 0); }
        }
        /// <summary>
        /// 使用 单据弹窗参数设置
        /// </summary>
        public static bool IfUserParamSetting
        {
            // Only a stored 1 enables the bill popup parameter settings. Other values give false.
            get { return Setting.GetValue<int>("ifuserparamsetting") == 1; }
        }
        /// <summary>
        /// 报表查询默认出现的笔数
        /// </summary>
        public static int ReportDefaultDispalyCount
        {
            get { return Setting.GetValue<int>("reportdefaultdispalycount");}
        }
        /// <summary>
        /// 单据弹窗默认出现的笔数
        /// </summary>
        public static int BillDefaultDispalyCount
        {
            get { return Setting.GetValue<int>("billdefaultdispalycount"); }
        }
        /// <summary>
        /// 出货单有未窥赠品时，不允许保存
        /// </summary>
        public static bool allowsaleswithoutcheckfreeitemstosave
        {
            // The integer is compared with 1, so the key must hold exactly 1 for this to be true.
            // The purchase-side property below works the same way.
            get { return Setting.GetValue<int>("allowsaleswithoutcheckfreeitemstosave") == 1; }
        }
        /// <summary>
        /// 进货单有未填写赠品时，不允许保存
        /// </summary>
        public static bool allowpurchasewithoutcheckfreeitemstosave
        {
            get { return Setting.GetValue<int>("allowpurchasewithoutcheckfreeitemstosave") == 1; }
        }
        /// <summary>
        /// 综合管理只能引用进货订单或销售订单保存
        /// </summary>
        public static bool allowsaveonlyreferbill
        {
            get { return Setting.GetValue<int>("allowsaveonlyreferbill") == 1; }
        }
        /// <summary>
        /// 订单选择综合管理的进货单或出货单类型
        /// </summary>
        public static int allowsaveonlyreferselectbilltype
        {
            get { return Setting.GetValue<int>("allowsaveonlyreferselectbilltype"); }
        }
        /// <summary>
        /// 出货单价格回复与采购订单保存时
        /// </summary>
        public static bool priceresponsetosalebillsave
        {
            get { return Setting.GetValue<int>("priceresponsetosalebillsave") == 1; }
        }
        /// <summary>
        /// 请购单单价大于采购订单是不允许审核
        /// </summary>
        public static bool allowpassonlypricecompare
        {
            get { return Setting.GetValue<int>("allowpassonlypricecompare") == 1; }
        }

        /// <summary>
        /// Today's local date at midnight, formatted by FormatCN. CruDate further down computes the
        /// same value from DateTime.Now.Date.
        /// </summary>
        public static string NowDate
        {
            get { return DateTime.Today.FormatCN(); }
        }

        /// <summary>
        /// Built by formatting the current year and month as yyyy-MM and appending -01. For month
        /// 7, the result ends in '-07-01'.
        /// </summary>
        public static string MothFirstDay
        {
            get { return DateTime.Now.ToString("yyyy-MM")+"-01"; }
        }

        /// <summary>
        /// The week runs from Monday to Sunday. The pair of this method and GetWeekLastDaySun gives
        /// the bounds of the week that contains datetime.
        /// </summary>
        public static DateTime GetWeekFirstDayMon(DateTime datetime)
        {
            //星期一为第一天
            int weeknow = Convert.ToInt32(datetime.DayOfWeek);
            // DayOfWeek counts Sunday as 0. This line turns it into days since Monday. Wednesday
            // (3) becomes 2, so the date moves back two days. Sunday (0) becomes 6, so it moves
            // back to the Monday six days earlier rather than forward.
            weeknow = (weeknow == 0 ? (7 - 1) : (weeknow - 1));
            int daydiff = (-1) * weeknow;
            // The shifted date is formatted with FormatCN and parsed back with Convert.ToDateTime,
            // which uses the current culture. The result keeps whatever part of the time of day
            // that text round trip carries.
            return Convert.ToDateTime(datetime.AddDays(daydiff).FormatCN());
        }

        /// <summary>
        /// 获取本周的星期日日期
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static DateTime GetWeekLastDaySun(DateTime datetime)
        {
            int weeknow = Convert.ToInt32(datetime.DayOfWeek);
            // Sunday is counted as 7, so it is the last day of the week. A Sunday input gives
            // daydiff 0 and returns its own date. Wednesday (3) gives daydiff 4 and lands on the
            // following Sunday.
            weeknow = (weeknow == 0 ? 7 : weeknow);
            int daydiff = (7 - weeknow);
            // Same FormatCN and Convert.ToDateTime round trip as GetWeekFirstDayMon, so the two
            // methods treat the time of day alike.
            return Convert.ToDateTime(datetime.AddDays(daydiff).FormatCN());
        }

        /// <summary>
        /// 获取指定日期时间的上一个或下一个季度的开始时间
        /// </summary>
        /// <param name="target">指定的日期时间</param>
        /// <returns></returns>
        public static DateTime ToFirstDayOfSeason(DateTime target)
        {
            // The quarter is worked out from target's month. With May as target's month, check is
            // 5 - 2 + 1 = 4, so target moves back one month.
            int month = target.Month;//指定月
            int check = (month - (month % 3 == 0 ? 3 : month % 3) + 1);//计算月份段取开始月份       
            // check - month is 0, -1 or -2, so the year never changes. December gives check 10 and
            // moves back two months to October. March gives check 1, which is January.
            target = target.AddMonths(check - month);
            // The format writes 01 in the day position and keeps hour, minute and second from
            // target. That is why the result is the first day of the quarter at target's time of
            // day. This is the quarter containing target.
            return Convert.ToDateTime(target.FormatCN("yyyy-MM-01 HH:mm:ss"));
        }


        /// <summary>
        /// 获取指定日期时间的上一个或下一个季度的结束时间
        /// </summary>
        /// <param name="target">指定的日期时间</param>
        /// <returns></returns>
        public static DateTime ToLastDayOfSeason(DateTime target)
        {
            int month = target.Month;
            // Same offset rule as above but toward the quarter's last month. With May as
            // target's month, check is 5 - 2 + 3 = 6, so target moves forward one month.
            int check = (month - (month % 3 == 0 ? 3 : month % 3) + 3);
            target = target.AddMonths(check - month);
            // For December, check is 12. AddMonths(1) rolls into January of the next year, the
            // format sets day 01, and AddDays(-1) gives the 31st of December. For February, the
            // first of April minus a day is the 31st of March. Target's day is replaced before
            // subtracting, so month-end clamping never matters.
            return Convert.ToDateTime(target.AddMonths(1).FormatCN("yyyy-MM-01 HH:mm:ss")).AddDays(-1);
        }
        /// <summary>
        /// The period number is returned as stored, without checks.
        /// </summary>
        public static int Period
        {
            get { return Setting.GetValue<int>("period"); }
        }
        /// <summary>
        /// Returned as text. The meaning of its values is left to the code that reads it.
        /// </summary>
        public static string IniCanModify
        {
            get { return Setting.GetValue<string>("inicanmodify"); }
        }
        /// <summary>
        /// Same value as NowDate: midnight of today's local date, formatted by FormatCN.
        /// </summary>
        public static string CruDate
        {
            get { return DateTime.Now.Date.FormatCN(); }
        }
        /// <summary>
        /// The integer id is read from syscid, and the matching name comes from syscfullname below.
        /// </summary>
        public static int SysCID
        {
            get { return Setting.GetValue<int>("syscid"); }
        }
        public static string SysCFullName
        {
            get { return Setting.GetValue<string>("syscfullname"); }
        }
        public static int PromotCost
        {
            get { return Setting.GetValue<int>("promotcost"); }
        }
        public static int LowControlPrice
        {
            // 0 is passed explicitly as the default. HighControlPrice below does the same with its
            // own key.
            get { return Setting.GetValue<int>("lowcontrolprice",0); }
        }
        public static int HighControlPrice
        {
            get { return Setting.GetValue<int>("highcontrolprice", 0); }
        }
        public static string FrozenDate
        {
            // An empty string is passed as the default for frozendate.
            get { return Setting.GetValue<string>("frozendate",""); }
        }
        public static int AllowModBillDate
        {
            get { return Setting.GetValue<int>("allowmodbilldate"); }
        }
        public static int producedatedefaultbilldate
        {
            get { return Setting.GetValue<int>("producedatedefaultbilldate"); }
        }
        public static int goodsnumberdefaultdate
        {
            get { return Setting.GetValue<int>("goodsnumberdefaultdate"); }
        }
        public static int SalesBuyUnifiedQuantity
        {
            // The key is handed to GetValue with its capitals exactly as written, unlike the
            // all-lowercase keys around it.
            get { return Setting.GetValue<int>("SalesBuyUnifiedQuantity"); }
        }
        public static int updateproducedateorvaliddatedate
        {
            get { return Setting.GetValue<int>("updateproducedateorvaliddatedate"); }
        }
        public static int BuyNoteQualTip
        {
            get { return Setting.GetValue<int>("buynotequaltip"); }
        }
        public static bool Rounding
        {
            // Stored as an integer. Only exactly 1 enables rounding.
            get { return Setting.GetValue<int>("rounding") == 1; }
        }
        public static int GetPrePriceMode
        {
            get { return Setting.GetValue<int>("getprepricemode"); }
        }
        public static bool IfSType
        {
            // false is passed explicitly as the default.
            get { return Setting.GetValue<bool>("ifstype",false); }
        }
        public static string SjbhlSQL
        {
            get { return Setting.GetValue<string>("sjbhlsql"); }
        }
        public static bool AuditMsgSend
        {
            get { return Setting.GetValue<bool>("auditmsgsend"); }
        }
        public static bool UserPtypeBrand
        {
            get { return Setting.GetValue<bool>("userptypebrand"); }
        }
        public static bool DeletePictureRelation
        {
            get { return Setting.GetValue<bool>("deletepicturerelation"); }
        }
        public static int StoreType
        {
            get { return Setting.GetValue<int>("storetype"); }
        }
        /// <summary>
        /// 轻量云平台登陆名
        /// </summary>
        public static string GjpcloudAccount
        {
            // The String alias is the same type as string. The login name and the password below
            // are both returned exactly as stored.
            get { return Setting.GetValue<String>("gjpcloudaccount"); }
        }
        /// <summary>
        /// 轻量云平台登陆密码
        /// </summary>
        public static string GjpcloudPassword
        {
            get { return Setting.GetValue<String>("gjpcloudpassword"); }
        }

        /// <summary>
        ///  采购单据审核后商品供应商等于档案配置供应商，供应商不一致选择将采购单据供应商写入到商品档案供应商
        /// </summary>
        public static string BuybillProviderEqualPtypeProvider
        {
            // A string rather than a bool, so the stored option text is passed to callers
            // unchanged.
            get { return Setting.GetValue<string>("buybillproviderequalptypeprovider"); }
        }
        /// <summary>
        /// 采购单据审核后是否将入库价格写入到商品档案中设置价格（未维护价格将不能刷新）
        /// </summary>
        public static string buybillpassautoupdatesaleprice
        {
            get { return Setting.GetValue<string>("buybillpassautoupdatesaleprice"); }
        }
        /// <summary>
        ///生成销售订单审核成功生成采购订单，单据审核自动生成销售单据提示不自动生成，不记录向导
        /// </summary>
        public static bool EqMakerAsAutoAudit
        {
            get { return Setting.GetValue<bool>("eqmakerasautoaudit"); }
        }
        /// <summary>
        /// 销售订单生成采购订单
        /// </summary>
        public static bool BuyOrderGenerateOnSaleOrder
        {
            get { return Setting.GetValue<bool>("buyordergenerateonsaleorder"); }
        }
        /// <summary>
        /// 采购订单生成销售订单时同步修改该订单下游的采购订单品牌
        /// </summary>
        public static bool saleordersyncbreakbuyorder
        {
            get { return Setting.GetValue<bool>("saleordersyncbreakbuyorder"); }
        }
        /// <summary>
        /// 销售订单生成采购订单时同步修改请货单的供应商
        /// </summary>
        public static bool saleordersyncbreakrequestbill
        {
            get { return Setting.GetValue<bool>("saleordersyncbreakrequestbill"); }
        }
        /// <summary>
        /// 生成供应商属性值的方式
        /// </summary>
        public static int GenerateSuppliersType
        {
            get { return Setting.GetValue<int>("generatesupplierstype"); }
        }
        /// <summary>
        /// 销售订单审核后生成出货单的 单据类型
        /// </summary>
        public static int SaleOrderBillGenerateBillType
        {
            // The stored integer is a bill-type number. Callers can compare it with the integer
            // value of BillType.
            get { return Setting.GetValue<int>("saleorderbillgeneratebilltype"); }
        }
        /// <summary>
        ///出货单options参数
        /// </summary>
        public static bool SaleBillOption
        {
            get { return Setting.GetValue<bool>("salebilloption"); }
        }
        public static bool DraftOrPassBill
        {
            get { return Setting.GetValue<bool>("draftorpassbill"); }
        }

        public static int ByQtyOption
        {
            get { return Setting.GetValue<int>("byqtyoption"); }
        }
        /// <summary>
        /// 调拨单只允许引用销售订单保存 
        /// </summary>
        public static bool AllotbillOnlyReferSaleorderCanSave
        {
            get { return Setting.GetValue<bool>("allotbillonlyrefersaleordercansave"); }
        }
        /// <summary>
        /// 采购单据审核后生成采购订单 0保留订单入库数量 1为保留入库数量采购单入库数量 2订单入库数量为0采购单入库数量
        /// </summary>
        public static int GenerateBuyBillToNum
        {
            // Codes 0, 1 and 2 choose how quantities carry over, as the summary describes. The
            // integer is returned unchanged.
            get { return Setting.GetValue<int>("generatebuybilltonum"); }
        }
        /// <summary>
        /// 调拨数量大于销售订单数量不能保存
        /// </summary>
        public static bool AllotqtyCompareSaleqtyCanSave
        {
            get { return Setting.GetValue<bool>("allotqtycomparesaleqtycansave"); }
        }
        /// <summary>
        /// The choice code belongs with the AllotqtyCompareSaleqtyCanSave flag above but is read
        /// independently, so it has a value even when the flag is off.
        /// </summary>
        public static int AllotqtyCompareSaleqtyCanSaveChoice
        {
            get { return Setting.GetValue<int>("allotqtycomparesaleqtycansavechoice"); }
        }
        /// <summary>
        /// 与价格ID有关联关系的单据必须引用调拨单
        /// </summary>
        public static bool PricebillOnlyReferAllotbillCanSave
        {
            get { return Setting.GetValue<bool>("pricebillonlyreferallotbillcansave"); ; }
        }
        //价格关联的出入库单据 根据数量大于调拨单数量不允许审核
        public static bool AllotqtyCompareAllotbillQtyCanpPass
        {
            get { return Setting.GetValue<bool>("allotqtycompareallotbillqtycanpass");         }
        }
        /// <summary>
        /// The choice code belongs with the flag above and is likewise read regardless of that
        /// flag's value.
        /// </summary>
        public static int AllotqtyCompareAllotbillQtyCanPassChoice
        {
            get { return Setting.GetValue<int>("allotqtycompareallotbillqtycanpasschoice");  }
        }
        /// <summary>
        /// 入库输入条码则调拨单数量必须>0
        /// </summary>
        public static bool UseGoodsAllotIntranAndCheck
        {
            get { return Setting.GetValue<bool>("usegoodsallotintranandcheck");  }
        }
        /// <summary>
        /// 暂不重算成本价的单据类型范围
        /// </summary>
        public static string CostingRerunWithoutBillTypes
        {
            // The bill-type range is kept as one string, and splitting or parsing it is up to the
            // reader.
            get { return Setting.GetValue<string>("costingrerunwithoutbilltypes");  }
        }
        /// <summary>
        /// 允许超耗领料
        /// </summary>
        public static bool AllowMaterialExcessQty
        {
            get { return Setting.GetValue<bool>("allowmaterialexcessqty"); }
        }
        /// <summary>
        /// 允许超计划领料
        /// </summary>
        public static bool AllowInputMaterial
        {
            get { return Setting.GetValue<bool>("allowinputmaterial");  }
        }
        /// <summary>
        /// 允许超计划补料
        /// </summary>
        public static bool AllowInputReturnMaterial
        {
            get { return Setting.GetValue<bool>("allowinputreturnmaterial");  }
        }
        /// <summary>
        /// 允许超耗调整生产订单计划
        /// </summary>
        public static bool AllowAbortProductionPlan
        {
            get { return Setting.GetValue<bool>("allowabortproductionplan");  }
        }
        /// <summary>
        /// 工资管理自制报工&入库生成工资的方式 0-不生成  1-人工算，需要填写金额   2-计件算，按照入库数量计件
        /// </summary>
        public static bool AllowExceedsTaskQuantity
        {
            get { return Setting.GetValue<bool>("allowexceedstaskquantity"); }
        }
        /// <summary>
        /// 超完工入库
        /// </summary>
        public static bool AllowOverCompletion
        {
            get { return Setting.GetValue<bool>("allowovercompletion");  }
        }
        /// <summary>
        /// 委外是否允许超耗领料
        /// </summary>
        public static bool AllowSubcontractMaterialExcessQty
        {
            get { return Setting.GetValue<bool>("allowsubcontractmaterialexcessqty"); }
        }
        /// <summary>
        /// 委外是否允许超计划领料
        /// </summary>
        public static bool AllowSubcontractInputMaterial
        {
            get { return Setting.GetValue<bool>("allowsubcontractinputmaterial");  }
        }
        /// <summary>
        /// 委外是否允许超计划补料
        /// </summary>
        public static bool AllowSubcontractInputReturnMaterial
        {
            get { return Setting.GetValue<bool>("allowsubcontractinputreturnmaterial");  }
        }
        /// <summary>
        /// 委外是否允许超耗调整生产订单计划
        /// </summary>
        public static bool AllowSubcontractAbortProductionPlan
        {
            get { return Setting.GetValue<bool>("allowsubcontractabortproductionplan");  }
        }
        /// <summary>
        /// 委外是否允许超计划领料
        /// </summary>
        public static bool AllowSubcontractExceedsTaskQuantity
        {
            get { return Setting.GetValue<bool>("allowsubcontractexceedstaskquantity"); }
        }
        /// <summary>
        /// 委外超完工入库
        /// </summary>
        public static bool AllowSubcontractOverCompletion
        {
            get { return Setting.GetValue<bool>("allowsubcontractovercompletion");  }
        }
        public static bool SelfMadeUseMultipleWorkShop
        {
            get { return Setting.GetValue<bool>("selfmadeusemultipleworkshop");  }
        }

        /// <summary>
        /// 成本计算-备选计算成本口径，max-累计进销判断, other-会计成本金额判断, realqty-实际数量 与当期实际数量进行判断, 
        /// </summary>
        public static string CostingOption
        {
            // The summary names the expected values max, other and realqty. They are returned as
            // stored text.
            get { return Setting.GetValue<string>("costingoption");  }
        }
        /// <summary>
        /// 累计销售数量与累计进购数量/当期实际数量,比较后取绝对值差，未找到的情况下自动将平均价调整为Y年的平均价
        /// </summary>
        public static int NearbyCostPriceAfter
        {
            get { return Setting.GetValue<int>("nearbycostpriceafter");  }
        }
        /// <summary>
        /// Integer read from controlsaleprice. ControlBuyPrice below reads its own key the same
        /// way.
        /// </summary>
        public static int ControlSalePrice
        {
            get { return Setting.GetValue<int>("controlsaleprice"); }
        }
        public static int ControlBuyPrice
        {
            get { return Setting.GetValue<int>("controlbuyprice");  }
        }
        /// <summary>
        /// Print company id and name are separate string keys and can be set independently.
        /// </summary>
        public static string PrintCompanyID
        {
            get { return Setting.GetValue<string>("printcompanyid");  }
        }
        public static string PrintCompanyName
        {
            get { return Setting.GetValue<string>("printcompanyname");  }
        }
        /// <summary>
        /// 修改单据回写最后交易价格
        /// </summary>
        public static bool modifybillupdatebuytrackinfo
        {
            get { return Setting.GetValue<bool>("modifybillupdatebuytrackinfo"); }
        }
       /// <summary>
       ///  启用加工价格追踪
       /// </summary>
        public static bool enableentrustprocessingpricetracking
        {
            get { return Setting.GetValue<bool>("enableentrustprocessingpricetracking");  }
        }
        /// <summary>
        /// 加工价格追踪方式0-强管控匹配方案  1-强管控  2-强管控+弱管控（平均加工价格）
        /// </summary>
        public static int entrustprocessingricetracktype
        {
            // 0, 1 and 2 select the tracking strength from the summary. The value is used
            // alongside the enable flag above but read on its own.
            get { return Setting.GetValue<int>("entrustprocessingricetracktype");  }
        }
        /// <summary>
        /// 修改单据回写最后交易价格
        /// </summary>
        public static bool modifybillupdatesaletrackinfo
        {
            get { return Setting.GetValue<bool>("modifybillupdatesaletrackinfo");  }
        }
        /// <summary>
        /// id是否允许相同条码
        /// </summary>
        public static bool sameptypebtypesupportmulbarcode
        {
            get { return Setting.GetValue<bool>("sameptypebtypesupportmulbarcode"); }
        }
        /// <summary>
        /// 单据导出数量限制
        /// </summary>
        public static int ExportDataCount
        {
            // 200000 is passed as the default export limit.
            get { return Setting.GetValue<int>("exportdatacount", 200000); }
        }
        /// <summary>
        /// 应用服务器数量限制
        /// </summary>
        public static int UserAppCount
        {
            // 20 is passed as the default count.
            get { return Setting.GetValue<int>("userappcount", 20); }
        }

        /// <summary>
        /// 同一时间允许打印人数
        /// </summary>
        public static int PrintLicenceNum
        {
            // 0 is passed explicitly as the default.
            get { return Setting.GetValue<int>("printlicencenum", 0); }
        }

        /// <summary>
        /// 单据不允许负计算
        /// </summary>
        public static int notAllowNegativeCompute
        {
            // The key is handed to GetValue with its capitals as written, with 0 as the default.
            get { return Setting.GetValue<int>("notAllowNegativeCompute", 0); }
        }

        /// <summary>
        /// 销售订单转采购订单用的可用量
        /// </summary>
        public static string SaleOrderToBuyQtySql{
            // The SQL text is only returned here and is not run by this class.
            get { return Setting.GetValue<string>("saleordertobuyqtysql"); }
        }
        /// <summary>
        /// 单据审核时候自动新增单价管控
        /// </summary>
		public static bool NotPriceTrackUnderPassWritePriceTrack
        {
            // true is passed as the default, unlike most flags in this class.
            get { return Setting.GetValue<bool>("notpricetrackunderpasswritepricetrack", true); }
        }
        /// <summary>
        /// 进销存允许用户自定义合计项
        /// </summary>
		public static bool IsUseDefineTextSum
        {
            get { return Setting.GetValue<bool>("isusedefinetextsum", false);  }
        }

        /// <summary>
        /// 启用APP功能
        /// </summary>
		public static bool IsUseApp
        {
            get { return Setting.GetValue<bool>("isuseapp", false);  }
        }

        /// <summary>
        /// 标准BOM表查找父件时同时匹配商品编号和名称
        /// </summary>
		public static bool StandardBomUsercodeByProduct
        {
            get { return Setting.GetValue<bool>("standardbomusercodebyproduct", false); }
        }
        /// <summary>
        /// 销售单据保存时低于成本价检查
        /// </summary>
		public static bool SaleCostPriceUnderZeroAert
        {
            get { return Setting.GetValue<bool>("salecostpriceunderzeroalert", false);  }
        }
        /// <summary>
        /// 允许使用进销存工序模块功能
        /// </summary>
		public static bool allowprocessfunction
        {
            get { return Setting.GetValue<bool>("allowprocessfunction", false);  }
        }
        /// <summary>
        /// 允许使用进销存副产品功能
        /// </summary>
		public static bool allowsideproductfunction
        {
            get { return Setting.GetValue<bool>("allowsideproductfunction", false);  }
        }
        /// <summary>
        /// 自制加工任务单审核后生成工序工票
        /// </summary>
		public static bool madetaskapprovedworkbill
        {
            get { return Setting.GetValue<bool>("madetaskapprovedworkbill", false);  }
        }
        /// <summary>
        /// 自制加工任务单有工票时不能误审核
        /// </summary>
		public static bool madetaskaudit
        {
            get { return Setting.GetValue<bool>("madetaskaudit", false);  }
        }
        /// <summary>
        /// 自制加工任务单审核后自动生成计件工票
        /// </summary>
		public static bool madetaskauditedworkbill
        {
            get { return Setting.GetValue<bool>("madetaskauditedworkbill", false);  }
        }
        /// <summary>
        /// 自制加工检查工序是否完工结账
        /// </summary>
		public static bool alloprocesscompletecheck
        {
            get { return Setting.GetValue<bool>("alloprocesscompletecheck", false);  }
        }
        /// <summary>
        /// 加工工序生成的加工工票需要审核
        /// </summary>
		public static bool alloprocessapprovedworkticket
        {
            get { return Setting.GetValue<bool>("alloprocessapprovedworkticket", false);  }
        }
        /// <summary>
        /// 允许修改工票中的报工工资
        /// </summary>
		public static bool modifyworkticketwage
        {
            get { return Setting.GetValue<bool>("modifyworkticketwage", false);  }
        }
        /// <summary>
        /// 使用单据电子面单打印
        /// </summary>
        public static bool UseBillelectronicsPrint
        {
            get { return Setting.GetValue<bool>("usebillelectronicsprint", false);  }
        }
        /// <summary>
        /// 全渠道功能（三方接入）
        /// </summary>
        public static bool isallchannel
        {
            get { return Setting.GetValue<bool>("isallchannel"); }
        }
        /// <summary>
        /// 全渠道设置
        /// </summary>
        public static int allchannelconfig
        {
            // 2 is passed as the default for this integer setting.
            get { return Setting.GetValue<int>("allchannelconfig", 2); }
        }
        /// <summary>
        /// 使用副计量单位
        /// </summary>
        public static int UseViceproduct
        {
            // 2 is passed as the default for this integer setting, the same fallback as
            // allchannelconfig above.
            get { return Setting.GetValue<int>("useviceproduct", 2); }
        }

        /// <summary>
        /// 单据打印报表文件 excel化接口打印份数
        /// </summary>
        public static int ExcelPrintCount
        {
            // 1 is passed as the default number of copies.
            get { return Setting.GetValue<int>("excelprintcount", 1); }
        }
        /// <summary>
        ///0--关闭(默认) 1--同步消息到微商城和微盟消息 2--同步消息到微商城5.0和微盟消息 3--微络通用API apiWxNotify
        /// </summary>
        public static int UseWLT
       {  
            // The property name differs from its key: it reads wltmsgnotify, with 0 as the
            // default, which the summary lists as off.
            get { return Setting.GetValue<int>("wltmsgnotify",0 ); }
        }

        /// <summary>
        /// 客户的应收欠款额度检测
        /// </summary>
        public static bool ArlimitControl
        {
            get { return Setting.GetValue<bool>("arlimitcontrol"); }
        }
        /// <summary>
        /// 客户的应收欠款额度
        /// </summary>
        public static decimal ArLimit
        {
            // Decimal limit read without an explicit default. The ArlimitControl flag above
            // decides whether it applies, but this property does not check that flag.
            get { return Setting.GetValue<decimal>("arlimit"); }
        }

        /// <summary>
        /// 增加录单记忆商品开关
        /// </summary>
      	public static bool RecordLastSelectPtypeNew {
            get { return Setting.GetValue<bool>("recordlastselectptypenew");  }
        }
        /// <summary>
        /// 收支单位支出方案单据允许修改分摊详情
        /// </summary>
        public static bool ExpenseBillSharefeeModify
        {
            get { return Setting.GetValue<bool>("expensebillsharefeemodify"); }
        }
        /// <summary>
        /// 收支单据支出方案分摊依据默认选项：数量、采购金额、采购税额、销售金额、核销金额
        /// </summary>
        public static int ExpenseBillSharefeeModifyOption
        {
            get { return Setting.GetValue<int>("expensebillsharefeemodifyoption"); }
        }
        /// <summary>
        /// 收支单据允许修改核销记录
        /// </summary>
        public static bool ExpenseBillSettlementModify
        {
            get { return Setting.GetValue<bool>("expensebillsettlementmodify"); }
        }
        /// <summary>
        /// 收支单据核销记录默认选项：全部维护、按往来单位、按费用核算方案单据、按往来单位和费用核算方案
        /// </summary>
        public static int ExpenseBillSettlementModifyOption
        {
            get { return Setting.GetValue<int>("expensebillsettlementmodifyoption"); }
        }
        /// <summary>
        /// 委外配置-费用结转-制费用转出单据分摊依据    供应商分摊费用到加来单据分摊依据
        /// </summary>
        public static bool SubcontractSharefeeBillSharefeeModify
        {
            get { return Setting.GetValue<bool>("subcontractsharefeebillsharefeemodify"); }
        }
        /// <summary>
        /// 委外配置-费用结转-制费用转出单据分摊依据默认值   供应商分摊费用到加来单据分摊依据默认值
        /// </summary>
        public static int SubcontractSharefeeBillSharefeeModifyOption
        {
            get { return Setting.GetValue<int>("subcontractsharefeebillsharefeemodifyoption"); }
        }
        /// <summary>
        /// 委外配置-费用结转-制费用转出单据是否允许修改核算方案   供应商分摊费用到加来单据是否允许修改核算方案
        /// </summary>
        public static bool SubcontractSharefeeBillSettlementModify
        {
            get { return Setting.GetValue<bool>("subcontractsharefeebillsettlementmodify"); }
        }
        /// <summary>
        /// 委外配置-费用结转-制费用转出单据核算方案默认值   供应商分摊费用到加来单据核算方案默认值
        /// </summary>
        public static int SubcontractSharefeeBillSettlementModifyOption
        {
            get { return Setting.GetValue<int>("subcontractsharefeebillsettlementmodifyoption"); }
        }
        /// <summary>
        /// 报表公式版本标识 0-computeReportFormula  1-jsReportFormula
        /// </summary>
        public static int ReportFormulaVersion
        {
            // The stored code feeds ReportFormulaVersionName below, which accepts only 0 and 1.
            get { return Setting.GetValue<int>("reportformulaversion"); }
        }
       /// <summary>
       /// 自动生成交接单
       /// </summary>

        public static int AutoGenerateHandOverBill
        {
            get { return Setting.GetValue<int>("autogeneratehandoverbill"); }
        }
        /// <summary>
        ///订单来源 是否允许修改 关单
        /// </summary>

        public static bool OrderIntroAllowstop
        {
            get { return Setting.GetValue<bool>("orderintroallowstop"); }
        }
        #region 取值对应的题意
        /// <summary>
        /// 获取报表公式版本对应的内容
        /// </summary>
        public static string ReportFormulaVersionName
		{
			get 
			{
                // The two-entry lookup table is built on every read. 0 maps to
                // ComupteReportFormula and 1 to JsReportFormula.
                Dictionary<int, string> dic = new Dictionary<int, string>() { { 0, "ComupteReportFormula" }, { 1, "JsReportFormula" } };
                // The Dictionary indexer throws KeyNotFoundException for any stored value other
                // than 0 or 1, for example 2.
                return dic[UserConfigSetting.ReportFormulaVersion];
			}
		}
        #endregion

        /// <summary>
        /// 采购出入库单据是否启用收货管理
        /// </summary>
        public static bool AllowBuyQC
        {
            get
            {
                // Each of the three quality-control flags reads its own key and is independent of
                // the others.
                return Setting.GetValue<bool>("allowbuyqc");
            }
        }
        /// <summary>
        /// 生产领用单是否启用检验管理
        /// </summary>
        public static bool AllowSelfMadeQC
        {
            get
            {
                return Setting.GetValue<bool>("allowselfmadeqc");
            }
        }
        /// <summary>
        /// 委外单据是否启用质量管理
        /// </summary>
        public static bool AllowSubcontractQC
        {
            get
            {
                return Setting.GetValue<bool>("allowsubcontractqc");
            }
        }
        /// <summary>
        /// 启动时强制重新计算制表规则
        /// </summary>
        public static bool FormulaRecalc
        {
            get { return Setting.GetValue<bool>("formularecalc"); }
        }
        /// <summary>
        /// 全渠道商品推送的操作类型（未设置时为空）
        /// </summary>
        public static string infosend
        {
            // string.Empty is passed as the default for this string.
            get { return Setting.GetValue<string>("infosend", string.Empty); }
        }
        /// <summary>
        /// 使用BOM版本号（未设置时不用）
        /// </summary>
        public static bool EnableBomVersion
        {
            // false is passed explicitly as the default.
            get { return Setting.GetValue<bool>("enablebomversion", false); }
        }
        /// <summary>
        /// 启用价格应答（报价单），生产预估毛利可生成报价单
        /// </summary>
        public static bool IsPriceResponse
        {
            get { return Setting.GetValue<bool>("ispriceresponse"); }
        }
        #endregion Static Field
    }
}
