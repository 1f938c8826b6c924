/*
 * Checks the account or item code on an imported bill entity, or on a VIP detail row, and returns
 * a Chinese error message or an empty string on success. The generic Process<T> picks a TypeName
 * letter, a permission column and extra WHERE text from the item type, and the bill type in the
 * shared config can override them. It then runs the existence, VIP-code, parent-node and
 * permission queries in that order, and writes the found AId back to the entity only when all of
 * them pass. The row-based Process checks a TypeName 'B' code, whether it is a leaf, and the
 * operator's tree permission.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class AcItemsProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {
        //不使用VIP账户模块的单据    2181不允许录入
        public static List<string> NotUseVipAccoutBilltypes = new List<string>() { "34", "6", "11", "45", "66" };
        //付款单据类型
        public static List<string> PayAccountBilltypes = new List<string>() { "6", "34", "66", "190" };
        //收款单据类型
        public static List<string> GatheringBillBilltypes = new List<string>() { "4", "11", "45", "189" };
        //需要判断科目辅助许可的单据
        public static List<string> HaveAcItemBillTypes = new List<string>() { "11", "45", "34", "6" };
        //科目类型
        public enum AcItemType
        {
            FyItem,
            SrItem,
            ZcItem,
            ZhItem
        }

        public AcItemsProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {

        }

        /// <summary>
        /// 具体实体的科目生产(费用科目、收入科目、转存科目、账户信息)
        /// 权限判断当前操作员是否具有该科目权限
        /// 单据类型不在需要判断科目辅助许可的单据范围时，不做以下涉及科目辅助许可的判断
        /// </summary>
        /// <param name="detail">单据实体</param>
        /// <param name="acType">科目类型</param>
        /// <returns></returns>
        public string Process<T>(T detail, AcItemType acType)
        {
            // resultAid stays empty until the TypeName query finds a row; it is the AId that is
            // finally written to the entity's AID.
            string resultAid = string.Empty;
            string acItemName = null;
            string acItemFullName = detail.GetStringValue("AFullName");
            string userCode = detail.GetStringValue<T>("usercode");
            string typeName = null;
            string atypeID = null;
            string pmsWhere = null;
            string acItemsTable = null;
            // Each item type sets the TypeName letter used in the lookup query, the Sys_AType_L
            // type code and the Sys_Loginuser column used in the permission query. FyItem and
            // SrItem also exclude fixed nid values through pmsWhere. An enum value outside these
            // four leaves all of them null.
            switch (acType)
            {
                case AcItemType.FyItem:
                    acItemName = "费用项目";
                    typeName = "E";
                    atypeID = "1";
                    pmsWhere = " AND A.nid NOT IN (16,17,18,19,20,21)";
                    acItemsTable = "MangerExpense";
                    break;
                case AcItemType.SrItem:
                    acItemName = "收入项目";
                    typeName = "G";
                    atypeID = "2";
                    pmsWhere = " AND A.nid NOT IN (3,4,5,6,7,8,9,10,11,12)";
                    acItemsTable = "MangerIncome";
                    break;
                case AcItemType.ZcItem:
                    acItemName = "固定资产";
                    typeName = "F";
                    atypeID = "3";
                    pmsWhere = "";
                    acItemsTable = "MangerCpaital";
                    break;
                case AcItemType.ZhItem:
                    acItemName = "银行帐户";
                    typeName = "B";
                    atypeID = "0";
                    acItemsTable = "MangerATypeID";
                    pmsWhere = "";
                    break;
            }
            // For gathering and paying bill types, the config replaces acItemName and pmsWhere,
            // which drops any nid exclusion and adds an OR clause. For example, bill type 4 yields
            // pmsWhere " OR (a.AId=39 AND A.UserCode=@UserCode) ", with AId 34 added as well when
            // the type is BillFkdVipCashWith.
            if (_configInfo != null)
            {
                if (GatheringBillBilltypes.Contains(Convert.ToString((int)_configInfo.billtype)))
                {
                    acItemName = "收款帐户";
                    pmsWhere = " OR (a.AId=39 AND A.UserCode=@UserCode) ";
                    if (_configInfo.billtype == ExcelType.BillFkdVipCashWith)
                    {
                        pmsWhere += "OR (a.AId=34 AND A.UserCode=@UserCode) ";
                    }
                }
                else if (PayAccountBilltypes.Contains(Convert.ToString((int)_configInfo.billtype)))
                {
                    acItemName = "付款帐户";
                    pmsWhere = " OR(a.AId=27 AND A.UserCode=@UserCode) ";
                    if (_configInfo.billtype == ExcelType.BillSkdVipCashWith)
                    {
                        pmsWhere += "OR (a.AId=34 AND A.UserCode=@UserCode) ";
                    }
                }
            }
            string sql = string.Empty;
            var param = new SqlDbParameters();
            //单据类型不在指定范围就只需要判断编号是否存在或停用
            if (!HaveAcItemBillTypes.Contains(Convert.ToString((int)_configInfo.billtype)))
            {
                //判断科目名称是否为空
                if (string.IsNullOrEmpty(acItemFullName))
                {
                    return string.Format("{0}不能为空!", acItemName);
                }
                sql = "SELECT 1 AS id FROM dbo.Ac_Items WHERE UserCode=@UserCode AND FullName=@FullName AND Deleted=0";
                param.Add("@FullName", acItemFullName);
                param.Add("@UserCode", userCode);
                if (_dbContext.SelectFirstRow(sql, param) is null)
                {
                    return string.Format("{0}编号和名称不存在或不匹配或停用!", acItemName);
                }
            }
            else
            {
                sql = "SELECT 1 AS id FROM dbo.Ac_Items WHERE UserCode=@UserCode AND Deleted=0";
                param.Add("@UserCode", userCode);
                if (_dbContext.SelectFirstRow(sql, param) is null)
                {
                    return string.Format("{0}编号不存在或不匹配或停用!", acItemName);
                }
            }
            //判断单据类型是否能明细到VIP账户
            //包含单据类型，且科目编号为2181时，不允许录入
            if (NotUseVipAccoutBilltypes.Contains(Convert.ToString((int)_configInfo.billtype)) && userCode == "2181")
            {
                return string.Format("本单据不允许录入{0}：{1}!", acItemName, acItemFullName);
            }
            //判断是否为父类，如果是则返回提示
            sql = string.Format(@" SELECT A.AId,A.TypeID as ntypeid FROM dbo.Ac_Items A 
                                   
				                    WHERE  ( A.TypeName=@ac AND A.UserCode=@UserCode {0})", pmsWhere);
            param.Add("@ac", typeName);
            param.Add("@UserCode", userCode);
            var dataRow = _dbContext.SelectFirstRow(sql, param);
            // A code that passes the checks above but matches no row of this TypeName returns a
            // message here.
            if (dataRow is null)
            {
                return string.Format("{0}编号不存在或不匹配或停用!", acItemName);
            }
            // Only the first matching row is used. Its AId is the candidate result, and its TypeID
            // drives the child lookup below.
            resultAid = dataRow["aid"].ToString();
            var ntypeid = dataRow["ntypeid"].ToString();
            // If any row has a ParId equal to this item's TypeID, the item has children. Only leaf
            // items may be chosen.
            sql = "SELECT Top 1 * FROM dbo.Ac_Items WHERE ParId=@typeid";
            param.Add("@typeid", ntypeid);
            if (_dbContext.SelectFirstRow(sql, param) != null)
            {
                return string.Format("{0}不能选择父类账户!", acItemName);
            }
            
            if (_configInfo.EID != 2)
            {
                // The query passes at once when the Sys_Loginuser row for the EID holds '0000' in
                // the column named by acItemsTable. Otherwise the AId must fall under a TypeID
                // granted in Sys_AType_L with this type and flag '1', either exactly or as a
                // prefix. For example, a grant of TypeID "0001" covers "00010002" through
                // LEFT(a.TypeID, LEN(b.TypeID)).
                sql = string.Format(@"
                                IF EXISTS ( SELECT TOP 1
                                                    1
                                            FROM    dbo.Sys_Loginuser
                                            WHERE   EID = @EID
                                                    AND {0} = '0000' )
                                    SELECT  1 AS id
                                ELSE
                                    BEGIN
                                        SELECT  1 AS id
                                        FROM    ( SELECT    a.AId
                                                  FROM      dbo.Ac_Items a
                                                            JOIN ( SELECT   TypeID
                                                                   FROM     dbo.Sys_AType_L
                                                                   WHERE    EID = @EID
                                                                            AND type = @atype_l
                                                                            AND flag = '1'
                                                                 ) b ON a.TypeID = b.TypeID
                                                                        OR LEFT(a.TypeID, LEN(b.TypeID)) = b.TypeID
                                                ) c
                                        WHERE   c.AId = @AId
                                    END ", acItemsTable);
                // @EID comes from the session, while the enclosing branch tests _configInfo.EID.
                param.Add("@EID", SessionManager.EID);
                param.Add("@atype_l", atypeID);
                param.Add("@AId", resultAid);

                if (_dbContext.SelectFirstRow(sql, param) is null)
                {
                    return string.Format("没有该{0}权限!", acItemName);
                }
            }
            //把该科目ID赋值到单据实体的科目Id中
            detail.SetPropertyValue("AID", resultAid);
            // Reaching here means every check passed and the entity's AID now holds resultAid; the
            // empty string signals success.
            return string.Empty;
        }

        /// <summary>
        /// 通用的科目生产(收款账户、付款账户)
        /// 权限判断当前操作员是否具有该科目权限
        /// </summary>
        /// <param name="row">数据行</param>
        /// <param name="excelType">导入类型</param>
        /// <returns></returns>
        public string Process(IHashObject row, ExcelType excelType)
        {
            // acItemName is set only for the two VIP detail types. Any other excelType leaves it
            // empty, so the messages then start without a noun.
            string acItemName = string.Empty;
            switch (excelType)
            {
                case ExcelType.VIPDETAILCOLLECTION:
                    acItemName = "收款账户";
                    break;
                case ExcelType.VIPDETAILPAYMENT:
                    acItemName = "付款账户";
                    break;
            }
            string s1 = "UserCode = @Value";
            // A missing AUserCode defaults to empty and is rejected before any query runs.
            var value = row.GetValue("AUserCode", "");
            if (string.IsNullOrEmpty(value))
            {
                return string.Format("{0}编号不能为空!", acItemName);
            }
            //取得收款账户的AId eg:现金银行类型
            var sb = new StringBuilder(1000);
            // s1 is fixed text, so the code itself is sent as @Value. Only TypeName 'B' rows that
            // are not deleted can match.
            sb.AppendFormat(" SELECT aid,typeid,sonnum FROM Ac_Items WHERE TypeName='B' AND {0} AND Deleted = 0 ", s1);

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@Value", value);

            IHashObject dataRow = _dbContext.SelectFirstRow(sb.ToString(), param);
            if (dataRow is null)
            {
                return string.Format("{0}不存在或停用!", acItemName);
            }
            // A non-zero sonnum marks a parent node. A missing sonnum defaults to 0 and passes.
            if (dataRow.GetValue("sonnum",0) != 0)
            {
                return string.Format("{0}不能为父节点!", acItemName);
            }
            var typeId = dataRow.GetValue("typeid", string.Empty);
            if (string.IsNullOrEmpty(typeId))
            {
                return string.Format("{0}信息不合法!", acItemName);
            }
            // Only an EID other than 2 gets the permission check. Here the check looks up the type
            // id in the tree that F_AllTreeA returns for this EID.
            if (_configInfo.EID != 2)
            {
                //获取科目树的权限
                dataRow = null;
                // Clearing the builder and using a new parameter set reuses sb for a query that
                // needs only @eid and @typeid.
                sb.Length = 0;
                sb.Append(" SELECT TOP 1 1  FROM F_AllTreeA(@eid)  WHERE TypeId=@typeid");
                param = new SqlDbParameters();
                param.Add("@eid", _configInfo.EID);
                param.Add("@typeid", typeId);
                if (_dbContext.SelectFirstRow(sb.ToString(), param) is null)
                {
                    return string.Format("当前操作员不具备该{0}的权限!", acItemName);
                }
            }
            return string.Empty;
        }
    }
}
