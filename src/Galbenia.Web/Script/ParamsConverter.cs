using Galbenia.Web.Ajax;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Converts the page's parameters (posted as JSON under Name) to the types the controller
    /// asks for.
    /// </summary>
    public class ParamsConverter
    {
        private readonly JavaScriptSerializer serializer;

        public ParamsConverter(JavaScriptSerializer serializer, string name)
        {
            this.serializer = serializer;
            this.Name = name;
        }

        public string Name { get; private set; }

        public T ConvertToType<T>(object value)
        {
            return this.serializer.ConvertToType<T>(value);
        }
    }
}
