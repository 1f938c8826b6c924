/*
 * Resolves a trimmed search text to one base record of a kind chosen by a one-letter code, for a
 * report selector. Query trims the text and dispatches to a Find method. Each of the six table
 * lookups builds a SqlSugar Expressionable that matches the text against fullname, usercode or
 * pycode, keeps rows whose sonnum is 0 and are not deleted, and returns the first hit as an
 * anonymous object with id, typeid, parid, usercode, fullname, sonnum and level. Five of those
 * lookups also inner-join a table function called with the logged-in user's ID, so rows it does
 * not list are dropped. The item lookup instead delegates to ISimpleSelecterService.
 */
using Models;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Ac.IBusiness.Report.Selecter.Simple;
using Ac.Model.BaseInfo.LimitsScope;
using SqlSugar;

namespace Tallenex.Business.TypeS.Report.Selecter.Simple
{
    public class BaseInfoPreciseQueryService : IBaseInfoPreciseQueryService
    {
        /// <summary>
        /// Blank or whitespace-only text returns null before any database work. An unrecognised
        /// code such as "x" also returns null, and the codes are compared case-sensitively.
        /// </summary>
        public dynamic Query(BaseInfoSelecterParams par)
        {
            if (par.Text.IsNullOrEmpty() || par.Text.Trim().IsNullOrEmpty()) return null;
            // The trimmed text is written back into the caller's par object, so every Find method
            // and the caller see "abc" rather than " abc ".
            par.Text = par.Text.Trim();
            if (par.Type == "e") return FindEmployee(par);
            if (par.Type == "p") return FindProducte(par);
            if (par.Type == "d") return FindDepartment(par);
            if (par.Type == "b") return FindDeal(par);
            if (par.Type == "r") return FindProducteBrand(par);
            if (par.Type == "k") return FindStock(par);
            if (par.Type == "i") return FindAcItem(par);
            return null;
        }

        /// <summary>
        /// The predicate is built as a left fold, ((fullname || usercode || pycode) &amp;&amp;
        /// sonnum == 0) &amp;&amp; deleted == false. Called through Query, Text is never empty, so
        /// the else branch runs only on direct calls.
        /// </summary>
        public dynamic FindEmployee(BaseInfoSelecterParams par)
        {
            Expressionable<S3_Bas_Employee_Db> expressionable = new Expressionable<S3_Bas_Employee_Db>();
            if (par.Text.IsNotNullOrEmpty())
            {
                expressionable.Or(p => p.fullname == par.Text);
                expressionable.Or(p => p.usercode == par.Text);
                expressionable.Or(p => p.pycode == par.Text);
                expressionable.And(p => p.sonnum == 0);
            }
            else
            {
                // Each five characters of Parid count as one level. For example, a 10-character
                // Parid gives 10/5+1 = 3, and integer division makes a 7-character one give 2. An
                // empty Parid defaults to 2 here, while the other kinds default to 1.
                int level = par.Parid.IsNullOrEmpty() ? 2 : (par.Parid.Length / 5) + 1;
                // AndIF adds its condition only when the flag is true. Tree mode filters by the
                // computed level, and flat mode keeps only rows with sonnum 0.
                expressionable.AndIF(par.IsTree, p => p.level == level);
                expressionable.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            // This filter sits outside the if/else, so deleted rows are excluded in both branches.
            expressionable.And(p => p.deleted == false);

            // The function name and user ID are interpolated into raw SQL. EID is aliased to id so
            // it binds to BaseInfoLimitsScope_Db.id for the join, and an employee the function
            // does not return for this user is never found. No ordering is applied, so when
            // several rows match the text, First returns whichever row the database yields first.
            string functionName = "F_GetManDetailEType";
            return DbManger.Queryable<S3_Bas_Employee_Db>().Where(expressionable.ToExpression()).
                InnerJoin(DbManger.SqlQueryable<BaseInfoLimitsScope_Db>($"SELECT  EID AS id  FROM dbo.{functionName}({LoginUserInfo.UserID})"), (p1, p2) => p1.eid == p2.id).
                Select((p1, p2) => new { id = p1.eid, typeid = p1.typeid, parid = p1.parid, usercode = p1.usercode, fullname = p1.fullname, sonnum = p1.sonnum, level = p1.level }).First();
        }

        /// <summary>
        /// Same flow as FindEmployee, with the product table, the pid key and a different scope
        /// function.
        /// </summary>
        public dynamic FindProducte(BaseInfoSelecterParams par)
        {
            Expressionable<S3_Bas_PType_Db> expressionable = new Expressionable<S3_Bas_PType_Db>();
            if (par.Text.IsNotNullOrEmpty())
            {
                expressionable.Or(p => p.fullname == par.Text);
                expressionable.Or(p => p.usercode == par.Text);
                expressionable.Or(p => p.pycode == par.Text);
                expressionable.And(p => p.sonnum == 0);
            }
            else
            {
                // With no Parid, tree mode starts at level 1. A 5-character Parid gives level 2.
                int level = par.Parid.IsNullOrEmpty() ? 1 : (par.Parid.Length / 5) + 1;
                expressionable.AndIF(par.IsTree, p => p.level == level);
                expressionable.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            expressionable.And(p => p.deleted == false);

            string functionName = "F_GetManDetailPType";
            return DbManger.Queryable<S3_Bas_PType_Db>().Where(expressionable.ToExpression()).
                InnerJoin(DbManger.SqlQueryable<BaseInfoLimitsScope_Db>($"SELECT pid as id  FROM dbo.{functionName}({LoginUserInfo.UserID})"), (p1, p2) => p1.pid == p2.id).
                Select((p1, p2) => new { id = p1.pid, typeid = p1.typeid, parid = p1.parid, usercode = p1.usercode, fullname = p1.fullname, sonnum = p1.sonnum, level = p1.level }).First();
        }

        /// <summary>
        /// Same flow as FindProducte for departments, joined on did.
        /// </summary>
        public dynamic FindDepartment(BaseInfoSelecterParams par)
        {
            Expressionable<S3_Bas_Department_Db> expressionable = new Expressionable<S3_Bas_Department_Db>();
            if (par.Text.IsNotNullOrEmpty())
            {
                expressionable.Or(p => p.fullname == par.Text);
                expressionable.Or(p => p.usercode == par.Text);
                expressionable.Or(p => p.pycode == par.Text);
                expressionable.And(p => p.sonnum == 0);
            }
            else
            {
                int level = par.Parid.IsNullOrEmpty() ? 1 : (par.Parid.Length / 5) + 1;
                expressionable.AndIF(par.IsTree, p => p.level == level);
                expressionable.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            expressionable.And(p => p.deleted == false);

            string functionName = "F_GetManDetailDType";
            return DbManger.Queryable<S3_Bas_Department_Db>().Where(expressionable.ToExpression()).
                InnerJoin(DbManger.SqlQueryable<BaseInfoLimitsScope_Db>($"SELECT  did as id FROM dbo.{functionName}({LoginUserInfo.UserID})"), (p1, p2) => p1.did == p2.id).
                Select((p1, p2) => new { id = p1.did, typeid = p1.typeid, parid = p1.parid, usercode = p1.usercode, fullname = p1.fullname, sonnum = p1.sonnum, level = p1.level }).First();
        }

        /// <summary>
        /// Same flow as FindProducte, joined on bid through its own scope function.
        /// </summary>
        public dynamic FindDeal(BaseInfoSelecterParams par)
        {
            Expressionable<S3_Bas_BType_Db> expressionable = new Expressionable<S3_Bas_BType_Db>();
            if (par.Text.IsNotNullOrEmpty())
            {
                expressionable.Or(p => p.fullname == par.Text);
                expressionable.Or(p => p.usercode == par.Text);
                expressionable.Or(p => p.pycode == par.Text);
                expressionable.And(p => p.sonnum == 0);
            }
            else
            {
                int level = par.Parid.IsNullOrEmpty() ? 1 : (par.Parid.Length / 5) + 1;
                expressionable.AndIF(par.IsTree, p => p.level == level);
                expressionable.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            expressionable.And(p => p.deleted == false);

            string functionName = "F_GetManDetailBType";
            return DbManger.Queryable<S3_Bas_BType_Db>().Where(expressionable.ToExpression()).
                InnerJoin(DbManger.SqlQueryable<BaseInfoLimitsScope_Db>($"SELECT bid as id  FROM dbo.{functionName}({LoginUserInfo.UserID})"), (p1, p2) => p1.bid == p2.id).
                Select((p1, p2) => new { id = p1.bid, typeid = p1.typeid, parid = p1.parid, usercode = p1.usercode, fullname = p1.fullname, sonnum = p1.sonnum, level = p1.level }).First();
        }

        /// <summary>
        /// Unlike the other table lookups, this one has no scope join. Any non-deleted row whose
        /// sonnum is 0 and whose name or code matches is returned whatever the user, and brandid is
        /// exposed as id.
        /// </summary>
        public dynamic FindProducteBrand(BaseInfoSelecterParams par)
        {
            Expressionable<S3_Bas_Brand_Db> expressionable = new Expressionable<S3_Bas_Brand_Db>();
            if (par.Text.IsNotNullOrEmpty())
            {
                expressionable.Or(p => p.fullname == par.Text);
                expressionable.Or(p => p.usercode == par.Text);
                expressionable.Or(p => p.pycode == par.Text);
                expressionable.And(p => p.sonnum == 0);
            }
            else
            {
                int level = par.Parid.IsNullOrEmpty() ? 1 : (par.Parid.Length / 5) + 1;
                expressionable.AndIF(par.IsTree, p => p.level == level);
                expressionable.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            expressionable.And(p => p.deleted == false);
            return DbManger.Queryable<S3_Bas_Brand_Db>().Where(expressionable.ToExpression()).Select(p1 => new { id = p1.brandid, typeid = p1.typeid, parid = p1.parid, usercode = p1.usercode, fullname = p1.fullname, sonnum = p1.sonnum, level = p1.level }).First();
        }

        /// <summary>
        /// Matches on the same three fields as the other lookups, and can also narrow the result to
        /// one sid before the scope join on kid.
        /// </summary>
        public dynamic FindStock(BaseInfoSelecterParams par)
        {
            Expressionable<S3_Bas_Stock_Db> expressionable = new Expressionable<S3_Bas_Stock_Db>();
            if (par.Text.IsNotNullOrEmpty())
            {
                expressionable.Or(p => p.fullname == par.Text);
                expressionable.Or(p => p.usercode == par.Text);
                expressionable.Or(p => p.pycode == par.Text);
                expressionable.And(p => p.sonnum == 0);
            }
            else
            {
                int level = par.Parid.IsNullOrEmpty() ? 1 : (par.Parid.Length / 5) + 1;
                expressionable.AndIF(par.IsTree, p => p.level == level);
                expressionable.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            expressionable.And(p => p.deleted == false);
            // The sid filter applies only when Sid is positive. A Sid of 0 or below leaves it out,
            // so rows under any sid can match.
            expressionable.AndIF(par.Sid > 0, p => p.sid == par.Sid);
            string functionName = "F_GetManDetailKType";
            return DbManger.Queryable<S3_Bas_Stock_Db>().Where(expressionable.ToExpression()).
                InnerJoin(DbManger.SqlQueryable<BaseInfoLimitsScope_Db>($"SELECT  KID as id FROM dbo.{functionName}({LoginUserInfo.UserID})"), (p1, p2) => p1.kid == p2.id).
                Select((p1, p2) => new { id = p1.kid, typeid = p1.typeid, parid = p1.parid, usercode = p1.usercode, fullname = p1.fullname, sonnum = p1.sonnum, level = p1.level }).First();
        }

        /// <summary>
        /// The item lookup resolves ISimpleSelecterService from the IoC container on every call. It
        /// returns a DataRow rather than the anonymous shape used by the other lookups.
        /// </summary>
        public dynamic FindAcItem(BaseInfoSelecterParams par)
        {
            var simpleSelecterService = System.IocManager.Resolve<ISimpleSelecterService>();
            DataTable dataTable = simpleSelecterService.GetAcItemData(par);
            // Only an exact single-row result is accepted. A null table, zero rows, or two or more
            // rows (an ambiguous text) all return null, so the caller gets no row at all.
            if (dataTable != null && dataTable.Rows.Count == 1) return dataTable.Rows[0];
            return null;
        }


    }
}
