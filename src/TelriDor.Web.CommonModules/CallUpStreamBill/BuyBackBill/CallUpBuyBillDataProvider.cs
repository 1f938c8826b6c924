/*
 * Loads a purchase bill so it can be called up into a new bill: the header row comes from
 * Bill_BuyIndex through indexSql and the lines come from the stored procedure
 * Gp_LoadUpBill_BuyBillDetail. Result opens one database context and reads the header first,
 * because the warehouse fallback, the user-defined header query and the returned object all depend
 * on it. Each line is then given its user-defined values, auxiliary units and partner product
 * code, its own identity is cleared, and the list is attached to the header. The DTO classes carry
 * header and line data, and CallUpBuyBillDataProvider_WithSql holds a line-level select.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.BuyModules;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.CallUpStreamBill.BuyBackBill
{
    [IocServiceNamed("CALL___BUY_VCHTYPE")]
    public class CallUpBuyBillDataProvider : CallUpStreamBaseBillDataProvider<CallUpSourceBillInput>, ICallUpStreamBillDataProvider
    {
        /// <summary>
        /// All input is passed to the base class; queryParams, used throughout, is inherited rather
        /// than declared here.
        /// </summary>
        public CallUpBuyBillDataProvider(CallUpSourceBillInput input) : base(input)
        {
        }

        /// <summary>
        /// This is the header query. KInID and the stock name are aliased koutid and koutfullname
        /// so they fill KOutId and KOutFullname. The LEFT JOINs keep the bill row even when the
        /// partner, stock or currency record is missing, and only that name comes back null. EId,
        /// DId and SID are not selected by this text.
        /// </summary>
        const string indexSql =
        @"
                                                SELECT	idx.DealBID
		                                                ,db.FullName AS dealbname
		                                                ,idx.bid
		                                                ,b.FullName AS bfullname
		                                                ,idx.KInID AS koutid
		                                                ,stock.FullName AS koutfullname
		                                                ,idx.BillType
		                                                ,idx.Rate
		                                                ,cry.FullName AS cfullname
                                                        ,idx.CID
                                                        ,idx.billnumberid
                                                FROM dbo.Bill_BuyIndex idx
                                                LEFT JOIN dbo.Bas_BType  b ON b.BID=idx.BID
                                                LEFT JOIN dbo.Bas_BType  db ON db.BID=idx.DealBID
                                                LEFT JOIN dbo.Bas_Stock stock ON idx.KInID=stock.KID
                                                LEFT JOIN dbo.Ac_Currency cry ON cry.CID=idx.CID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ";
        /// <summary>
        /// Builds the call-up result for the requested bill and the selected lines. Everything runs
        /// inside one context that is created from the factory and disposed when the method
        /// returns, including the per-line code lookups.
        /// </summary>
        public override ICallUpStreamDto Result()
        {
            using (var dbContext = IocInstance
                   .Resolve<IDbContextFactory>("")
                   .Create())
            {
                // A bill with no header row still produces a result. The empty DTO has zero ids,
                // so the warehouse falls back to 0 and the user-defined queries run with zero
                // keys.
                CallUpBuyBillIndexDto callUppCallUpBuyBillIndexDto = this.LoadUpIndex(dbContext) ?? new CallUpBuyBillIndexDto();
                // A positive KId from the request wins; otherwise the header warehouse is used.
                // For example, KId 0 with KOutId 5 gives kid 5, while KId 3 gives 3 whatever the
                // header says.
                int kid = queryParams.KId > 0 ? queryParams.KId : callUppCallUpBuyBillIndexDto.KOutId;
                // The selected line ids go to the procedure as one comma-separated string, so 12,
                // 15 and 20 become "12,15,20". An empty selection gives an empty string.
                string ids = string.Join(",", queryParams.Ids);
                var sqlParameters = new SqlDbParameters();
                // The procedure is keyed by SourceBillType, while LoadUpIndex uses BillType; these
                // are separate request values.
                sqlParameters.Add("@billtype", queryParams.SourceBillType);
                sqlParameters.Add("@ids", ids);
                sqlParameters.Add("@kid", kid);
                sqlParameters.Add("@OperatorID", SessionManager.EID);
                sqlParameters.Add("@DealBID", queryParams.DealBId);
                // Each procedure row maps onto CallUpBuyBillDetailsDto. ToList makes the later
                // passes change the same objects that are finally returned.
                var ret = dbContext.Query<CallUpBuyBillDetailsDto>
                    ("Gp_LoadUpBill_BuyBillDetail",sqlParameters, commandType: CommandType.StoredProcedure).ToList();
                // The product ids of the loaded lines are gathered here so the auxiliary-unit
                // lookup below runs once instead of once per line.
                var idList = new List<long>();
                ret.ForEach(item =>
                {
                    idList.AddIfNotContains(item.PID);
                });

                // One provider instance serves both the header binding and the details lookup
                // below.
                var billUserDefineQuery = new QueryBillUserDefineDataProvider();
                var selectorQueryParam = new QueryBillSelectorIndexDto();
                // The selector is filled from the header, not the request, so KId here is the
                // header's KOutId even when kid above came from the request.
                selectorQueryParam.BId = callUppCallUpBuyBillIndexDto.BID;
                selectorQueryParam.BillNumberId = callUppCallUpBuyBillIndexDto.BillNumberId;
                selectorQueryParam.BillType = callUppCallUpBuyBillIndexDto.BillType;
                selectorQueryParam.DealBId = callUppCallUpBuyBillIndexDto.DealBID;
                selectorQueryParam.DId = callUppCallUpBuyBillIndexDto.DId;
                selectorQueryParam.EId = callUppCallUpBuyBillIndexDto.EId;
                selectorQueryParam.KId = callUppCallUpBuyBillIndexDto.KOutId;

                // The header DTO itself is passed in with the selector, and it is the same object
                // returned at the end.
                billUserDefineQuery.UserDefineIndexDataBind(selectorQueryParam, callUppCallUpBuyBillIndexDto);

                var detailsUserDefineQuery = new QueryBillUserDefineDetailsDto();
                // Detail values are requested by the selected line ids with BillNumberId left at
                // 0, rather than by one bill number.
                detailsUserDefineQuery.BillNumberId = 0;
                detailsUserDefineQuery.BillType = callUppCallUpBuyBillIndexDto.BillType;
                detailsUserDefineQuery.Ids = queryParams.Ids;

                //给明细赋值自定义
                var getDetails = billUserDefineQuery.GetDetailsData(detailsUserDefineQuery);

                // The result is a dictionary keyed by PID. Products without an entry are left
                // without auxiliary units in the loop.
                var assistant = CallUpStreamBillHelper.GetPtypeAuxiliaryUnits(dbContext, idList);

                ret.ForEach(item =>
                {
                    // User-defined line values are matched on each line's OldBillNumberId and
                    // OldBillId, which identify the line in the source bill.
                    SetUserDefineDetailsDataBinder(getDetails, item, item.OldBillNumberId, item.OldBillId);
                    var singleUnits = new List<Assistant>();
                    // When the product has auxiliary units, the full list is stored and a unit
                    // text is derived from the quantity. A null Qty is treated as 0.
                    if (assistant.TryGetValue(item.PID, out singleUnits))
                    {
                        item.CustomAssistantUnits = singleUnits;
                        item.CustomAssistantUnit = singleUnits.ConvertAssistant(item.Qty??0);
                    }
                    // The line's own BillNumberID and ID are reset so it no longer carries the
                    // source bill's identity. The link back is kept in OldBillNumberId and
                    // OldBillId.
                    item.BillNumberID = -1;
                    item.ID = 0;
                    // This looks up the product code that this partner uses, keyed by the
                    // request's DealBId and the line's PID, at the cost of one query per line.
                    var sql = "select _id,pbusercode from dbo.Bas_PType_PBUsercode where bid = @bid and pid = @pid ";

                    var myparams = new SqlDbParameters();
                    myparams.Add("@bid",queryParams.DealBId);
                    myparams.Add("@pid", item.PID);
                    var Dt = dbContext.Select(sql,myparams);
                    // Only a single match is copied. Zero or several rows leave PBUsercode and
                    // PBUsercodeID as the procedure returned them.
                    if (Dt.Count == 1)
                    {
                        // Columns are read by the names in the select: pbusercode as a string and
                        // _id as an int.
                        item.PBUsercode = Dt[0].GetValue<string>("pbusercode");
                        item.PBUsercodeID = Dt[0].GetValue<int>("_id");
                    }
                });
                // The lines are attached to the header and returned. When there was no header row,
                // this is the empty default carrying only the lines.
                callUppCallUpBuyBillIndexDto.Details = ret;
                return callUppCallUpBuyBillIndexDto;

            }
        }
        /// <summary>
        /// Returns the first header row for the request's BillType and BillNumberId, or null when
        /// there is none; Result then supplies the empty default.
        /// </summary>
        private CallUpBuyBillIndexDto LoadUpIndex(IDbContext dbContext)
        {
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@billtype", queryParams.BillType);
            sqlParameters.Add("@billnumberid", queryParams.BillNumberId);
            var todo = dbContext.Query<CallUpBuyBillIndexDto>(indexSql, sqlParameters).FirstOrDefault();
            return todo;
        }

    }

    internal class CallUpBuyBillDataProvider_WithSql
    {
        /// <summary>
        /// Selects buy-bill lines with their header, product and unit data. The columns id and
        /// billnumberid are aliased oldbillid and oldbillnumberid to match the line DTO. Unit names
        /// come from three joins on Bas_PType_Unit and the unit code from F_Get_PtypeEntryCode. The
        /// partner code joins on the header's DealBID, and one character in item names is replaced
        /// by '/'. The INNER JOIN drops lines without a header row. As written, the text has no
        /// WHERE clause, so it returns every such line.
        /// </summary>
        internal const string Sql =
            @"
SELECT
          a.billnumberid as oldbillnumberid
          ,a.pid
          ,a.remarks
          ,a.teamno
          ,a.id as oldbillid
          ,a.orderbillnumberid
          ,a.orderbillid
          ,a.orderbilltype
          ,a.inputcostprice
          ,a.goodscostorder
          ,a.backqty
          ,a.backfloatqty
          ,a.goodsnumber
          ,a.producedate
          ,a.validdate
          ,a.inicompleteqty
          ,a.inicompletetotal
          ,a.inincompletetotal
          ,a.completeqty
          ,a.completetotal
          ,a.ncompletetotal
          ,a.goodscostprice
          ,a.isinputcostprice
          ,a.kid
          ,a.sid
          ,a.frombillnumberid
          ,a.frombillid
          ,a.frombilltype
          ,a.sharefee
          ,a.uid
          ,a.qty
          ,a.price
          ,a.nprice
          ,a.total
          ,a.ntotal
          ,a.discount
          ,a.discountprice
          ,a.ndiscountprice
          ,a.discounttotal
          ,a.ndiscounttotal
          ,a.tax
          ,a.taxprice
          ,a.ntaxprice
          ,a.taxtotal
          ,a.ntaxtotal
          ,a.taxmoney
          ,a.ntaxmoney
          ,a.muid
          ,a.isbaseunitid
          ,a.mqty
          ,a.munitrate
          ,a.munitmsg
          ,a.mprice
          ,a.nmprice
          ,a.mdiscountprice
          ,a.nmdiscountprice
          ,a.mtaxprice
          ,a.nmtaxprice
          ,a.floatuid
          ,a.floatunitrate
          ,a.floatunitmsg
          ,a.floatqty
          ,a.cargoid
          ,a.itemid
          ,a.invoiceqty
          ,a.invoicemoney
          ,a.ninvoicemoney
          ,a.isgift
          ,a.showorder
          ,a.inflowqty
          ,a.infactqty
          ,a.draft
          ,a.isini
          ,a.redword
          ,a.pricesource
          ,a.askbillnumberid
          ,a.askbillid
          ,a.lendbillnumberid
          ,a.lendbillid
          ,a.billtype
          ,a.isservice
            ,pt.usercode
			,pt.fullname
            ,pt.IfSerial
            ,pt.IfUseGoodsNum
            ,pt.CostingMethod --用于按商品设置成本时，弹出批次判断
		    ,bpuf.FullName AS floatunit   --浮动单位
		    ,dbo.F_Get_PtypeEntryCode(a.PID,a.MUID) AS munitcode  --单位编码
		    ,bpu.FullName as unit  --基本单位
		    ,bpum.FullName as munit --大单位
            ,bpp.PBUsercode AS customercode	--多编码
            ,REPLACE(bpi.FullName,'я','/')  AS itemname      --自由项
FROM Bill_BuyBill a
INNER JOIN   Bill_BuyIndex  bi ON a.billnumberid = bi.billnumberid
LEFT JOIN Bas_Ptype pt ON a.pid=pt.pid
LEFT JOIN dbo.Bas_PType_Unit bpu ON bpu.UID=a.UID  --基本单位
LEFT JOIN dbo.Bas_PType_Unit bpuf ON bpuf.UID=a.FloatUID   --浮动单位
LEFT JOIN dbo.Bas_PType_Unit bpum ON bpum.UID=a.MUID   --大单位（库存单位、销售单位、采购单位）
LEFT JOIN dbo.Bas_PType_PBUsercode bpp ON  bpp.PID=a.PID AND  bpp.BID=bi.DealBID
LEFT JOIN dbo.Bas_PType_Item bpi ON bpi.ItemID=a.ItemID
";
    }
    /// <summary>
    /// 获取上游表单
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CallUpBuyBillIndexDto : ICallUpStreamDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 关联Id
        /// </summary> 
        public long BillNumberId { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 出库仓库
        /// </summary>
        public int KOutId { get; set; }
        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KOutFullname { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 币种名称
        /// </summary>
        public string CFullname { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 销售人员
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 获取明细数据
        /// </summary>
        public List<CallUpBuyBillDetailsDto> Details { get; set; }
        /// <summary>
        /// 业务人员
        /// </summary>
        public int EId { get; set; }
        /// <summary>
        /// 业务人员名称
        /// </summary>
        public string EFullname { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DId { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullname { get; set; }

        /// <summary>自定义栏目1</summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>自定义栏目2</summary>
        public string BillDIY_Ud2 { get; set; }
        /// <summary>自定义栏目3</summary>
        public string BillDIY_Ud3 { get; set; }
        /// <summary>自定义栏目4</summary>
        public string BillDIY_Ud4 { get; set; }
        /// <summary>自定义栏目5</summary>
        public string BillDIY_Ud5 { get; set; }
        /// <summary>自定义栏目6</summary>
        public string BillDIY_Ud6 { get; set; }
        /// <summary>自定义栏目7</summary>
        public string BillDIY_Ud7 { get; set; }
        /// <summary>自定义栏目8</summary>
        public string BillDIY_Ud8 { get; set; }
        /// <summary>自定义栏目9</summary>
        public string BillDIY_Ud9 { get; set; }
        /// <summary>自定义栏目10</summary>
        public string BillDIY_Ud10 { get; set; }
        /// <summary>自定义栏目11</summary>
        public string BillDIY_Ud11 { get; set; }
        /// <summary>自定义栏目12</summary>
        public string BillDIY_Ud12 { get; set; }
        /// <summary>自定义栏目13</summary>
        public string BillDIY_Ud13 { get; set; }
        /// <summary>自定义栏目14</summary>
        public string BillDIY_Ud14 { get; set; }
        /// <summary>自定义栏目15</summary>
        public string BillDIY_Ud15 { get; set; }
        /// <summary>自定义栏目16</summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>自定义栏目17</summary>
        public decimal? BillDIY_Ud17 { get; set; }
        /// <summary>自定义栏目18</summary>
        public decimal? BillDIY_Ud18 { get; set; }
        /// <summary>自定义栏目19</summary>
        public decimal? BillDIY_Ud19 { get; set; }
        /// <summary>自定义栏目20</summary>
        public decimal? BillDIY_Ud20 { get; set; }
        /// <summary>自定义栏目21</summary>
        public decimal? BillDIY_Ud21 { get; set; }
        /// <summary>自定义栏目22</summary>
        public decimal? BillDIY_Ud22 { get; set; }
        /// <summary>自定义栏目23</summary>
        public decimal? BillDIY_Ud23 { get; set; }
        /// <summary>自定义栏目24</summary>
        public decimal? BillDIY_Ud24 { get; set; }
        /// <summary>自定义栏目25</summary>
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>自定义栏目26</summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>自定义栏目27</summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>自定义栏目28</summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>自定义栏目29</summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>自定义栏目30</summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>自定义栏目31</summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// These are the string counterparts of the int? fields BillDIY_Ud26 to BillDIY_Ud31,
        /// paired by number suffix. indexSql does not select any of them.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>自定义栏目32</summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>自定义栏目33</summary>
        public string BillDisplay_Ud33 { get; set; }
        /// <summary>自定义栏目34</summary>
        public string BillDisplay_Ud34 { get; set; }
        /// <summary>自定义栏目35</summary>
        public string BillDisplay_Ud35 { get; set; }
        /// <summary>自定义栏目36</summary>
        public string BillDisplay_Ud36 { get; set; }
        /// <summary>自定义栏目37</summary>
        public string BillDisplay_Ud37 { get; set; }
        /// <summary>自定义栏目38</summary>
        public string BillDisplay_Ud38 { get; set; }
        /// <summary>自定义栏目39</summary>
        public string BillDisplay_Ud39 { get; set; }
        /// <summary>自定义栏目40</summary>
        public string BillDisplay_Ud40 { get; set; }
        /// <summary>自定义栏目41</summary>
        public string BillDisplay_Ud41 { get; set; }
        /// <summary>自定义栏目42</summary>
        public string BillDisplay_Ud42 { get; set; }
        /// <summary>自定义栏目43</summary>
        public string BillDisplay_Ud43 { get; set; }
        /// <summary>自定义栏目44</summary>
        public string BillDisplay_Ud44 { get; set; }
        /// <summary>自定义栏目45</summary>
        public string BillDisplay_Ud45 { get; set; }
        /// <summary>自定义栏目46</summary>
        public string BillDisplay_Ud46 { get; set; }
        /// <summary>自定义栏目47</summary>
        public string BillDisplay_Ud47 { get; set; }
        /// <summary>自定义栏目48</summary>
        public string BillDisplay_Ud48 { get; set; }
        /// <summary>自定义栏目49</summary>
        public string BillDisplay_Ud49 { get; set; }
        /// <summary>自定义栏目50</summary>
        public string BillDisplay_Ud50 { get; set; }
    }

    /// <summary>
    /// 获取上游表单
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CallUpBuyBillDetailsDto : BuyModules_DetailsBaseModel, ICallUpStreamDetailsDto
    {
        /// <summary>赠品</summary>
        public int IsGift { set; get; }
        /// <summary>编号</summary>
        public string GoodsNumber { set; get; }
        /// <summary>生产日期</summary>
        public string ProduceDate { set; get; }
        /// <summary>有效日期</summary>
        public string ValidDate { set; get; }
        /// <summary>商品成本价</summary>
        public decimal GoodsCostPrice { set; get; }
        /// <summary>商品剩余数量</summary>
        public decimal RemainQty { set; get; }
        /// <summary>商品剩余浮动数量</summary>
        public decimal RemainFloatQty { set; get; }
        /// <summary>原调入明细ID</summary>
        public int OldBillId { set; get; }
        /// <summary>原调入单ID</summary>
        public long OldBillNumberId { set; get; }
        /// <summary>原单据类型</summary>
        public int OldBillType { set; get; }
        /// <summary>备注1</summary>
        public string Remarks1 { set; get; }
        /// <summary>备注2</summary>
        public string Remarks2 { set; get; }
        /// <summary>序列号</summary>
        public string Serial
        {
            get; set;
        }
        /// <summary>虚拟库存数量</summary>
        public decimal VirtualStockQty { set; get; }
        /// <summary>自定义多辅助单位</summary>
        public string CustomAssistantUnit { set; get; }
        /// <summary>自定义多辅助单位</summary>
        public IList<Assistant> CustomAssistantUnits { set; get; }
    }
}
