using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace NorroRen.Business.Domain
{
    public class JsonAbstractor : IJsonAbstractor
    {
        /// <summary>
        /// An implemented method for serializing data from c# to a string.  Currently uses Json.Net
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Serializer(object value)
        {
            // Uses Json.Net default settings, so nulls are written and property names keep their
            // C# casing.
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// An implemented method for converting a string into a generic c# type
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Dictionary Deserializer<Dictionary>(string value)
        {
            return JsonConvert.DeserializeObject<Dictionary>(value);
        }
    }
}
