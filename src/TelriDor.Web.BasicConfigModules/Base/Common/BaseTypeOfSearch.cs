namespace TelriDor.Web.BasicConfigModules.Base.Common
{
    /// <summary>
    /// 这里定义的是高级查询获取数据的区分
    /// </summary>
    public enum BaseTypeOfSearch
    {
        //商品
        Ptype = 1,
        //客户1
        Btype1 = 2,
        //客户2
        Btype2 = 3,
        //职员
        Etype = 4,
        //银行账号列表
        Atype1 = 5,
        //带选择器的银行账号列表
        Ktype = 6,
        //现金账户列表（现金科目下的账户）
        Atype2 = 7,
        //银行账户列表（银行存款科目下的账户）
        Atype3 = 8,
        //其他账户列表（现金和银行存款科目之外的账户）
        Atype4 = 9,
        //物流
        Ltype = 10,
        //部门列表
        DeptType = 12,
        //账户（只有现金账户和银行账户）
        Atype5 = 16,
        //省市
        Bas_AreaType = 18,
        //仓库
        Stype = 20,
        //客户供应商的注册属性
        Bas_PQItems = 21
    }
}
