// Stand-in for the JsonFx JSON library: JsonReader and JsonWriter hand on to System.Text.Json with
// public fields included and member names as written; text that does not parse throws.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static T Deserialize<T>(string value)
        {
            return JsonSerializer.Deserialize<T>(value, Options);
        }
    }

    public class JsonWriter
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value, value.GetType(), Options);
        }
    }
}
