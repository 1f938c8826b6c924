namespace AC
{
    /// <summary>
    /// 数据操作: what a save does with the index row (1 添加, 2 修改), as the edit services keep
    /// it in a byte field.
    /// </summary>
    public static class DbOperation
    {
        public const byte Insert = 1;
        public const byte Update = 2;
    }
}
