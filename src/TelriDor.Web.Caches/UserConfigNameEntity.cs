/*
 * Carries one set of user settings as plain auto-properties, with no methods, validation or links
 * between members, so a value read back is exactly the value last assigned. Most members are typed
 * object and start as null, while the bool, int, decimal and string members start at false, 0, 0m
 * and null. Because nothing converts the object values, a setting may arrive as a boxed number, a
 * string or null, and every reader must allow for all three. Any members that IEntity and IModel
 * require can only be met by these public properties.
 */
using System;

namespace TelriDor.Web.Caches
{
	/// <summary>
	/// Serializable covers the compiler-generated backing field of every auto-property, so each
	/// value put into an object-typed property must itself be serializable, or binary serialization
	/// of the whole entity fails with a SerializationException.
	/// </summary>
	[Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class UserconfigNameEntity : IEntity, IModel
    {
		/// <summary>
		/// Object-typed, like most members here: it starts null and the setter neither converts nor
		/// checks, so a boxed decimal, a string or null can all be stored and read back unchanged.
		/// </summary>
		public object Averagecostprice
		{
			get;set;
		}
		/// <summary>
		/// One of the few decimal members; a new instance reports 0m rather than null, so an unset
		/// rate and a rate explicitly set to zero cannot be told apart from this value alone.
		/// </summary>
		public decimal AllTaxRate
		{
			get;set;
		}
		/// <summary>
		/// int with no range check: a new instance holds 0, and negative values are accepted as
		/// they are.
		/// </summary>
		public int Gridtype
		{
			get;set;
		}
		/// <summary>
		/// Decimal, like AllTaxRate and Defaulttaxrate; the value keeps the scale it was assigned
		/// with, so 0.950m is stored as 0.950m and not rounded to 0.95m.
		/// </summary>
		public decimal Zekouvalue
		{
			get;set;
		}
		public object Printorder
		{
			get;set;
		}
		//单据编码索引
		public object Billcodeindex
		{
			get;set;
		}
		public object Salebillnum
		{
			get;set;
		}
		/// <summary>
		/// bool, unlike the object flags around it: it cannot hold null, so an unset value reads as
		/// false.
		/// </summary>
		public bool IfBillCode
		{
			get;set;
		}
		public object Nobillcode
		{
			get;set;
		}
		public object Pricetrack
		{
			get;set;
		}
		//编号规则
		public object Billcodeconfig
		{
			get;set;
		}
		//序列号
		public object Mngserial
		{
			get;set;
		}
		public object Mnglendserial
		{
			get;set;
		}
		public object Invalidgoodsforbidsale
		{
			get;set;
		}
		public object Ifusevaliddate
		{
			get;set;
		}
		public object Iftopmenu
		{
			get;set;
		}
		public object Btypeall
		{
			get;set;
		}
		//计价方法
		public object Assesstype
		{
			get;set;
		}
		public object Verifycode
		{
			get;set;
		}
		public bool Passoneday
		{
			get;set;
		}
		public object Moveinoutklimit
		{
			get;set;
		}
		public object Chgmoneyalimit
		{
			get;set;
		}
		//订单销售价格
		public object Ifsaleordersaleprice
		{
			get;set;
		}
		public object Ifbuyorderbuyprice
		{
			get;set;
		}
		//订单可销售数量
		public object Ifsaleordercanqty
		{
			get;set;
		}
		public object Ifbuyordersureqty
		{
			get;set;
		}
		public object Ifsaleordershowqty
		{
			get;set;
		}
		public object Ifbuyordershowqty
		{
			get;set;
		}
		public object Ifsaleordershowarap
		{
			get;set;
		}
		public object Ifbuyordershowarap
		{
			get;set;
		}
		public object Ifusepentrycode
		{
			get;set;
		}
		public object Ifusepstandard
		{
			get;set;
		}
		public object Ifuseptype
		{
			get;set;
		}
		public object Ifuseparea
		{
			get;set;
		}
		public object Addcrm
		{
			get;set;
		}
		//客户关系服务
		public object Defaultcrmurl
		{
			get;set;
		}
		public object Draftsaveneedserial
		{
			get;set;
		}
		//打印草稿
		public object Printdraft
		{
			get;set;
		}
		public object Costpriceanomaly
		{
			get;set;
		}
		public object Ifusepunitrate
		{
			get;set;
		}
		public object Ifusepassistantunit
		{
			get;set;
		}
		public object Ifusepallotcostprice
		{
			get;set;
		}
		public object Costpricesaleback
		{
			get;set;
		}
		public object Costpricebuyback
		{
			get;set;
		}
		public object Qtysaleback
		{
			get;set;
		}
		public object Qtybuyback
		{
			get;set;
		}
		//启用扫描器
		public object Ifusescan
		{
			get;set;
		}
		public object Atypebalancecheck
		{
			get;set;
		}
		public object PacketAndReceiveBillPassAutoUpdateSalePrice
		{
			get;set;
		}
		public object Undercostpricealert
		{
			get;set;
		}
		/// <summary>
		/// bool, so a new instance starts with this setting false.
		/// </summary>
		public bool BillEditEmployee
		{
			get;set;
		}
		//单据下负库存或负可用提示 
		public object Billremstockandemployee
		{
			get;set;
		}
		//录入低于最低价时提示
		public object Alertsalepriceunderrecprice
		{
			get;set;
		}
		//当商品库存为0或负数时低于最低价时提示
		public object Alertsalepriceundergoodsstocks
		{
			get;set;
		}
		public bool AutoCreateresume
		{
			get;set;
		}
		//营业员选择
		public object Billneeddepartment
		{
			get;set;
		}
		public object Ifusegoodsnumber
		{
			get;set;
		}
		public object Ifuseproducedate
		{
			get;set;
		}
		public object Ifmulticode
		{
			get;set;
		}
		public object Ordertosalebillaudit
		{
			get;set;
		}
		public object Ordertobuybillaudit
		{
			get;set;
		}
		//货位管理
		public bool MngCargoSpace
		{
			get;set;
		}
		public object Flowlen
		{
			get;set;
		}
		public object Billcodedateseparator
		{
			get;set;
		}
		public object Billcoreplace
		{
			get;set;
		}
		/// <summary>
		/// AlertBillCodeRepeat and BillCodeAllowRepeat are both bool and default to false, so a
		/// fresh instance has both off; Coderepeattip is a third, object-typed, setting and is not
		/// tied to either.
		/// </summary>
		public bool AlertBillCodeRepeat
		{
			get;set;
		}
		public object Flowset
		{
			get;set;
		}
		public object Qgctrl
		{
			get;set;
		}
		public bool DoubleUnit
		{
			get;set;
		}
		/// <summary>
		/// Object-typed, unlike the int BillMaxCount; a count stored here may be null, a boxed
		/// number or a string, so it needs conversion before arithmetic.
		/// </summary>
		public object Reportmaxcount
		{
			get;set;
		}
		public object Printnew
		{
			get;set;
		}
		public object Printdraftskip
		{
			get;set;
		}
		public object Buybillincludeprice
		{
			get;set;
		}
		public object Prepaycashisnegative
		{
			get;set;
		}
		public object Precollectcashisnegative
		{
			get;set;
		}
		public object Coderepeattip
		{
			get;set;
		}
		public object Reselectnofs
		{
			get;set;
		}
		public object Calcmunitprepricebybasewhennone
		{
			get;set;
		}
		//进销存参数设置（原全局参数，具有一定的业务含义，非系统参数）使用 
		public object Ifuserparamsetting
		{
			get;set;
		}
		//JS模式下，不允许回退功能
		public object Jscannotberedword
		{
			get;set;
		}
		//进销存单据往来影响金额计算方式
		public object Bill_moneybalance
		{
			get;set;
		}
		public object Expensetoar
		{
			get;set;
		}
		//虚库单据类型
		public string VirtualStockBillType
		{
			get;set;
		}
		//草稿过账 
		public string DraftPosting
		{
			get;set;
		}
		public object Allowzerocostwarehouse
		{
			get;set;
		}
		public object Zerocostwarehousereadcategory
		{
			get;set;
		}
		public object Allownegativestock
		{
			get;set;
		}
		public object Iscombineprice
		{
			get;set;
		}
		public object Isunifiedpriority
		{
			get;set;
		}
		public object Isinvoice
		{
			get;set;
		}
		public object Costing
		{
			get;set;
		}
		public object Ifmovebilluserdefined
		{
			get;set;
		}
		public object Isuseacsystem
		{
			get;set;
		}
		//校验会计平台未审核凭证
		public object Acvhrchk
		{
			get;set;
		}
		//会计科目余额为零不得保存
		public object Acbalanceiszero
		{
			get;set;
		}
		public object Acbfsummary
		{
			get;set;
		}
		//业务参数为零时，默认科目
		public object Bwbcode
		{
			get;set;
		}
		public object Bwbcodefullname
		{
			get;set;
		}
		public object Postingparameter
		{
			get;set;
		}
		/// <summary>
		/// Isfreeitem and Isforeigncurrency are bool and default to false; the many Is… members
		/// typed object start null instead.
		/// </summary>
		public bool Isfreeitem
		{
			get;set;
		}
		public bool Isforeigncurrency
		{
			get;set;
		}
		public object Aloneusebsys
		{
			get;set;
		}
		public object Setsysnavigation
		{
			get;set;
		}
		public object Setsyshomepage
		{
			get;set;
		}
		public object Setsysdesktop
		{
			get;set;
		}
		public object Fyear
		{
			get;set;
		}
		//金额策略 0：10位、2位小数. 1, 8位, 6位小数. 2：设定 3：16位7位小数
		public object Wsd
		{
			get;set;
		}
		//金额策略 0：10位、2位小数. 1, 8位, 6位小数. 2：设定 3：16位7位小数
		public object Wsf
		{
			get;set;
		}
		//客户公司数据库
		public object Dsql
		{
			get;set;
		}
		//是否启用会计平台
		public object Museacflag
		{
			get;set;
		}
		public object Validatetype
		{
			get;set;
		}
		public object Validateinfo
		{
			get;set;
		}
		public object Voucherdatetype
		{
			get;set;
		}
		public object Packno
		{
			get;set;
		}
		public object Dlinfo
		{
			get;set;
		}
		//会计资产服务
		public object Assets
		{
			get;set;
		}
		//系统选择的凭证页数
		public object Selectedvouchercount
		{
			get;set;
		}
		public object Innerstypesaleralation
		{
			get;set;
		}
		//首页公告列表的行数
		public object Tbcount
		{
			get;set;
		}
		public object Defaultqueryweb
		{
			get;set;
		}
		public object Isdzt
		{
			get;set;
		}
		public object Iscloud
		{
			get;set;
		}
		public object Isintelnet
		{
			get;set;
		}
		public object Isintelnetcheckdate
		{
			get;set;
		}
		public object Isintelnetcheckdays
		{
			get;set;
		}
		public object Sstagesvalid
		{
			get;set;
		}
		//金税盘操作员秘钥
		public object Actellersign
		{
			get;set;
		}
		//互联网查询网址
		public object Internetaddr
		{
			get;set;
		}
		//默认在账簿列表中显示的账簿
		public object Voucherreportindex
		{
			get;set;
		}
		//首页轮播行数
		public object Lbcount
		{
			get;set;
		}
		//是否显示首页的 进销存主体信息 
		public object Isshowbanner
		{
			get;set;
		}
		//关闭进销存主体信息弹窗的时间 
		public object Closebannertime
		{
			get;set;
		}
		//关闭进销存主体信息弹窗的状态 
		public object Allowpopbatch
		{
			get;set;
		}
		//关闭进销存主体信息弹窗之前的状态
		public object Beforeisshowbanner
		{
			get;set;
		}
		//年结记录状态 
		public object Yearprocrecord
		{
			get;set;
		}
		public object Actellerchk
		{
			get;set;
		}
		public object Acallowthesame
		{
			get;set;
		}
		public object Aceditsysvoucher
		{
			get;set;
		}
		public object Aceditothervoucher
		{
			get;set;
		}
		public object Acsummary
		{
			get;set;
		}
		public object Acpitdataflow
		{
			get;set;
		}
		public object Acnobatchchk
		{
			get;set;
		}
		public object Acnomodno
		{
			get;set;
		}
		public object Acvhflowno
		{
			get;set;
		}
		//应收金额单据日期类型
		public object Usebillmoneydate
		{
			get;set;
		}
		//启用销货单品对应出库 启用地点
		public object Ifuseentrycodeext
		{
			get;set;
		}
		//自动计算首页提示类型
		public object Frequencytype
		{
			get;set;
		}
		//自动计算首页提示 天数
		public object Day_indexpagereftime
		{
			get;set;
		}
		//自动计算首页提示 时间
		public object Time_indexpagereftime
		{
			get;set;
		}
		//首页最近提示时间
		public object Indexpagelastreftime
		{
			get;set;
		}
		//首页更新方式
		public object Schemecount
		{
			get;set;
		}
		public object Financeisred
		{
			get;set;
		}
		public object Financeisredsavetype
		{
			get;set;
		}
		//物理库存
		public object Isphysicalsstock
		{
			get;set;
		}
		//组合商品
		public object Combinationproduct
		{
			get;set;
		}
		//上架
		public object Useonshelves
		{
			get;set;
		}
		//捡货
		public object Usepickgoods
		{
			get;set;
		}
		//发货管理
		public object Usetransport
		{
			get;set;
		}
		public object Useatypefrom
		{
			get;set;
		}
		//宅配业务
		public object Stypeindependentopen
		{
			get;set;
		}
		//金融服务
		public object Isshowfinancingservices
		{
			get;set;
		}
		//商品主表的数据权限管理模块
		public object Commoditydatapermissiontofinemanagement
		{
			get;set;
		}
		public object Ifuseusergroup
		{
			get;set;
		}
		//单据编号允许重复
		public bool BillCodeAllowRepeat
		{
			get;set;
		}
		//单据编号唯一验证总时长
		public int BillCodeCreateTime
		{
			get;set;
		}
		public object Virtualqtysql
		{
			get;set;
		}
		//是否开启POS系统
		public object Isposstart
		{
			get;set;
		}
		//POS系统通过主表中banks_cardrate 的值 , 来判断是否自动计算
		public object Retailbankratestart
		{
			get;set;
		}
		//使用电子秤
		public object Userelectronweigh
		{
			get;set;
		}
		//生日自动短信提示
		public object Vipbirthdaybj
		{
			get;set;
		}
		//是否定时启动某些功能(自动计算应收月结)
		public object Curdate
		{
			// Object-typed; no date check or conversion is applied to what is stored.
			get;set;
		}
		public object Curinfo
		{
			get;
			set;
		}
		//销售订单控制正向AR
		public object Saleorderarlimit
		{
			get;set;
		}
		//控制销售数量
		public object Controlsaleqty
		{
			get;set;
		}
		public object Checksaleqty
		{
			get;set;
		}
		//控制采购数量
		public object Controlbuyqty
		{
			get;set;
		}
		public object Checkbuyqty
		{
			get;set;
		}
		//控制订单数量
		public object Controlorderorbuyqty
		{
			get;set;
		}
		public object Checkorderorbuyqty
		{
			get;set;
		}
		//价格追踪类型
		public object Pricetracktype
		{
			// Independent of Pricetrack above; setting the type does not change that value or the
			// reverse.
			get;set;
		}
		//打印订单跳数
		public object Printorderskip
		{
			get;set;
		}
		//等效条码与数量相等 
		public object Equalentrycode
		{
			get;set;
		}
		//采购单赠送方式
		public object Buyordergift
		{
			get;set;
		}
		//销售单赠送方式
		public object Saleordergift
		{
			get;set;
		}
		//按单核销
		public object Paymenforbill
		{
			// Paymenforbill and Paymentforptype are separate fields, and nothing here stops both
			// from being set at the same time.
			get;set;
		}
		//按往来单位核销
		public object Paymentforptype
		{
			get;set;
		}
		public object Showalarmlight
		{
			get;set;
		}
		public object Forbtyperefreshetype
		{
			get;set;
		}
		//货位库存显示虚库存
		public object Allotshowvirtualqty
		{
			get;set;
		}
		//往来单位不可编辑
		public object Btypeisreadonly
		{
			get;set;
		}
		//销售价
		public object Setpricename
		{
			get;set;
		}
		public object Allowautocreatsale
		{
			get;set;
		}
		public object Allowautocreatsaleitem
		{
			get;set;
		}
		public object Allowautocreatbuy
		{
			get;set;
		}
		public object Allowautocreatbuyitem
		{
			get;set;
		}
		//进货计算加权价格
		public object Carryjsr
		{
			get;set;
		}
		//保存时清除旧数据
		public object Clearoldbill
		{
			get;set;
		}
		//新录入数据追加旧数据
		public object Nocarryold
		{
			get;set;
		}
		public object Allowtbbillcostprice
		{
			get;set;
		}
		public object Allowczbillcostprice
		{
			get;set;
		}
		public object Pricetrackverification
		{
			get;set;
		}
		//使用收付款功能
		public object Paymentsreceived
		{
			get;set;
		}
		public object RecordDealBidByPid
		{
			get;set;
		}
		public object Recordlastselectptype
		{
			get;set;
		}
		public object Costpricechange
		{
			get;set;
		}
		public object Countcostbybilldate
		{
			get;set;
		}
		public object Btypeunittrack
		{
			get;set;
		}
		//改单重算方式
		public object Changedatecalculate
		{
			get;set;
		}
		//使用单据日期作为采购单编码
		public object Buybillnumusebilldate
		{
			get;set;
		}
		//使用单据日期作为生产日期
		public object Buybillprodateusebilldate
		{
			get;set;
		}
		//序列号选择是否检查当前库存为0
		public object Serialselstockcheck
		{
			get;set;
		}
		//自动取单件成本价
		public object Billtakepreprice
		{
			get;set;
		}
		//差值成本控制方式
		public object Czbillcostcontroltype
		{
			get;set;
		}
		public object Independentoutprice
		{
			get;set;
		}
		//向物理库存借用
		public object Physicalstocknegativestock
		{
			get;set;
		}
		//报价单关联的单据类型
		public object Quotebillinstock
		{
			// Quotebillinstock, Quotebilloutstock and the two Isgreaterquotebill… flags below are
			// four independent values; the flags are not checked against the bill types.
			get;set;
		}
		public object Quotebilloutstock
		{
			get;set;
		}
		//报价单关联的入库单 报价单是否大于入库单可输入数量
		public object Isgreaterquotebillinstock
		{
			get;set;
		}
		//报价单关联的出库单 报价单是否大于出库单可输入数量
		public object Isgreaterquotebilloutstock
		{
			get;set;
		}
		//组合单自动生成
		public object Allowautocreatcombin
		{
			get;set;
		}
		public object Allowautocreatcombinitem
		{
			get;set;
		}
		public object Sjbhlsql
		{
			get;set;
		}
		//占库必须被引用
		public object Orderyuserequest
		{
			get;set;
		}
		//下级单据的单价要和上级相同
		public object Notorderpricebiggerrequest
		{
			get;set;
		}
		//下级单据的数量小于上级
		public object Notorderqtybiggerrequest
		{
			get;set;
		}
		//不需要物流的销售出库单 直接进入
		public object Transportnotnotsharefee
		{
			get;set;
		}
		public object Ischangeunit
		{
			get;set;
		}
		public object Step
		{
			get;set;
		}
		public object Smssendtime
		{
			get;set;
		}
		public object Eaddr
		{
			get;set;
		}
		//单位折算方式
		public object Salebasecalcurule
		{
			get;set;
		}
		public object Buybasecalcurule
		{
			get;set;
		}
		public object Iswd
		{
			get;set;
		}
		public object Delbilllog
		{
			get;set;
		}
		//库存交易是否开启虚库判断
		public object Virtualinventoryjudgment
		{
			get;set;
		}
		public object Allowsaleswithoutcheckfreeitemstosave
		{
			get;set;
		}
		public object Allowpurchasewithoutcheckfreeitemstosave
		{
			get;set;
		}
		public object Bill_ptypeexactmatching
		{
			get;set;
		}
		public object Bill_filterptypecode
		{
			get;set;
		}
		public object Bill_filterptypename
		{
			get;set;
		}
		//打印图片
		public object Printgoodspic
		{
			get;set;
		}
		public object Weightpriceset
		{
			get;set;
		}
		public object Vippriceset
		{
			get;set;
		}
		//采购/销售/库存调整/报价单单头可选择商品
		public object Canselectptypenonebillhead
		{
			get;set;
		}
		public object Savestypemovebilldefaultcostpricestatus
		{
			get;set;
		}
		public object Setsalebilltempletpricetype
		{
			get;set;
		}
		public object Setbuybilltempletpricetype
		{
			get;set;
		}
		public object Saleorderbilltopreorgathbill_pass
		{
			get;set;
		}
		public object Ptcombinorderbilltopreorgathbill_pass
		{
			get;set;
		}
		public object Buyorderbilltopreorgathbill_pass
		{
			get;set;
		}
		public object Bill_ptypeselectmode
		{
			get;set;
		}
		public object Bill_ptypeselectmodecolumn
		{
			get;set;
		}
		public object Bill_btypeselectmode
		{
			get;set;
		}
		//序列号
		public object Serial
		{
			get;set;
		}
		//序列号
		public object Serialrelation
		{
			get;set;
		}
		/// <summary>
		/// A separate member from Zerocostwarehousereadcategory; the suffix does not link them, and
		/// each keeps its own value.
		/// </summary>
		public object Zerocostwarehousereadcategory2
		{
			get;set;
		}
		public object Preprice
		{
			get;set;
		}
		/// <summary>
		/// Likewise apart from Preprice; each is set and read on its own.
		/// </summary>
		public object Preprice2
		{
			get;set;
		}
		public object Isdynamic
		{
			get;set;
		}
		/// <summary>
		/// The three draft counts are object-typed and unrelated to each other; any total over them
		/// has to convert each one first.
		/// </summary>
		public object Draftcopybillcount
		{
			get;set;
		}
		public object Draftpassbillcount
		{
			get;set;
		}
		public object Draftdelbillcount
		{
			get;set;
		}
		public object Reportdefaultdispalycount
		{
			get;set;
		}
		public object Billdefaultdispalycount
		{
			get;set;
		}
		public object Vipcardblursearch
		{
			get;set;
		}
		public object Mincanusecent
		{
			get;set;
		}
		public object Vipcarddonotinput
		{
			get;set;
		}
		public object Usecardreaderequipment
		{
			get;set;
		}
		//返修品打折类型
		public object Repairitemsdiscounttype
		{
			get;set;
		}
		//抵现积分
		public object Repairitemsintegral
		{
			get;set;
		}
		public object Vipoverage
		{
			get;set;
		}
		public object Viplowernumber
		{
			get;set;
		}
		public object Vipoveragesend
		{
			get;set;
		}
		public object Upgradepoint
		{
			get;set;
		}
		//积分自动转换
		public object Upgradepointtovip
		{
			get;set;
		}
		//会员积分抵现额度
		public object Vipjfchangehip
		{
			// Vipjfchangehip and Vipjfchangenumber are only stored; no member of this class
			// computes a conversion from them.
			get;set;
		}
		//会员积分抵现换算
		public object Vipjfchangenumber
		{
			get;set;
		}
		//会员读卡器波特率
		public object Vipcardbaud
		{
			// Vipcardbaud, Vipcardcom and Vipcardtype are kept as objects, and Vipreaderport
			// further down is one more port value held apart from Vipcardcom.
			get;set;
		}
		//会员读卡器端口
		public object Vipcardcom
		{
			get;set;
		}
		//会员读卡器类型
		public object Vipcardtype
		{
			get;set;
		}
		public object Vipbillstoredbystypeid
		{
			get;set;
		}
		public object Newcardneedpassword
		{
			get;set;
		}
		/// <summary>
		/// int, so a new instance holds 0 rather than null.
		/// </summary>
		public int BillMaxCount
		{
			get;set;
		}
		public object Promotcost
		{
			get;set;
		}
		public object Nowdate
		{
			get;set;
		}
		public object SysbuildBy
		{
			get;set;
		}
		/// <summary>
		/// string; a new instance holds null.
		/// </summary>
		public string IniCanModify
		{
			get;set;
		}
		public object Crmurl
		{
			get;set;
		}
		public object Period
		{
			get;set;
		}
		/// <summary>
		/// bool defaulting to false, while Virtualstockmode and Ptypevirtualstock below are object
		/// and default to null; the three are not kept consistent here.
		/// </summary>
		public bool IsVirtualStock
		{
			get;set;
		}
		//虚库管理模式
		public object Virtualstockmode
		{
			get;set;
		}
		//指定商品虚库
		public object Ptypevirtualstock
		{
			get;set;
		}
		//客户服务产品
		public object Useserviceproduct
		{
			get;set;
		}
		public object Finance
		{
			get;set;
		}
		//保存后不弹框提示
		public object Aftersavenoalert
		{
			get;set;
		}
		public object Equalproname
		{
			get;set;
		}
		//开始出现滚动条的行数
		public object Billselectormaxcount
		{
			get;set;
		}
		//双条码扫描 
		public object Doublebarcode
		{
			get;set;
		}
		//销售价低于最低价格控制
		public object Lowsalepricecheck
		{
			// Separate from Lowsalepricecheckpassword further down; the flag and the password
			// value are stored and read apart.
			get;set;
		}
		//销售价高于最高价格控制 
		public object Highcontrolprice
		{
			get;set;
		}
		//使用内置二维码支付
		public object Usedthirdpartypay
		{
			get;set;
		}
		//往来单位、销售员滞后天数
		public object Billmemorydate
		{
			get;set;
		}
		public object Billmemorybtype
		{
			get;set;
		}
		public object Billmemoryetype
		{
			get;set;
		}
		//录入过的商品库存交易检查库存数量
		public object Billmemorystock
		{
			get;set;
		}
		//序列号相关功能
		public object Serialnumberfunction
		{
			get;set;
		}
		//序列号打印默认
		public object Serialnumberprintdefault
		{
			get;set;
		}
		//高于最近采购价控制
		public object Topbuypricecheck
		{
			get;set;
		}
		//允许修改业务日期，关闭日期不管理
		public object Allowmodbilldate
		{
			get;set;
		}
		//低于最近销售价控制
		public object Lowcontrolprice
		{
			get;set;
		}
		//生产日期使用单据日期作为默认
		public object Producedatedefaultbilldate
		{
			get;set;
		}
		public object Goodsnumberdefaultdate
		{
			get;set;
		}
		public object Salesbuyunifiedquantity
		{
			get;set;
		}
		public object Buynotequaltip
		{
			get;set;
		}
		public object Alertbillcodechange
		{
			get;set;
		}
		public object Ptypeaccountqty
		{
			get;set;
		}
		public object Rounding
		{
			get;set;
		}
		public object Getprepricemode
		{
			get;set;
		}
		//刷新销售单据单价
		public object Ifrefreshsalebilldetailprice
		{
			get;set;
		}
		//刷新采购单据单价
		public object Ifrefreshbuybilldetailprice
		{
			get;set;
		}
		public object Vipreaderport
		{
			get;set;
		}
		/// <summary>
		/// Second decimal rate besides AllTaxRate; the two are independent, and both start at 0m.
		/// </summary>
		public decimal Defaulttaxrate
		{
			get;set;
		}
		public object Msgnoticeinterval
		{
			get;set;
		}
		public object Autodeletealreadyread
		{
			get;set;
		}
		public object Autodeletealreadyreadnum
		{
			get;set;
		}
		public object Autodeleteunread
		{
			get;set;
		}
		public object Autodeleteunreadnum
		{
			get;set;
		}
		public object Auditmsgsend
		{
			get;set;
		}
		public object Ifusetty
		{
			get;set;
		}
		public object Accesssurl
		{
			get;set;
		}
		public object Userptypebrand
		{
			get;set;
		}
		//销售记录退货类单据
		public object Salerecordsaleback
		{
			get;set;
		}
		public object Salecountsaleback
		{
			get;set;
		}
		public object Deletepicturerelation
		{
			get;set;
		}
		public object Storetype
		{
			get;set;
		}
		public object Gjpcloudaccount
		{
			get;set;
		}
		public object Gjpcloudpassword
		{
			get;set;
		}
		public object Buybillproviderequalptypeprovider
		{
			get;set;
		}
		/// <summary>
		/// Lowercase name, kept distinct from PacketAndReceiveBillPassAutoUpdateSalePrice; a
		/// case-sensitive name lookup must use this exact spelling to reach it.
		/// </summary>
		public object buybillpassautoupdatesaleprice
		{
			get;set;
		}
		public object Eqmakerasautoaudit
		{
			get;set;
		}
		public object Buyordergenerateonsaleorder
		{
			get;set;
		}
		public object Allotbillonlyrefersaleordercansave
		{
			get;set;
		}
		//调拨数量不可大于销售订单未出库数量
		public object Allotqtycomparesaleqtycansave
		{
			get;set;
		}
		public object Allotqtycomparesaleqtycansavechoice
		{
			get;set;
		}
		public object Pricebillonlyreferallotbillcansave
		{
			get;set;
		}
		//调价单通过时，检验调拨单调拨数量是否已发出
		public object Allotqtycompareallotbillqtycanpass
		{
			get;set;
		}
		public object Allotqtycompareallotbillqtycanpasschoice
		{
			get;set;
		}
		public object Usegoodsallotintranandcheck
		{
			get;set;
		}
		public object Generatesupplierstype
		{
			get;set;
		}
		public object SaleOrderBillGenerateBillType
		{
			get;set;
		}
		public object GenerateBuyBillToNum
		{
			get;set;
		}
		public object Costingrerunwithoutpacketbill
		{
			get;set;
		}
		//零售单节点直接打印:勾选后只有一条打印数据直接进打印
		public object Retailbilldirectprint
		{
			get;set;
		}
		public object Allowmaterialexcessqty
		{
			get;set;
		}
		/// <summary>
		/// AllowInputMaterial, Allowinputreturnmaterial, Allowsubcontractinputmaterial and
		/// Allowsubcontractinputreturnmaterial are the bool members of this group and start false;
		/// the other Allow… flags around them are object and start null.
		/// </summary>
		public bool AllowInputMaterial
		{
			get;set;
		}
		public bool Allowinputreturnmaterial
		{
			get;set;
		}
		public object Allowabortproductionplan
		{
			get;set;
		}
		public object Allowexceedstaskquantity
		{
			get;set;
		}
		public object Allowovercompletion
		{
			get;set;
		}
		public object Allowsubcontractmaterialexcessqty
		{
			get;set;
		}
		public bool Allowsubcontractinputmaterial
		{
			get;set;
		}
		public bool Allowsubcontractinputreturnmaterial
		{
			get;set;
		}
		public object Allowsubcontractabortproductionplan
		{
			get;set;
		}
		public object Allowsubcontractexceedstaskquantity
		{
			get;set;
		}
		public object Allowsubcontractovercompletion
		{
			get;set;
		}
		public object SelfMadeUseMultipleWorkShop
		{
			get;set;
		}
		public object Sharefee
		{
			get;set;
		}
		public object Saleordersysdate
		{
			get;set;
		}
		public object Ptypetaxpresaleprice
		{
			get;set;
		}
		public object Araptotalstatisticyfzg
		{
			get;set;
		}
		public object Araptotalstatisticfcspth
		{
			get;set;
		}
		public object Sendbillautogenerationreceiptbill
		{
			get;set;
		}
		public object Remberatypeinfo
		{
			get;set;
		}
		public object Buyordersysdate
		{
			get;set;
		}
		public object Selectbillheadrefreshprice
		{
			get;set;
		}
		public object Ptypetaxprebuyprice
		{
			get;set;
		}
		public object Forceacceptallot
		{
			get;set;
		}
		public object Gatherbillmoneynotgtcomplete
		{
			get;set;
		}
		public object Ptyelefttree
		{
			get;set;
		}
		public object Isauditingmessage
		{
			get;set;
		}
		public object Lowsalepricecheckpassword
		{
			get;set;
		}
		public object Topbuypricecheckpassword
		{
			get;set;
		}
		public object Saveinput
		{
			get;set;
		}
		public object Stockageshowbybilldate
		{
			get;set;
		}
		public object Acbfssummary
		{
			get;set;
		}
		public object Newvouchershow
		{
			get;set;
		}
		public object Carrylossonreversefdc
		{
			get;set;
		}
		public object Template
		{
			get;set;
		}
		public object Isusebillmoneydate
		{
			get;set;
		}
		public object Commissionbillstsh
		{
			get;set;
		}
		public object Commissionbillstjs
		{
			get;set;
		}
		public object Commissionbillwtfh
		{
			get;set;
		}
		public object Commissionbillwtjs
		{
			get;set;
		}
		public object Paybill
		{
			get;set;
		}
		//按单核销完成状态，gt表示大于才算完成，ge表示大于等于才算完成
		public object Gatheringbill
		{
			// Object-typed, so values other than gt and ge are not rejected here.
			get;set;
		}
		public object Tejournal
		{
			get;set;
		}
		public object Testatement
		{
			get;set;
		}
		public object Tevouchertojournal
		{
			get;set;
		}
		/// <summary>
		/// Eight values here each pair with a …numberformat property, from Qty and Qtynumberformat
		/// through Translaterate and Translateratenumberformat; both sides are stored separately
		/// and no format is applied in this class.
		/// </summary>
		public object Qty
		{
			get;set;
		}
		public object Qtynumberformat
		{
			get;set;
		}
		public object Price
		{
			get;set;
		}
		public object Pricenumberformat
		{
			get;set;
		}
		public object Total
		{
			get;set;
		}
		public object Totalnumberformat
		{
			get;set;
		}
		public object Discount
		{
			get;set;
		}
		public object Discountnumberformat
		{
			get;set;
		}
		public object Tax
		{
			get;set;
		}
		public object Taxnumberformat
		{
			get;set;
		}
		public object Exchangerate
		{
			get;set;
		}
		public object Exchangeratenumberformat
		{
			get;set;
		}
		public object Percentage
		{
			get;set;
		}
		public object Percentagenumberformat
		{
			get;set;
		}
		public object Translaterate
		{
			get;set;
		}
		public object Translateratenumberformat
		{
			get;set;
		}
		public object Beforeiswd
		{
			get;set;
		}
		public object Hdcosting
		{
			get;set;
		}
		public object Hdmngcargospace
		{
			get;set;
		}
		public object Checkserialrelationstate
		{
			get;set;
		}
		public object Inicosting
		{
			get;set;
		}
		public object Ifdocacelvaliddate
		{
			get;set;
		}
		public object Flag
		{
			get;set;
		}
		public object Tag
		{
			get;set;
		}
		public object Strstocklist
		{
			get;set;
		}
		/// <summary>
		/// Sale, Buy, Stock, Selfmade, Arap, Account, Repair and Other are eight plain object slots
		/// with no link to the bill members below.
		/// </summary>
		public object Sale
		{
			get;set;
		}
		public object Buy
		{
			get;set;
		}
		public object Stock
		{
			get;set;
		}
		public object Selfmade
		{
			get;set;
		}
		public object Arap
		{
			get;set;
		}
		public object Account
		{
			get;set;
		}
		public object Repair
		{
			get;set;
		}
		public object Other
		{
			get;set;
		}
		public object Password
		{
			get;set;
		}
		public object Delptypecare
		{
			get;set;
		}
		public object Ptypepricelistused
		{
			get;set;
		}
		public object Ptypepricetrackused
		{
			get;set;
		}
		public object Ptypeinstypeused
		{
			get;set;
		}
		public object Ptypeencodingused
		{
			get;set;
		}
		public object Delbtypecare
		{
			get;set;
		}
		public object Btypepricetrackused
		{
			get;set;
		}
		public object Btypecreditused
		{
			get;set;
		}
		public object Btypeassistused
		{
			get;set;
		}
		public object Btypeencodingused
		{
			get;set;
		}
		public object Salegrid
		{
			get;set;
		}
		public object Buygrid
		{
			get;set;
		}
		public object Buypricetrack
		{
			get;set;
		}
		public object Buybtypeflag
		{
			get;set;
		}
		public object Salebtypeflag
		{
			get;set;
		}
		public object Buyorderpricetrack
		{
			get;set;
		}
		public object Buypricetrackfield
		{
			get;set;
		}
		/// <summary>
		/// Each bill member from here on is its own object value; the buy and sale groups share no
		/// storage.
		/// </summary>
		public object Buyorderbill
		{
			get;set;
		}
		public object Buybill
		{
			get;set;
		}
		public object Buybackbill
		{
			get;set;
		}
		public object Buygoodsexchangebill
		{
			get;set;
		}
		public object Recentlypricetrack
		{
			get;set;
		}
		public object Buystypepricetrack
		{
			get;set;
		}
		public object Buystyperecpricetrack
		{
			get;set;
		}
		public object Saleorderpricetrack
		{
			get;set;
		}
		public object Salepricetrackfield
		{
			get;set;
		}
		public object Saleorderbill
		{
			get;set;
		}
		public object Retailbackbill
		{
			get;set;
		}
		public object Salebill
		{
			get;set;
		}
		public object Combinationorderbill
		{
			get;set;
		}
		public object Combinationsalebill
		{
			get;set;
		}
		public object Combinationsalebackbill
		{
			get;set;
		}
		public object Retailbill
		{
			get;set;
		}
		public object Salebackbill
		{
			get;set;
		}
		public object Salegoodsexchangebills
		{
			get;set;
		}
		public object Salerecentlypricetrack
		{
			get;set;
		}
		public object Salestypepricetrack
		{
			get;set;
		}
		public object Salestyperecpricetrack
		{
			get;set;
		}
		public object Salepricetrack
		{
			get;set;
		}
		public object Fullprintpassword
		{
			get;set;
		}
		/// <summary>
		/// Addstate, Savestate, Passstate, Savealert and Passalert are five independent objects;
		/// none is set when another changes.
		/// </summary>
		public object Addstate
		{
			get;set;
		}
		public object Savestate
		{
			get;set;
		}
		public object Passstate
		{
			get;set;
		}
		public object Savealert
		{
			get;set;
		}
		public object Passalert
		{
			get;set;
		}
		public object Printnum
		{
			get;set;
		}
		public object Syscid
		{
			get;set;
		}
		public object Syscfullname
		{
			get;set;
		}
		/// <summary>
		/// SysStartdate and FrozenDate are strings, so any date text passes unparsed and no order
		/// between the two is checked.
		/// </summary>
		public string SysStartdate
		{
			get;set;
		}
		/// <summary>
		/// bool despite the lowercase start of its name; a new instance holds false.
		/// </summary>
		public bool ifStype
		{
			get;set;
		}
		public string FrozenDate
		{
			get;set;
		}
		/// <summary>
		/// bool defaulting to false, so this setting is off until assigned.
		/// </summary>
		public bool NotPriceTrackUnderPassWritePriceTrack
		{
			get;set;
		}
	}
}
