// Stand-in for the TinyJSON library: JSON.Load and Variant with only the members the model importer
// calls, on System.Text.Json. A missing key throws KeyNotFoundException, as TinyJSON does.
using System.Text.Json;

namespace TinyJSON
{
    public static class JSON
    {
        public static Variant Load(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return new Variant(doc.RootElement.Clone());
            }
        }
    }

    public class Variant
    {
        readonly JsonElement element;

        internal Variant(JsonElement element)
        {
            this.element = element;
        }

        public Variant this[string key]
        {
            get { return new Variant(element.GetProperty(key)); }
        }

        public Variant this[int index]
        {
            get { return new Variant(element[index]); }
        }

        public int Count
        {
            get { return element.GetArrayLength(); }
        }

        public T Make<T>()
        {
            return element.Deserialize<T>();
        }
    }
}
