/*
 * Internal class with only an empty constructor and no state.
 */
namespace GartaDor.SDK.Entitys
{ 
    internal class VerificaDogInfoEntity
    {
        public VerificaDogInfoEntity()
        {
        }
    }
}
