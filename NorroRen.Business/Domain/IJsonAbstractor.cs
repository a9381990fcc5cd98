/*
 * Serializes objects to strings and back into a caller-chosen type.
 */
using System.Collections.Generic;

namespace NorroRen.Business.Domain
{
    public interface IJsonAbstractor
    {
        string Serializer(object value);

        /// <summary>
        /// Dictionary is the type parameter's name here, not the collection class.
        /// </summary>
        Dictionary Deserializer<Dictionary>(string value);
    }
}
