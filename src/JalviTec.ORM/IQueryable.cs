using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;

namespace JalviTec.ORM
{
    /// <summary>
    /// 查询相关的接口定义
    /// </summary>
    public interface IQueryable<T>
    {
        /// <summary>
        /// 描述: 执行SQL之后，返回的结果是一个对应的对象集合
        /// 使用: context.Queryable使用变量是由具体的实现者提供的
        /// </summary>
        /// <returns></returns>
        List<T> ToList();

        /// <summary>
        /// 描述: 执行SQL之后，返回的结果是一个对应的对象集合
        /// 使用: context.Queryable使用变量是由具体的实现者提供的
        /// </summary>
        /// <returns></returns>
        DataTable ToDataTable();

        /// <summary>
        /// 描述: 执行SQL之后，获取SQL SELECT 语句
        /// 使用: context.Queryable使用变量是由具体的实现者提供的
        /// </summary>
        /// <returns></returns>
        string ToSqlString();

        /// <summary>
        /// 描述: 将当前查询合并为子查询表
        /// </summary>
        /// <returns></returns>
        IQueryable<T> MergeTable();

        /// <summary>
        /// 描述: 与父级记录ID为Ro级的进行关联
        /// 使用: context.Queryable使用变量是由具体的实现者提供的
        /// </summary>
        /// <param name="childPropertyName"></param>
        /// <param name="parentIdPropertyName"></param>
        /// <param name="rootValue"></param>
        /// <param name="primaryKeyPropertyName"></param>
        /// <returns></returns>
        List<T> ToTree(string childPropertyName, string parentIdPropertyName, object rootValue, string primaryKeyPropertyName);

        /// <summary>
        /// 描述: 与父级记录ID为null级的进行关联
        /// 使用: context.Queryable使用变量是由具体的实现者提供的
        /// </summary>
        /// <param name="childListExpression"></param>
        /// <param name="parentIdExpression"></param>
        /// <returns></returns>
        List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue);

        /// <summary>
        /// 描述: 与主键ID为Null级的进行关联
        /// 使用: context.Queryable使用变量是由具体的实现者提供的
        /// </summary>
        /// <param name="childListExpression"></param>
        /// <param name="parentIdExpression"></param>
        /// <param name="rootValue"></param>
        /// <param name="primaryKeyExpression"></param>
        /// <returns></returns>
        List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue, Expression<Func<T, object>> primaryKeyExpression);

        /// <summary>
        /// 描述: 格局父级树查询结果，如果子级上所有结果都是Null的时
        /// 候取其值，将其作为子级进行关联，比如,rootValue={1,2,3},
        /// 在SQL查询中有存在ParentId为1,2,3,4,5,15,28的记录时，以
        /// Id为1,2,3,4,5,15,28的记录作为父级进行相关联
        /// </summary>
        /// <param name="childListExpression">父级关联子级的相关对象名称</param>
        /// <param name="parentIdExpression">子级上关联父级的相关字段名称</param>
        /// <param name="rootValue">父级树的基础字段名称</param>
        /// <param name="childIds">包含子级上未找到的其它对象,即上级查该处树现递归条件中的不存在的值</param>
        /// <returns></returns>
        List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue, object[] childIds);

        /// <summary>
        /// 描述: 格局父级树查询结果，如果子级上所有结果都是Null的时
        /// 候取其值，将其作为子级进行关联，比如,rootValue={1,2,3},
        /// 在SQL查询中有存在ParentId为1,2,3,4,5,15,28的记录时，以
        /// Id为1,2,3,4,5,15,28的记录作为父级进行相关联
        /// </summary>
        /// <param name="childListExpression">父级关联子级的相关对象名称</param>
        /// <param name="parentIdExpression">子级上关联父级的相关字段名称</param>
        /// <param name="rootValue">父级树的基础字段名称</param>
        /// <param name="primaryKeyExpression">父级主键Min(PrimaryKey) Max(PrimaryKey)为childIds中的值</param>
        /// <param name="childIds">包含子级上未找到的其它对象,即上级查该处树现递归条件中的不存在的值</param>
        /// <returns></returns>
        List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue, object[] childIds, Expression<Func<T, object>> primaryKeyExpression);

        /// <summary>
        /// 描述: 返回指定对象树的父节点关系集合，通过这个返回值您可以就可以得到一个基础对象树的祖先集合
        /// 使用: Queryable~ToParentList~ParentIdExpression~PrimaryKeyValue
        /// </summary>
        /// <param name="parentIdExpression">关联字段</param>
        /// <param name="primaryKeyValue">当前对象主键ID值，通过指定父级关联的字段进行找上级</param>
        /// <returns></returns>
        List<T> ToParentList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue);

        /// <summary>
        /// 描述: 返回指定对象树的父节点关系集合，通过这个返回值您可以就可以得到一个基础对象树的祖先集合
        /// 使用: Queryable~ToParentList~ParentIdExpression~PrimaryKeyValue
        /// </summary>
        /// <param name="parentIdExpression">关联字段</param>
        /// <param name="primaryKeyValue">当前对象主键ID值，通过指定父级关联的字段进行找上级</param>
        /// <param name="parentWhereExpression">指定返回父节点的值需要满足的条件</param>
        /// <returns></returns>
        List<T> ToParentList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue, Expression<Func<T, bool>> parentWhereExpression);

        /// <summary>
        /// 描述: 返回指定对象树的所有子集合，通过这个返回值您可以就可以得到一个基础对象树的子节点集合
        /// 使用: Queryable~ToChildList~ParentIdExpression~PrimaryKeyValue
        /// </summary>
        /// <param name="parentIdExpression">关联字段</param>
        /// <param name="primaryKeyValue">当前对象主键ID值，通过指定的关联父级的字段进行找下级</param>
        /// <param name="isContainOneself">是否包含自己级，默认包含</param>
        /// <returns></returns>
        List<T> ToChildList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue, bool isContainOneself = true);

        /// <summary>
        /// 描述: 返回指定对象树的所有子集合，通过这个返回值您可以就可以得到一个基础对象树的子节点集合
        /// 使用: Queryable~ToChildList~ParentIdExpression~PrimaryKeyValues
        /// </summary>
        /// <param name="parentIdExpression">关联字段</param>
        /// <param name="primaryKeyValues">当前对象主键ID值，通过指定的关联父级的字段进行找下级,可指定多个值</param>
        /// <param name="isContainOneself">是否包含自己级，默认包含</param>
        /// <returns></returns>
        List<T> ToChildList(Expression<Func<T, object>> parentIdExpression, object[] primaryKeyValues, bool isContainOneself = true);

        /// <summary>
        /// 描述: 返回对象的统计值
        /// 使用: context.Queryable使用变量是由具体的实现者提供的
        /// </summary>
        /// <returns></returns>
        int Count();

        /// <summary>
        /// 描述: 返回对象的统计值
        /// 使用: context.Queryable使用变量是由具体的实现者提供的
        /// </summary>
        /// <returns></returns>
        int Count(Expression<Func<T, bool>> expression);

        /// <summary>
        /// 描述: 返回一条记录，如果未查询到则为Null值
        /// </summary>
        /// <returns></returns>
        T Single();

        /// <summary>
        /// 描述: 返回一条记录，如果未查询到则为Null值
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        T Single(Expression<Func<T, bool>> expression);

        /// <summary>
        /// 描述: 返回一个集合的第一条记录，如果为空则为Null值
        /// </summary>
        /// <returns></returns>
        T First();

        /// <summary>
        /// 描述: 返回一个集合的第一条记录，如果为空则为Null值
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        T First(Expression<Func<T, bool>> expression);

        /// <summary>
        /// 描述: 在执行ToList时跳过若干数据
        /// 使用: context.Queryable.Skip(10).ToList()
        /// </summary>
        /// <param name="index">要跳过的数据量</param>
        /// <returns></returns>
        IQueryable<T> Skip(int index);

        /// <summary>
        /// 描述: 最多获取指定条数的记录
        /// 使用: context.Queryable.Take(10).ToList()
        /// </summary>
        /// <param name="num">获取的数据量</param>
        /// <returns></returns>
        IQueryable<T> Take(int num);

        /// <summary>
        /// 描述: 使用指定数据库的数据表管理数据
        /// 使用: context.Queryable.Take(10).ToList()
        /// </summary>
        /// <returns></returns>
        IQueryable<T> Distinct();

        /// <summary>
        /// 选择别名数据表
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        IQueryable<T> AS(string tableName);

        /// <summary>
        /// 描述: 查看是否有满足条件的记录
        /// 使用: context.Queryable.Order(10).ToList()
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        bool Any(Expression<Func<T, bool>> expression);

        /// <summary>
        /// 描述: 查看是否有满足条件的记录
        /// 使用: context.Queryable.Order(10).ToList()
        /// </summary>
        /// <returns></returns>
        bool Any();

        /// <summary>
        /// 描述: 对于数据查询结果求最大值，比如相应的OrderId
        /// 使用: context.Queryable.Order(10).ToList()
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="maxField"></param>
        /// <returns></returns>
        TResult Max<TResult>(string maxField);

        /// <summary>
        /// 描述: 对于数据查询结果求最大值，比如相应的OrderId
        /// 使用: context.Queryable.Order(10).ToList()
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="expression"></param>
        /// <returns></returns>
        TResult Max<TResult>(Expression<Func<T, TResult>> expression);

        /// <summary>
        /// 描述: 对于数据查询结果求最小值，比如相应的OrderId
        /// 使用: context.Queryable.Order(10).ToList()
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="minField"></param>
        /// <returns></returns>
        TResult Min<TResult>(string minField);

        /// <summary>
        /// 描述: 对于数据查询结果求最小值，比如相应的OrderId
        /// 使用: context.Queryable.Order(10).ToList()
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="expression"></param>
        /// <returns></returns>
        TResult Min<TResult>(Expression<Func<T, TResult>> expression);

        /// <summary>
        /// 描述: 对于数据查询结果求和，比如相应的OrderId
        /// 使用: context.Queryable.Order(10).ToList()
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="sumField"></param>
        /// <returns></returns>
        TResult Sum<TResult>(string sumField);

        /// <summary>
        /// 描述: 对于数据查询结果求和，比如相应的OrderId
        /// 使用: context.Queryable.Order(10).ToList()
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="expression"></param>
        /// <returns></returns>
        TResult Sum<TResult>(Expression<Func<T, TResult>> expression);

        /// <summary>
        /// 描述: 需要去查询那些字段，默认是*,可以实现查询部分字段的类型
        /// 使用: context.SqlQueryable...select("new(id,name)")
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="expression"></param>
        /// <returns></returns>
        IQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression);

        /// <summary>
        /// 指定查询哪些表达式,参数为一个SqlFunc表达式
        /// </summary>
        /// <param name="select"></param>
        /// <returns></returns>
        IQueryable<T> Select(string select);

        /// <summary>
        /// Having过滤语句，与只与指定的字段相关，满足Where后的条件才有效
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        IQueryable<T> Having(Expression<Func<T, bool>> expression);

        /// <summary>
        /// Having过滤语句的条件判断
        /// </summary>
        /// <param name="isHaving">满足条件开启语句，不满足将忽视</param>
        /// <param name="expression"></param>
        /// <returns></returns>
        IQueryable<T> HavingIF(bool isHaving, Expression<Func<T, bool>> expression);

        /// <summary>
        /// Having过滤语句的条件判断
        /// </summary>
        /// <param name="whereString">查询语句的条件语句，只增加and关系，如果为or关系，请在语句中加括号，实现高级类型，如：(Age > 10 or Age < 18)</param>
        /// <param name="parameters">Dapper://[new { name="value" }] / Adonet://[new List<DbParameter>() { new SqlParameter("@name", "value") }]</param>
        /// <returns></returns>
        IQueryable<T> Having(string whereString, object parameters = null);

        /// <summary>
        /// LINQ 灵魂语句之Where
        /// </summary>
        /// <param name="expression">Lambda表达式描述的是一个查询集合的条件</param>
        /// <returns></returns>
        IQueryable<T> Where(Expression<Func<T, bool>> expression);

        /// <summary>
        /// SQL直接编写Where的语句
        /// </summary>
        /// <param name="whereString">查询语句的条件语句，只增加and关系，如果为or关系，请在语句中加括号，实现高级类型，如：(Age > 10 or Age < 18)</param>
        /// <param name="parameters">Dapper://[new { name="value" }] / Adonet://[new List<DbParameter>() { new SqlParameter("@name", "value") }]</param>
        /// <returns></returns>
        IQueryable<T> Where(string whereString, object parameters = null);

        /// <summary>
        /// 查询条件的添加
        /// </summary>
        /// <param name="isWhere">判断条件是否满足，只有在满足条件的情况下才会拼接条件</param>
        /// <param name="expression">Lambda表达式描述的是一个查询集合的条件</param>
        /// <returns></returns>
        IQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);

        /// <summary>
        /// 查询条件
        /// </summary>
        /// <param name="isWhere">判断条件是否满足，只有在满足条件的情况下才会拼接条件</param>
        /// <param name="whereString">查询语句的条件语句，只增加and关系，如果为or关系，请在语句中加括号，实现高级类型，如：(Age > 10 or Age < 18)</param>
        /// <param name="parameters">Dapper://[new { name="value" }] / Adonet://[new List<DbParameter>() { new SqlParameter("@name", "value") }]</param>
        /// <returns></returns>
        IQueryable<T> WhereIF(bool isWhere, string whereString, object parameters = null);

        /// <summary>
        /// LINQ 灵魂语句之Group By
        /// </summary>
        /// <param name="expression">Lambda表达式，多个栏位用’，描述需要过滤的栏位，如order=> new {order,order.Age}</param>
        /// <returns></returns>
        IQueryable<T> GroupBy(Expression<Func<T, object>> expression);

        /// <summary>
        /// LINQ 灵魂语句之Group By
        /// </summary>
        /// <param name="groupFileds">需要查询的字段，如：t.ID,t.Age,t.Name</param>
        /// <returns></returns>
        IQueryable<T> GroupBy(string groupFileds);

        /// <summary>
        /// LINQ 灵魂语句之Group By
        /// </summary>
        /// <param name="isGroupBy">满足指定的条件才会被过滤，否则会被忽视</param>
        /// <param name="expression">Lambda表达式，多个栏位用’，描述需要过滤的栏位，如order=> new {order,order.Age}</param>
        /// <returns></returns>
        IQueryable<T> GroupByIF(bool isGroupBy, Expression<Func<T, object>> expression);

        /// <summary>
        /// LINQ 灵魂语句之Group By
        /// </summary>
        /// <param name="isGroupBy">满足指定的条件才会被过滤，否则会被忽视</param>
        /// <param name="groupFields">需要查询的字段，如：t.ID,t.Age,t.Name</param>
        /// <returns></returns>
        IQueryable<T> GroupByIF(bool isGroupBy, string groupFields);

        /// <summary>
        /// SQL中的Order By语句，可以指定升序或者降序
        /// </summary>
        /// <param name="orderByFields">order by orderByFields</param>
        /// <returns></returns>
        IQueryable<T> OrderBy(string orderByFields);

        /// <summary>
        /// SQL中的Order By语句，可以指定升序或者降序
        /// </summary>
        /// <param name="orderByFields">order by orderByFields</param>
        /// <returns></returns>
        IQueryable<T> OrderByIF(bool isOrderBy, string orderByFields);

        /// <summary>
        /// SQL中的Order By语句，可以指定升序或者降序，Lambda表达式类型
        /// </summary>
        /// <param name="expression">Lambda类型，比如new {t.ID, t.Age}</param>
        /// <returns></returns>
        IQueryable<T> OrderBy(Expression<Func<T, object>> expression);

        /// <summary>
        /// SQL中的Order By语句，可以指定升序或者降序，Lambda表达式类型
        /// </summary>
        /// <param name="expression">Lambda类型，比如new {t.ID, t.Age}</param>
        /// <returns></returns>
        IQueryable<T> OrderByDescending(Expression<Func<T, object>> expression);

        /// <summary>
        /// SQL中的Order By语句，可以指定升序或者降序，Lambda表达式类型
        /// </summary>
        /// <param name="isOrderBy">满足条件后才会处理，否则将忽视</param>
        /// <param name="expression">Lambda类型，比如new {t.ID, t.Age}</param>
        /// <returns></returns>
        IQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression);

        /// <summary>
        /// SQL中的Order By语句，可以指定升序或者降序，Lambda表达式类型
        /// </summary>
        /// <param name="isOrderBy">满足条件后才会处理，否则将忽视</param>
        /// <param name="expression">Lambda类型，比如new {t.ID, t.Age}</param>
        /// <returns></returns>
        IQueryable<T> OrderByDescendingIF(bool isOrderBy, Expression<Func<T, object>> expression);

        #region 表关联查询相关的操作 Join 可以创建两个双表关联，或者三表关联，也支持跨库，如果直接C库作为基表，自库作为
        /// <summary>
        /// LINQ 灵魂语句之关联查询
        /// </summary>
        /// <param name="joinExpression">需要查询的字段集合</param>
        /// <typeparam name="T2">关联类型</typeparam>
        /// <returns></returns>
        IQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression);
        /// <summary>
        /// LINQ 灵魂语句之关联查询
        /// </summary>
        /// <param name="joinExpression">需要查询的字段集合</param>
        /// <typeparam name="T2">关联类型</typeparam>
        /// <returns></returns>
        IQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression);
        #endregion
    }
}
