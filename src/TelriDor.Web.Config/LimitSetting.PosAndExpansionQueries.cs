/*
 * Exposes operator permission switches as read-only static bool properties. Each one covers a
 * single action or field: retail returns and member cards, visibility of extended product and
 * trading-unit fields, search fields per record kind, data import, workbench queries, stock
 * checks, brands and contracts. Every getter passes one OperatorLimit constant to the class's
 * static GetValue and returns that bool unchanged. The code keeps no field, copy or logic of its
 * own, so each read calls GetValue again. No property reads another and none needs calls in any
 * order. Most getters read a key with their own name; the few that read a differently named key
 * are marked where they occur.
 */
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        /// <summary>
        /// 零售全单退货
        /// </summary>
        public static bool LIMIT_POS_ALLBILLRETURN
        {
            // Returns GetValue's flag for the whole-bill return key as it comes. It is not
            // combined with the partial or no-receipt return flags below, so each return mode is
            // granted and checked on its own.
            get { return GetValue(OperatorLimit.LIMIT_POS_ALLBILLRETURN); }
        }

        /// <summary>
        /// 零售部分退货
        /// </summary>
        public static bool LIMIT_POS_PARTBILLRETURN
        {
            // A caller that checks only this flag allows partial returns whatever the whole-bill
            // flag says, because the getter reads nothing but its own key.
            get { return GetValue(OperatorLimit.LIMIT_POS_PARTBILLRETURN); }
        }

        /// <summary>
        /// 零售无小票退货
        /// </summary>
        public static bool LIMIT_POS_UNBILLRETURN
        {
            // No-receipt returns read a third key. Nothing here requires the whole-bill or partial
            // flag to be set for this one to return true.
            get { return GetValue(OperatorLimit.LIMIT_POS_UNBILLRETURN); }
        }

        /// <summary>
        /// 新增vip
        /// </summary>
        public static bool LIMIT_POS_MAKEVIPCARD
        {
            // Gates creating a member card. The two recharge flags that follow read their own keys
            // and do not depend on this one.
            get { return GetValue(OperatorLimit.LIMIT_POS_MAKEVIPCARD); }
        }

        /// <summary>
        /// vip储值
        /// </summary>
        public static bool LIMIT_POS_VIPRECHARGE
        {
            // Recharge and recharge approval are two separate keys. This getter reads only the
            // recharge key.
            get { return GetValue(OperatorLimit.LIMIT_POS_VIPRECHARGE); }
        }

        /// <summary>
        /// VIP储值审核
        /// </summary>
        public static bool LIMIT_POS_VIPRECHARGEBILLPASS
        {
            // The approval flag is not ANDed with LIMIT_POS_VIPRECHARGE. An operator can therefore
            // show approval without recharge, or the reverse, exactly as GetValue reports each
            // key.
            get { return GetValue(OperatorLimit.LIMIT_POS_VIPRECHARGEBILLPASS); }
        }

        /// <summary>
        /// 全场合同发起
        /// </summary>
        public static bool LIMIT_POS_ALLOTAPPLY_OPERATE
        {
            // Starting and approving a POS-side contract are two keys. The LIMIT_ALLOTAPPLY_BILL
            // group at the end of the class uses different constants, so granting one set leaves
            // the other as it was.
            get { return GetValue(OperatorLimit.LIMIT_POS_ALLOTAPPLY_OPERATE); }
        }
        /// <summary>
        /// 全场合同审核
        /// </summary>
        public static bool LIMIT_POS_ALLOTAPPLY_APPROVE
        {
            // Reads LIMIT_POS_ALLOTAPPLY_APPROVE only. Holding the operate flag above does not
            // make this one true.
            get { return GetValue(OperatorLimit.LIMIT_POS_ALLOTAPPLY_APPROVE); }
        }

        /// <summary>
        /// 购进-扩展项/商品 进项税率
        /// </summary>
        public static bool LIMIT_EXPANSION_PTYPE_BUYTAXRATE
        {
            // The LIMIT_EXPANSION_ flags each gate a single field under the purchase extension.
            // Two product tax-rate keys come first; the trading-unit fields follow.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_PTYPE_BUYTAXRATE); }
        }

        /// <summary>
        /// 购进-扩展项/商品 销项税率
        /// </summary>
        public static bool LIMIT_EXPANSION_PTYPE_SALETAXRATE
        {
            // The output tax rate has its own key, separate from the input tax rate above; setting
            // one leaves the other as GetValue reports it.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_PTYPE_SALETAXRATE); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-电话1
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_TELEPHPONE1
        {
            // The three phone fields map one-to-one onto three keys. Property and key share the
            // exact spelling TELEPHPONE, so any search for the key must use that text.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_TELEPHPONE1); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-电话2
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_TELEPHPONE2
        {
            // Second phone field. It follows the same one-to-one mapping as the first and third.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_TELEPHPONE2); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-电话3
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_TELEPHPONE3
        {
            // Third phone field. It reads its own key with no reference to phones 1 or 2.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_TELEPHPONE3); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-地址
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_ADDRESS
        {
            // Gates the address field in the extension. The wholesale search flag for address,
            // LIMIT_BTYPE_TELANDADDRESS_QUERY further down, reads a separate key, so seeing the
            // field and searching by it are granted apart.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_ADDRESS); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-邮政编码
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_ZIPCODE
        {
            // The zip code field flag. Its search counterpart is LIMIT_BTYPE_POSTCODE_QUERY, which
            // is a different key.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_ZIPCODE); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-网址
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_WEBSITE
        {
            // The website field flag, separate from the LIMIT_BTYPE_WWW_QUERY search key.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_WEBSITE); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-电子邮件
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_EMAIL
        {
            // The email field flag, separate from the LIMIT_BTYPE_EMAIL_QUERY search key.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_EMAIL); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-传真
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_FAX
        {
            // The fax field flag. It is independent of the LIMIT_BTYPE_FAX_QUERY search key below.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_FAX); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-区域
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_AREA
        {
            // The area field flag. The matching search key is LIMIT_BTYPE_AREATYPENAME_QUERY,
            // which uses a different name.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_AREA); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-税号
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_TARIFF
        {
            // The tax number field flag. It pairs by meaning with LIMIT_BTYPE_TAXNUMBER_QUERY, but
            // the two keys are read independently.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_TARIFF); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-账户名称
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_ACCOUNTNAME
        {
            // The bank details split into three keys: account name here, opening bank, then
            // account number. Each is granted on its own.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_ACCOUNTNAME); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-开户银行
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_OPENBANK
        {
            // The opening bank field, second of the three bank keys.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_OPENBANK); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-账号
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_ACCOUNTID
        {
            // The account number field, the last of the three bank keys.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_ACCOUNTID); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-联系人1
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_LINKMAN1
        {
            // Each contact has three keys: name, landline and mobile. That gives six contact flags
            // in this group, none of which implies another.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_LINKMAN1); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-联系人1电话
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_LINK1TELPHONE
        {
            // Contact 1's landline. Granting the contact 1 name above does not set it.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_LINK1TELPHONE); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-联系人1手机
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_LINK1MOBYPHONE
        {
            // Contact 1's mobile. The key spells it MOBYPHONE and the property keeps that
            // spelling.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_LINK1MOBYPHONE); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-联系人2
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_LINKMAN2
        {
            // Contact 2's name. It starts the second set of three contact keys.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_LINKMAN2); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-联系人2电话
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_LINK2TELPHONE
        {
            // Contact 2's landline. It reads its own key only.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_LINK2TELPHONE); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-联系人2手机
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_LINK2MOBYPHONE
        {
            // Contact 2's mobile. Like contact 1's, the key is spelled MOBYPHONE.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_LINK2MOBYPHONE); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-助记码
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_PYCODE
        {
            // The mnemonic code field flag. Each record kind's search group below has its own
            // PYCODE key as well.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_PYCODE); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-备注
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_COMMENT
        {
            // The comment field flag. It is distinct from every LIMIT_*_COMMENT_QUERY search key.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_COMMENT); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-应收额度
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_ARLIMIT
        {
            // Receivable and payable limits are separate keys. This getter reads only the
            // receivable one.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_ARLIMIT); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-应付额度
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_APLIMIT
        {
            // The payable limit flag, independent of the receivable limit above.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_APLIMIT); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-销售折扣
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_SALEDISCOUNT
        {
            // Sales discount and purchase discount are two keys. This one reads only the sales
            // discount.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_SALEDISCOUNT); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-购进折扣
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_BUYDISCOUNT
        {
            // The purchase discount field flag, paired with the sales discount above.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_BUYDISCOUNT); }
        }

        /// <summary>
        /// 购进-扩展项/往来单位-类型(查看类型，修改权限登录即拥有，不给权限)
        /// </summary>
        public static bool LIMIT_EXPANSION_DENOMINATED_ETYPEID
        {
            // The getter does not tell viewing from changing the type. It returns the single flag
            // GetValue gives for LIMIT_EXPANSION_DENOMINATED_ETYPEID.
            get { return GetValue(OperatorLimit.LIMIT_EXPANSION_DENOMINATED_ETYPEID); }
        }

        /// <summary>
        /// 批发搜索-电话1
        /// </summary>
        public static bool LIMIT_BTYPE_TEL1_QUERY
        {
            // The LIMIT_BTYPE_*_QUERY group gates searching wholesale trading units by one field
            // each. The fields mostly mirror the extension group above but use their own keys, so
            // being allowed to see a field does not allow searching by it.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_TEL1_QUERY); }
        }

        /// <summary>
        /// 批发搜索-电话2
        /// </summary>
        public static bool LIMIT_BTYPE_TEL2_QUERY
        {
            // Second phone search key. It is independent of phones 1 and 3.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_TEL2_QUERY); }
        }

        /// <summary>
        /// 批发搜索-电话3
        /// </summary>
        public static bool LIMIT_BTYPE_TEL3_QUERY
        {
            // Third phone search key, read on its own.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_TEL3_QUERY); }
        }

        /// <summary>
        /// 批发搜索-地址
        /// </summary>
        public static bool LIMIT_BTYPE_TELANDADDRESS_QUERY
        {
            // The address search key is named TELANDADDRESS, and the property keeps that name; the
            // code reads it as one flag with no separate phone part.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_TELANDADDRESS_QUERY); }
        }

        /// <summary>
        /// 批发搜索-邮政编码
        /// </summary>
        public static bool LIMIT_BTYPE_POSTCODE_QUERY
        {
            // Postcode search. It corresponds to the ZIPCODE extension key but reads a different
            // constant.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_POSTCODE_QUERY); }
        }

        /// <summary>
        /// 批发搜索-网址
        /// </summary>
        public static bool LIMIT_BTYPE_WWW_QUERY
        {
            // Website search reads LIMIT_BTYPE_WWW_QUERY.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_WWW_QUERY); }
        }

        /// <summary>
        /// 批发搜索-电子邮件
        /// </summary>
        public static bool LIMIT_BTYPE_EMAIL_QUERY
        {
            // Email search flag.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_EMAIL_QUERY); }
        }

        /// <summary>
        /// 批发搜索-传真
        /// </summary>
        public static bool LIMIT_BTYPE_FAX_QUERY
        {
            // Fax search flag.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_FAX_QUERY); }
        }

        /// <summary>
        /// 批发搜索-区域
        /// </summary>
        public static bool LIMIT_BTYPE_AREATYPENAME_QUERY
        {
            // Area search reads the AREATYPENAME key. Property and key use the same name.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_AREATYPENAME_QUERY); }
        }

        /// <summary>
        /// 批发搜索-税号
        /// </summary>
        public static bool LIMIT_BTYPE_TAXNUMBER_QUERY
        {
            // Tax number search flag.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_TAXNUMBER_QUERY); }
        }

        /// <summary>
        /// 批发搜索-银行账号
        /// </summary>
        public static bool LIMIT_BTYPE_BANK_QUERY
        {
            // The bank search side also has three keys: account number here, bank name, and
            // account. They are checked independently.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BANK_QUERY); }
        }

        /// <summary>
        /// 批发搜索-开户银行
        /// </summary>
        public static bool LIMIT_BTYPE_BANKNAME_QUERY
        {
            // Bank name search, the second bank search key.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BANKNAME_QUERY); }
        }

        /// <summary>
        /// 批发搜索-银行账户
        /// </summary>
        public static bool LIMIT_BTYPE_BANKANDACOUNT_QUERY
        {
            // The account search key is spelled BANKANDACOUNT in both the property and the
            // constant.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_BANKANDACOUNT_QUERY); }
        }

        /// <summary>
        /// 批发搜索-联系人1
        /// </summary>
        public static bool LIMIT_BTYPE_LINKMAN1_QUERY
        {
            // The six contact search keys follow the same name/landline/mobile split as the
            // extension contacts.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_LINKMAN1_QUERY); }
        }

        /// <summary>
        /// 批发搜索-联系人1电话
        /// </summary>
        public static bool LIMIT_BTYPE_LINKTEL1_QUERY
        {
            // Contact 1 landline search uses the LINKTEL1 key.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_LINKTEL1_QUERY); }
        }

        /// <summary>
        /// 批发搜索-联系人1手机
        /// </summary>
        public static bool LIMIT_BTYPE_LINKMOBILE1_QUERY
        {
            // Contact 1 mobile search uses the LINKMOBILE1 key.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_LINKMOBILE1_QUERY); }
        }

        /// <summary>
        /// 批发搜索-联系人2
        /// </summary>
        public static bool LIMIT_BTYPE_LINKMAN2_QUERY
        {
            // Contact 2 name search.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_LINKMAN2_QUERY); }
        }

        /// <summary>
        /// 批发搜索-联系人2电话
        /// </summary>
        public static bool LIMIT_BTYPE_LINKTEL2_QUERY
        {
            // Contact 2 landline search.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_LINKTEL2_QUERY); }
        }

        /// <summary>
        /// 批发搜索-联系人2手机
        /// </summary>
        public static bool LIMIT_BTYPE_LINKMOBILE2_QUERY
        {
            // Contact 2 mobile search.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_LINKMOBILE2_QUERY); }
        }

        /// <summary>
        /// 批发搜索-助记码
        /// </summary>
        public static bool LIMIT_BTYPE_PYCODE_QUERY
        {
            // Mnemonic code search for trading units.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_PYCODE_QUERY); }
        }

        /// <summary>
        /// 批发搜索-备注
        /// </summary>
        public static bool LIMIT_BTYPE_COMMENT_QUERY
        {
            // Comment search is the last of the wholesale search keys.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_COMMENT_QUERY); }
        }

        /// <summary>
        /// 员工搜索-生日
        /// </summary>
        public static bool LIMIT_ETYPE_BIRTHDAY_QUERY
        {
            // The LIMIT_ETYPE_*_QUERY group gates employee search fields. It has ten keys, from
            // birthday through hire date.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_BIRTHDAY_QUERY); }
        }

        /// <summary>
        /// 员工搜索-电话
        /// </summary>
        public static bool LIMIT_ETYPE_TEL_QUERY
        {
            // Landline and mobile are separate employee search keys.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_TEL_QUERY); }
        }

        /// <summary>
        /// 员工搜索-手机
        /// </summary>
        public static bool LIMIT_ETYPE_MOB_QUERY
        {
            // Mobile search, independent of the landline flag above.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_MOB_QUERY); }
        }

        /// <summary>
        /// 员工搜索-邮件
        /// </summary>
        public static bool LIMIT_ETYPE_MAIL_QUERY
        {
            // Mail search flag.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_MAIL_QUERY); }
        }

        /// <summary>
        /// 员工搜索-职位
        /// </summary>
        public static bool LIMIT_ETYPE_JOB_QUERY
        {
            // Job title search flag.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_JOB_QUERY); }
        }

        /// <summary>
        /// 员工搜索-邮编
        /// </summary>
        public static bool LIMIT_ETYPE_POSTCODE_QUERY
        {
            // Postcode search for employees. This key is separate from the wholesale postcode key.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_POSTCODE_QUERY); }
        }

        /// <summary>
        /// 员工搜索-地址
        /// </summary>
        public static bool LIMIT_ETYPE_ADDRESS_QUERY
        {
            // Address search for employees.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_ADDRESS_QUERY); }
        }

        /// <summary>
        /// 员工搜索-部门
        /// </summary>
        public static bool LIMIT_ETYPE_DEPARTMENT_QUERY
        {
            // Department search from the employee screen. It is not the LIMIT_DTYPE group further
            // down.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_DEPARTMENT_QUERY); }
        }

        /// <summary>
        /// 员工搜索-助记码
        /// </summary>
        public static bool LIMIT_ETYPE_PYCODE_QUERY
        {
            // Mnemonic code search for employees.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_PYCODE_QUERY); }
        }

        /// <summary>
        /// 员工搜索-备注
        /// </summary>
        public static bool LIMIT_ETYPE_COMMENT_QUERY
        {
            // Comment search for employees.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_COMMENT_QUERY); }
        }

        /// <summary>
        /// 员工搜索-入职日期
        /// </summary>
        public static bool LIMIT_ETYPE_TICENG_QUERY
        {
            // The hire-date flag reads LIMIT_ETYPE_TICENG_QUERY. Refer to it by that exact name.
            get { return GetValue(OperatorLimit.LIMIT_ETYPE_TICENG_QUERY); }
        }

        /// <summary>
        /// 仓库搜索-名称
        /// </summary>
        public static bool LIMIT_KTYPE_NAME_QUERY
        {
            // The LIMIT_KTYPE_*_QUERY group has six warehouse search keys, starting with name.
            get { return GetValue(OperatorLimit.LIMIT_KTYPE_NAME_QUERY); }
        }

        /// <summary>
        /// 仓库搜索-地址
        /// </summary>
        public static bool LIMIT_KTYPE_ADDRESS_QUERY
        {
            // Warehouse address search.
            get { return GetValue(OperatorLimit.LIMIT_KTYPE_ADDRESS_QUERY); }
        }

        /// <summary>
        /// 仓库搜索-电话
        /// </summary>
        public static bool LIMIT_KTYPE_TEL_QUERY
        {
            // Warehouse phone search.
            get { return GetValue(OperatorLimit.LIMIT_KTYPE_TEL_QUERY); }
        }

        /// <summary>
        /// 仓库搜索-联系人
        /// </summary>
        public static bool LIMIT_KTYPE_LINKMAN_QUERY
        {
            // Warehouse contact search.
            get { return GetValue(OperatorLimit.LIMIT_KTYPE_LINKMAN_QUERY); }
        }

        /// <summary>
        /// 仓库搜索-助记码
        /// </summary>
        public static bool LIMIT_KTYPE_PYCODE_QUERY
        {
            // Warehouse mnemonic code search.
            get { return GetValue(OperatorLimit.LIMIT_KTYPE_PYCODE_QUERY); }
        }

        /// <summary>
        /// 仓库搜索-备注
        /// </summary>
        public static bool LIMIT_KTYPE_COMMENT_QUERY
        {
            // Warehouse comment search, the last of the six keys.
            get { return GetValue(OperatorLimit.LIMIT_KTYPE_COMMENT_QUERY); }
        }

        /// <summary>
        /// 部门搜索-名称
        /// </summary>
        public static bool LIMIT_DTYPE_NAME_QUERY
        {
            // The LIMIT_DTYPE_*_QUERY group has six department search keys.
            get { return GetValue(OperatorLimit.LIMIT_DTYPE_NAME_QUERY); }
        }

        /// <summary>
        /// 部门搜索-电话
        /// </summary>
        public static bool LIMIT_DTYPE_TEL_QUERY
        {
            // Department phone search.
            get { return GetValue(OperatorLimit.LIMIT_DTYPE_TEL_QUERY); }
        }

        /// <summary>
        /// 部门搜索-传真
        /// </summary>
        public static bool LIMIT_DTYPE_FAX_QUERY
        {
            // Department fax search.
            get { return GetValue(OperatorLimit.LIMIT_DTYPE_FAX_QUERY); }
        }

        /// <summary>
        /// 部门搜索-联系人
        /// </summary>
        public static bool LIMIT_DTYPE_LINKMAN_QUERY
        {
            // Department contact search.
            get { return GetValue(OperatorLimit.LIMIT_DTYPE_LINKMAN_QUERY); }
        }

        /// <summary>
        /// 部门搜索-助记码
        /// </summary>
        public static bool LIMIT_DTYPE_PYCODE_QUERY
        {
            // Department mnemonic code search.
            get { return GetValue(OperatorLimit.LIMIT_DTYPE_PYCODE_QUERY); }
        }

        /// <summary>
        /// 部门搜索-备注
        /// </summary>
        public static bool LIMIT_DTYPE_COMMENT_QUERY
        {
            // Department comment search, the last key of this group.
            get { return GetValue(OperatorLimit.LIMIT_DTYPE_COMMENT_QUERY); }
        }

        /// <summary>
        /// 账户搜索-名称
        /// </summary>
        public static bool LIMIT_ATYPE_NAME_QUERY
        {
            // The LIMIT_ATYPE_*_QUERY group has four account search keys: name, contact, mnemonic
            // code and comment.
            get { return GetValue(OperatorLimit.LIMIT_ATYPE_NAME_QUERY); }
        }

        /// <summary>
        /// 账户搜索-联系人
        /// </summary>
        public static bool LIMIT_ATYPE_LINKMAN_QUERY
        {
            // Account contact search.
            get { return GetValue(OperatorLimit.LIMIT_ATYPE_LINKMAN_QUERY); }
        }

        /// <summary>
        /// 账户搜索-助记码
        /// </summary>
        public static bool LIMIT_ATYPE_PYCODE_QUERY
        {
            // Account mnemonic code search.
            get { return GetValue(OperatorLimit.LIMIT_ATYPE_PYCODE_QUERY); }
        }

        /// <summary>
        /// 账户搜索-备注
        /// </summary>
        public static bool LIMIT_ATYPE_COMMENT_QUERY
        {
            // Account comment search, the last key of this group.
            get { return GetValue(OperatorLimit.LIMIT_ATYPE_COMMENT_QUERY); }
        }

        /// <summary>
        /// 资料类别设置-删除
        /// </summary>
        public static bool LIMIT_PTYPEDBMSET_BASE_DELETE
        {
            // Delete, modify and add for category settings are three keys. None of them requires
            // another in this code.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEDBMSET_BASE_DELETE); }
        }
        /// <summary>
        /// 资料类别设置-修改
        /// </summary>
        public static bool LIMIT_PTYPEDBMSET_BASE_MODIFY
        {
            // The modify flag for category settings, read without reference to add or delete.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEDBMSET_BASE_MODIFY); }
        }
        /// <summary>
        /// 资料类别设置-新增
        /// </summary>
        public static bool LIMIT_PTYPEDBMSET_BASE_ADD
        {
            // The add flag for category settings.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEDBMSET_BASE_ADD); }
        }

        /// <summary>
        /// 库存盘点-开单
        /// </summary>
        public static bool LIMIT_STOCKCHECK_BILL
        {
            // The stock check group covers create, modify, view, delete, print and export. Each
            // action reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_BILL); }
        }

        /// <summary>
        /// 库存盘点-修改
        /// </summary>
        public static bool LIMIT_STOCKCHECK_BILL_MODIFY
        {
            // Modify does not require the view flag here.
            get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_BILL_MODIFY); }
        }

        /// <summary>
        /// 库存盘点-查看
        /// </summary>
        public static bool LIMIT_STOCKCHECK_BILL_VIEW
        {
            // The view flag for stock check bills.
            get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_BILL_VIEW); }
        }

        /// <summary>
        /// 库存盘点-删除
        /// </summary>
        public static bool LIMIT_STOCKCHECK_BILL_DELETE
        {
            // The delete flag for stock check bills.
            get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_BILL_DELETE); }
        }

        /// <summary>
        /// 库存盘点-打印
        /// </summary>
        public static bool LIMIT_STOCKCHECK_BILL_PRINT
        {
            // The property is LIMIT_STOCKCHECK_BILL_PRINT but it reads the constant
            // LIMIT_STOCKCHECK_PRINT. Renaming one name does not rename the other.
            get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_PRINT); }
        }

        /// <summary>
        /// 库存盘点-导出
        /// </summary>
        public static bool LIMIT_STOCKCHECK_BILL_EXPORT
        {
            // Export, unlike print, reads a key named exactly like the property.
            get { return GetValue(OperatorLimit.LIMIT_STOCKCHECK_BILL_EXPORT); }
        }

        /// <summary>
        /// 会员资料-批量积分清零
        /// </summary>
        public static bool LIMIT_VIP_JF_BATCH_CLEAR
        {
            // Batch clearing of member points is one flag with no link to the POS member flags
            // above.
            get { return GetValue(OperatorLimit.LIMIT_VIP_JF_BATCH_CLEAR); }
        }

        /// <summary>
        /// 单据助手-连号打印
        /// </summary>
        public static bool LIMIT_BILLHELPER_SERIAL_PRINT
        {
            // Sequential printing from the bill helper.
            get { return GetValue(OperatorLimit.LIMIT_BILLHELPER_SERIAL_PRINT); }
        }

        /// <summary>
        /// 往来预警-打印
        /// </summary>
        public static bool LIMIT_ArApWarinning_PRINT
        {
            // The receivables/payables alert screen has print and export here, and its view-bill
            // flag, LIMIT_ArApWarinning_BILL, further down.
            get { return GetValue(OperatorLimit.LIMIT_ArApWarinning_PRINT); }
        }

        /// <summary>
        /// 往来预警-导出
        /// </summary>
        public static bool LIMIT_ArApWarinning_EXPORT
        {
            // The export flag for the alert screen, independent of print.
            get { return GetValue(OperatorLimit.LIMIT_ArApWarinning_EXPORT); }
        }

        /// <summary>
        /// 查询批发往来单位信息权限
        /// </summary>
        public static bool LIMIT_QUERYATYPE
        {
            // Reads the LIMIT_QUERYATYPE key as it comes.
            get { return GetValue(OperatorLimit.LIMIT_QUERYATYPE); }
        }

        /// <summary>
        /// 库存查询-打印
        /// </summary>
        public static bool LIMIT_STOCKTURNOVER_PRINT
        {
            // The property drops STORAGE from its name, but the getter reads
            // LIMIT_STORAGE_STOCKTURNOVER_PRINT.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKTURNOVER_PRINT); }
        }

        /// <summary>
        /// 库存查询-导出
        /// </summary>
        public static bool LIMIT_STOCKTURNOVER_EXPORT
        {
            // Export also reads the STORAGE-prefixed key LIMIT_STORAGE_STOCKTURNOVER_EXPORT.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKTURNOVER_EXPORT); }
        }

        /// <summary>
        /// 从库存查询批发往来单位信息权限
        /// </summary>
        public static bool LIMIT_STOCKTURNOVER_SRARCH
        {
            // Callers use the property spelling SRARCH. The getter reads
            // LIMIT_STORAGE_STOCKTURNOVER_SEARCH.
            get { return GetValue(OperatorLimit.LIMIT_STORAGE_STOCKTURNOVER_SEARCH); }
        }

        /// <summary>
        /// 营业员汇款统计-查询
        /// </summary>
        public static bool LIMIT_SALES_REMITTANCE_STATISTICS
        {
            // The query flag's property has no suffix, but the getter reads
            // LIMIT_SALES_REMITTANCE_STATISTICS_QUREY.
            get { return GetValue(OperatorLimit.LIMIT_SALES_REMITTANCE_STATISTICS_QUREY); }
        }

        /// <summary>
        /// 营业员汇款统计-打印
        /// </summary>
        public static bool LIMIT_SALES_REMITTANCE_STATISTICS_PRINT
        {
            // Print for the salesperson remittance statistics.
            get { return GetValue(OperatorLimit.LIMIT_SALES_REMITTANCE_STATISTICS_PRINT); }
        }

        /// <summary>
        /// 营业员汇款统计-导出
        /// </summary>
        public static bool LIMIT_SALES_REMITTANCE_STATISTICS_EXPORT
        {
            // Export for the salesperson remittance statistics. The purchase-side group near the
            // end uses other keys.
            get { return GetValue(OperatorLimit.LIMIT_SALES_REMITTANCE_STATISTICS_EXPORT); }
        }

        /// <summary>
        /// 单据审核设置
        /// </summary>
        public static bool LIMIT_BILL_AUDIT_SET
        {
            // LIMIT_BILL_AUDIT_SET and LIMIT_BILLAUDIT_SETTING below are two distinct keys, and
            // each getter reads only its own.
            get { return GetValue(OperatorLimit.LIMIT_BILL_AUDIT_SET); }
        }

        /// <summary>
        /// 单据审核-单据设置
        /// </summary>
        public static bool LIMIT_BILLAUDIT_SETTING
        {
            // The bill settings flag inside bill audit.
            get { return GetValue(OperatorLimit.LIMIT_BILLAUDIT_SETTING); }
        }

        /// <summary>
        /// 单据审核-复制
        /// </summary>
        public static bool LIMIT_BILLAUDIT_COPY
        {
            // The copy flag inside bill audit.
            get { return GetValue(OperatorLimit.LIMIT_BILLAUDIT_COPY); }
        }

        /// <summary>
        /// 单据审核-删除
        /// </summary>
        public static bool LIMIT_BILLAUDIT_DELETE
        {
            // The delete flag inside bill audit.
            get { return GetValue(OperatorLimit.LIMIT_BILLAUDIT_DELETE); }
        }

        /// <summary>
        /// 移入-商品
        /// </summary>
        public static bool LIMIT_MOVEDATA_PTYPE
        {
            // The LIMIT_MOVEDATA_ group has fifteen keys, one per record kind moved in. No key
            // implies another.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_PTYPE); }
        }

        /// <summary>
        /// 移入-客户
        /// </summary>
        public static bool LIMIT_MOVEDATA_CLIENT
        {
            // Clients and suppliers are separate keys.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_CLIENT); }
        }

        /// <summary>
        /// 移入-供应商
        /// </summary>
        public static bool LIMIT_MOVEDATA_SUPPLY
        {
            // The supplier flag, independent of the client flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_SUPPLY); }
        }

        /// <summary>
        /// 移入-片区
        /// </summary>
        public static bool LIMIT_MOVEDATA_AREA
        {
            // The area move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_AREA); }
        }

        /// <summary>
        /// 移入-部门
        /// </summary>
        public static bool LIMIT_MOVEDATA_DEPARTMENT
        {
            // The department move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_DEPARTMENT); }
        }

        /// <summary>
        /// 移入-员工
        /// </summary>
        public static bool LIMIT_MOVEDATA_EMPLOYEE
        {
            // The employee move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_EMPLOYEE); }
        }

        /// <summary>
        /// 移入-仓库
        /// </summary>
        public static bool LIMIT_MOVEDATA_STOCK
        {
            // The warehouse move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_STOCK); }
        }

        /// <summary>
        /// 移入-账户
        /// </summary>
        public static bool LIMIT_MOVEDATA_ACCOUNT
        {
            // The account move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_ACCOUNT); }
        }

        /// <summary>
        /// 移入-币种
        /// </summary>
        public static bool LIMIT_MOVEDATA_MONEY
        {
            // The currency move-in flag, read from the MONEY key.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_MONEY); }
        }

        /// <summary>
        /// 移入-其他收入
        /// </summary>
        public static bool LIMIT_MOVEDATA_OTHERINCOME
        {
            // The other income move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_OTHERINCOME); }
        }

        /// <summary>
        /// 移入-其他费用
        /// </summary>
        public static bool LIMIT_MOVEDATA_EXPENSE
        {
            // The other expense move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_EXPENSE); }
        }

        /// <summary>
        /// 移入-固定资产
        /// </summary>
        public static bool LIMIT_MOVEDATA_FIXEDCPAITAL
        {
            // The fixed assets move-in flag. The key is spelled FIXEDCPAITAL.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_FIXEDCPAITAL); }
        }

        /// <summary>
        /// 移入-设备
        /// </summary>
        public static bool LIMIT_MOVEDATA_EQUIPMENT
        {
            // The equipment move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_EQUIPMENT); }
        }

        /// <summary>
        /// 移入-工作组
        /// </summary>
        public static bool LIMIT_MOVEDATA_WORKGROUP
        {
            // The work group move-in flag.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_WORKGROUP); }
        }

        /// <summary>
        /// 移入-工序
        /// </summary>
        public static bool LIMIT_MOVEDATA_PROCEDURE
        {
            // The procedure flag, the last of the fifteen move-in keys.
            get { return GetValue(OperatorLimit.LIMIT_MOVEDATA_PROCEDURE); }
        }

        /// <summary>
        /// 商品销售分析
        /// </summary>
        public static bool LIMIT_WORKBENCH_GOODSSALESATIC
        {
            // The LIMIT_WORKBENCH_ group gates workbench queries. Product sales analysis and its
            // detail view are separate keys.
            get { return GetValue(OperatorLimit.LIMIT_WORKBENCH_GOODSSALESATIC); }
        }

        /// <summary>
        /// 往来销售分析
        /// </summary>
        public static bool LIMIT_WORKBENCH_CLIENTSALESATIC
        {
            // Sales analysis by trading unit.
            get { return GetValue(OperatorLimit.LIMIT_WORKBENCH_CLIENTSALESATIC); }
        }

        /// <summary>
        /// 库存报警查询-查询上限
        /// </summary>
        public static bool LIMIT_WORKBENCH_STOCKALERM_UP
        {
            // Stock alert upper and lower bounds are two keys. This one reads only the upper
            // bound.
            get { return GetValue(OperatorLimit.LIMIT_WORKBENCH_STOCKALERM_UP); }
        }

        /// <summary>
        /// 库存报警查询-查询下限
        /// </summary>
        public static bool LIMIT_WORKBENCH_STOCKALERM_DOWN
        {
            // The lower bound flag, independent of the upper bound.
            get { return GetValue(OperatorLimit.LIMIT_WORKBENCH_STOCKALERM_DOWN); }
        }

        /// <summary>
        /// 往来预警查询
        /// </summary>
        public static bool LIMIT_WORKBENCH_INTERCOURSE_EARLYWARNING
        {
            // The workbench trading-unit alert query, separate from the LIMIT_ArApWarinning_
            // flags.
            get { return GetValue(OperatorLimit.LIMIT_WORKBENCH_INTERCOURSE_EARLYWARNING); }
        }

        /// <summary>
        /// 收款查询
        /// </summary>
        public static bool LIMIT_WORKBENCH_GATHERING_SEARCH
        {
            // The workbench collection query.
            get { return GetValue(OperatorLimit.LIMIT_WORKBENCH_GATHERING_SEARCH); }
        }

        /// <summary>
        /// 商品销售分析明细
        /// </summary>
        public static bool LIMIT_WORKBENCH_GOODSSALESATICTWODIEMENTION
        {
            // The detail view reads its own key. The analysis flag above is not required in this
            // code.
            get { return GetValue(OperatorLimit.LIMIT_WORKBENCH_GOODSSALESATICTWODIEMENTION); }
        }

        /// <summary>
        /// 往来预警-查看单据
        /// </summary>
        public static bool LIMIT_ArApWarinning_BILL
        {
            // The view-bill flag for the alert screen whose print and export flags sit higher up.
            get { return GetValue(OperatorLimit.LIMIT_ArApWarinning_BILL); }
        }

        /// <summary>
        /// （基础信息/品牌）-浏览
        /// </summary>
        public static bool LIMIT_PTYPEBRAND_BASE_VIEW
        {
            // The brand group has eight actions. Viewing is not required by any of the others in
            // this code.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_VIEW); }
        }

        /// <summary>
        /// （基础信息/品牌）-新增
        /// </summary>
        public static bool LIMIT_PTYPEBRAND_BASE_ADD
        {
            // Add brand.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_ADD); }
        }

        /// <summary>
        /// （基础信息/品牌）-修改
        /// </summary>
        public static bool LIMIT_PTYPEBRAND_BASE_MODIFY
        {
            // Modify brand.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_MODIFY); }
        }

        /// <summary>
        /// （基础信息/品牌）-归类
        /// </summary>
        public static bool LIMIT_PTYPEBRAND_BASE_CLASSIFY
        {
            // Classify brand.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_CLASSIFY); }
        }

        /// <summary>
        /// （基础信息/品牌）-打印
        /// </summary>
        public static bool LIMIT_PTYPEBRAND_BASE_PRINT
        {
            // Print brands.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_PRINT); }
        }

        /// <summary>
        /// （基础信息/品牌）-删除
        /// </summary>
        public static bool LIMIT_PTYPEBRAND_BASE_DELETE
        {
            // Delete brand.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_DELETE); }
        }

        /// <summary>
        /// （基础信息/品牌）-停止使用
        /// </summary>
        public static bool LIMIT_PTYPEBRAND_BASE_STOP
        {
            // Stop using a brand.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_STOP); }
        }

        /// <summary>
        /// （基础信息/品牌）-导出
        /// </summary>
        public static bool LIMIT_PTYPEBRAND_BASE_EXPORT
        {
            // Export brands, the last of the eight brand keys.
            get { return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_EXPORT); }
        }

        /// <summary>
        /// 销售-新品销售统计-查询
        /// </summary>
        public static bool LIMIT_SALES_NEWARRIVALSALE_QUREY
        {
            // New arrival sales has three keys. The query key is spelled QUREY.
            get { return GetValue(OperatorLimit.LIMIT_SALES_NEWARRIVALSALE_QUREY); }
        }

        /// <summary>
        /// 销售-新品销售统计-打印
        /// </summary>
        public static bool LIMIT_SALES_NEWARRIVALSALE_PRINT
        {
            // Print for new arrival sales.
            get { return GetValue(OperatorLimit.LIMIT_SALES_NEWARRIVALSALE_PRINT); }
        }

        /// <summary>
        /// 销售-新品销售统计-导出
        /// </summary>
        public static bool LIMIT_SALES_NEWARRIVALSALE_EXPORT
        {
            // Export for new arrival sales.
            get { return GetValue(OperatorLimit.LIMIT_SALES_NEWARRIVALSALE_EXPORT); }
        }

        /// <summary>
        /// （基础信息/品牌/品牌折扣设置）-浏览
        /// </summary>
        public static bool LIMIT_BRANDDISCOUNTSET_BASE_VIEW
        {
            // Brand discount settings have five keys: view, modify, delete, print and export.
            // There is no add key.
            get { return GetValue(OperatorLimit.LIMIT_BRANDDISCOUNTSET_BASE_VIEW); }
        }

        /// <summary>
        /// （基础信息/品牌/品牌折扣设置）-修改
        /// </summary>
        public static bool LIMIT_BRANDDISCOUNTSET_BASE_MODIFY
        {
            // Modify brand discount.
            get { return GetValue(OperatorLimit.LIMIT_BRANDDISCOUNTSET_BASE_MODIFY); }
        }

        /// <summary>
        /// （基础信息/品牌/品牌折扣设置）-删除
        /// </summary>
        public static bool LIMIT_BRANDDISCOUNTSET_BASE_DELETE
        {
            // Delete brand discount.
            get { return GetValue(OperatorLimit.LIMIT_BRANDDISCOUNTSET_BASE_DELETE); }
        }

        /// <summary>
        /// （基础信息/品牌/品牌折扣设置）-打印
        /// </summary>
        public static bool LIMIT_BRANDDISCOUNTSET_BASE_PRINT
        {
            // Print brand discounts.
            get { return GetValue(OperatorLimit.LIMIT_BRANDDISCOUNTSET_BASE_PRINT); }
        }

        /// <summary>
        /// （基础信息/品牌/品牌折扣设置）-导出
        /// </summary>
        public static bool LIMIT_BRANDDISCOUNTSET_BASE_EXPORT
        {
            // Export brand discounts.
            get { return GetValue(OperatorLimit.LIMIT_BRANDDISCOUNTSET_BASE_EXPORT); }
        }

        /// <summary>
        /// （基础信息/图片管理）-浏览
        /// </summary>
        public static bool LIMIT_PICTUREMANAGEMENT_BASE_VIEW
        {
            // Picture management exposes only a view key in this class.
            get { return GetValue(OperatorLimit.LIMIT_PICTUREMANAGEMENT_BASE_VIEW); }
        }
        /// <summary>
        /// 购进-往来分析-查询
        /// </summary>
        public static bool LIMIT_BUY_BTYPEANALYZESSALE_QUREY
        {
            // Purchase trading-unit analysis has three keys: query, print and export.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BTYPEANALYZESSALE_QUREY);}
        }

        /// <summary>
        /// 购进-往来分析-打印
        /// </summary>
        public static bool LIMIT_BUY_BTYPEANALYZESSALE_PRINT
        {
            // Print for the purchase analysis.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BTYPEANALYZESSALE_PRINT);}
        }

        /// <summary>
        /// 购进-往来分析-导出
        /// </summary>
        public static bool LIMIT_BUY_BTYPEANALYZESSALE_EXPORT
        {
            // Export for the purchase analysis.
            get { return GetValue(OperatorLimit.LIMIT_BUY_BTYPEANALYZESSALE_EXPORT); }
        }

        /// <summary>
        /// 串号毛利行-查询
        /// </summary>
        public static bool LIMIT_SERIAL_SALE_GROSSPROFIT_QUERY
        {
            // Serial-number gross profit has three keys: query, export and print.
            get { return GetValue(OperatorLimit.LIMIT_SERIAL_SALE_GROSSPROFIT_QUERY); }
        }

        /// <summary>
        /// 串号毛利行-导出
        /// </summary>
        public static bool LIMIT_SERIAL_SALE_GROSSPROFIT_EXPORT
        {
            // Export for serial-number gross profit.
            get { return GetValue(OperatorLimit.LIMIT_SERIAL_SALE_GROSSPROFIT_EXPORT); }
        }

        /// <summary>
        /// 串号毛利行-打印
        /// </summary>
        public static bool LIMIT_SERIAL_SALE_GROSSPROFIT_PRINT
        {
            // Print for serial-number gross profit.
            get { return GetValue(OperatorLimit.LIMIT_SERIAL_SALE_GROSSPROFIT_PRINT); }
        }

        /// <summary>
        /// 购进-收款统计-查询
        /// </summary>
        public static bool LIMIT_BUY_REMITTANCE_STATISTICS_QUREY
        {
            // The purchase-side remittance statistics mirror the sales group above but read their
            // own three keys.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REMITTANCE_STATISTICS_QUREY); }
        }
        /// <summary>
        /// 购进-收款统计-打印
        /// </summary>
        public static bool LIMIT_BUY_REMITTANCE_STATISTICS_PRINT
        {
            // Print for the purchase remittance statistics.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REMITTANCE_STATISTICS_PRINT); }
        }
        /// <summary>
        /// 购进-收款统计-导出
        /// </summary>
        public static bool LIMIT_BUY_REMITTANCE_STATISTICS_EXPORT
        {
            // Export for the purchase remittance statistics.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REMITTANCE_STATISTICS_EXPORT); }
        }

        /// <summary>
        /// 全场合同-合同开单
        /// </summary>
        public static bool LIMIT_ALLOTAPPLY_BILL
        {
            // The contract bill group has four keys: create, modify, view and delete. These are
            // distinct from the LIMIT_POS_ALLOTAPPLY_ keys near the top.
            get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_BILL); }
        }
        /// <summary>
        /// 全场合同-合同申请-修改
        /// </summary>
        public static bool LIMIT_ALLOTAPPLY_BILL_MODIFY
        {
            // Modify does not depend on the create or view flag.
            get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_BILL_MODIFY); }
        }
        /// <summary>
        /// 全场合同-合同申请-查看
        /// </summary>
        public static bool LIMIT_ALLOTAPPLY_BILL_VIEW
        {
            // The view flag for contract bills.
            get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_BILL_VIEW); }
        }
        /// <summary>
        /// 全场合同-合同申请-删除
        /// </summary>
        public static bool LIMIT_ALLOTAPPLY_BILL_DELETE
        {
            // The delete flag, the last getter in the class. It reads only its own key, like every
            // property here.
            get { return GetValue(OperatorLimit.LIMIT_ALLOTAPPLY_BILL_DELETE); }
        }
    }
}
