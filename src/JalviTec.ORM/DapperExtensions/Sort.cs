/*
 * Carries a property name and a direction for ordering results.
 */
namespace JalviTec.ORM.DapperExtensions
{
    public class Sort:ISort
    {
        public string PropertyName {get;set;}
        public bool Ascending { get; set; }
        
    }
}
