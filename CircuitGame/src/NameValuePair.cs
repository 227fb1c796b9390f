/*
 * Holds one name and an untyped value, which NameValuePairData.AddNVPair stores under that name,
 * replacing any earlier value.
 */
using System;

namespace CircuitGame
{
    /// <summary>
    /// One named value, for NameValuePairData.AddNVPair.
    /// </summary>
    [Serializable]
    public class NameValuePair
    {
        public string Name;
        /// <summary>
        /// A null value round-trips through ToXml and FromXml as null.
        /// </summary>
        public object Value;

        public NameValuePair(string Name, object Value)
        {
            this.Name = Name;
            this.Value = Value;
        }
    }
}
