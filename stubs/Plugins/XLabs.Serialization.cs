// Stand-in for XLabs.Serialization: IJsonSerializer, and its Json.NET implementation that hands
// the work on to Newtonsoft.Json.
namespace XLabs.Serialization
{
    public interface IJsonSerializer
    {
        string Serialize<T>(T obj);
        T Deserialize<T>(string data);
    }
}

namespace XLabs.Serialization.JsonNET
{
    public class JsonSerializer : IJsonSerializer
    {
        public string Serialize<T>(T obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj);

        public T Deserialize<T>(string data) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(data);
    }
}
