// Stand-in replacement for the SqlSugar library: the insert of the new entities and the update of the stored ones.
namespace SqlSugar
{
    public class StorageableResult<T> where T : class, new()
    {
        public IInsertable<T> AsInsertable { get; internal set; }
        public IUpdateable<T> AsUpdateable { get; internal set; }
    }
}
