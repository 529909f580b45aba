using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// F2xp is the base for almost of F2xp entities.
    /// </summary>
    public abstract class LibF2xp : IF2xp
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public LibF2xp()
        {
            // Every instance starts with an empty identifier; only derived classes can assign one.
            F2XpOid = Guid.Empty;
        }
        /// <summary>
        /// Unique Identifier
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Guid F2XpOid { get; protected set; }



        /// <summary>
        /// Serialize the object content, override if necessary
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public string Serialize<T>()
        {
            // T is unused; the runtime type of this object is serialized, and properties marked
            // JsonIgnore are skipped.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// LibSerializableObj with a generic Deserialize, payload is a JSON
    /// </summary>
    public class F2xpJsonDeserializer
    {
        /// <summary>
        /// Deserialize based on Type T and a JSON content
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonResponse"></param>
        /// <returns></returns>
        public T Deserialize<T>(string jsonResponse)
        {
            try
            {
                // Malformed JSON returns default(T) instead of throwing, so a null result can mean
                // either a parse failure or a JSON null.
                return JsonConvert.DeserializeObject<T>(jsonResponse);
            }
            catch
            {
                return default(T);
            }

        }
    }

}
