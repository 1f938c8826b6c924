/*
 * Carries the header of a retail bill being called up into a new bill, with its lines in Details.
 * It implements ICallUpStreamDto, the same contract as the purchase call-up header. It matches
 * that class field for field, except that the warehouse is held in KInId and KInFullname and the
 * lines are CallUpRetailBillDetailsDto. The user-defined columns follow a fixed type pattern by
 * number. Columns 1 to 15 are strings, 16 to 25 nullable decimals, 26 to 31 nullable ints with
 * string Fullname companions, 32 a string, and 33 to 50 string display columns.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.CallUpStreamBill.RetailBill
{
    /// <summary>
    /// 获取上游表单
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CallUpRetailBillIndexDto : ICallUpStreamDto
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
        public int KInId { get; set; }
        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KInFullname { get; set; }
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
        public List<CallUpRetailBillDetailsDto> Details { get; set; }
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
        /// Holds the text that goes with BillDIY_Ud26, matched by number suffix. The int? column
        /// and this string are independent properties, so either can be null without the other.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// Text companion of BillDIY_Ud27, paired by the same suffix rule.
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// Text companion of BillDIY_Ud28, paired by the same suffix rule.
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// Text companion of BillDIY_Ud29, paired by the same suffix rule.
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// Text companion of BillDIY_Ud30, paired by the same suffix rule.
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// Text companion of BillDIY_Ud31, paired by the same suffix rule.
        /// </summary>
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
}
