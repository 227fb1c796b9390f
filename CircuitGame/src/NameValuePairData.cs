using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace CircuitGame
{
    /// <summary>
    /// A string-keyed bag of option and state values (bool, int, float, Area, DateTime ...). A
    /// missing name reads as null, false or 0; SetValue returns the bag so callers can write
    /// "x.States = x.States.SetValue(name, value)".
    /// </summary>
    [Serializable]
    public class NameValuePairData
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string Name]
        {
            get
            {
                object value;
                values.TryGetValue(Name, out value);
                return value;
            }
            set { values[Name] = value; }
        }

        public NameValuePairData SetValue(string Name, object Value)
        {
            this[Name] = Value;
            return this;
        }

        public bool HasEntry(string Name)
        {
            return values.ContainsKey(Name);
        }

        public bool TryGetValue(string Name, out object Value)
        {
            return values.TryGetValue(Name, out Value);
        }

        /// <summary>
        /// A missing entry counts as false, so the first toggle stores true.
        /// </summary>
        public void ToggleBoolValue(string Name)
        {
            SetValue(Name, !GetValueAsBool(Name));
        }

        public bool GetValueAsBool(string Name)
        {
            return Convert.ToBoolean(this[Name]);
        }

        public int GetValueAsInt32(string Name)
        {
            return Convert.ToInt32(this[Name]);
        }

        public void RemoveEntry(string Name)
        {
            values.Remove(Name);
        }

        public void Clear()
        {
            values.Clear();
        }

        /// <summary>
        /// Stores the pair's value under its name, replacing an earlier value of that name.
        /// </summary>
        public void AddNVPair(NameValuePair Pair)
        {
            SetValue(Pair.Name, Pair.Value);
        }

        /// <summary>
        /// One child element per entry, named "NVPair", with the value's type so that FromXml gives
        /// back the same values (an entry without a type is null).
        /// </summary>
        internal XElement ToXml(string ElementName)
        {
            XElement element = new XElement(ElementName);
            foreach (KeyValuePair<string, object> pair in values)
            {
                XElement pairElement = new XElement("NVPair", new XAttribute("Name", pair.Key));
                if (pair.Value != null)
                {
                    pairElement.Add(new XAttribute("Type", pair.Value.GetType().FullName));
                    pairElement.Value = pair.Value is DateTime ? ((DateTime)pair.Value).ToString("o") : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
                element.Add(pairElement);
            }
            return element;
        }

        /// <summary>
        /// Reads what ToXml wrote; a missing element gives an empty bag, and a type this assembly
        /// doesn't know keeps the value as a string.
        /// </summary>
        internal static NameValuePairData FromXml(XElement Element)
        {
            NameValuePairData data = new NameValuePairData();
            if (Element == null)
            {
                return data;
            }
            foreach (XElement pairElement in Element.Elements("NVPair"))
            {
                string typeName = (string)pairElement.Attribute("Type");
                Type type = typeName == null ? null : Type.GetType(typeName);
                object value = null;
                if (type == null)
                {
                    value = typeName == null ? null : pairElement.Value;
                }
                else if (type.IsEnum)
                {
                    value = Enum.Parse(type, pairElement.Value);
                }
                else if (type == typeof(DateTime))
                {
                    value = DateTime.Parse(pairElement.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                else
                {
                    value = Convert.ChangeType(pairElement.Value, type, CultureInfo.InvariantCulture);
                }
                data[(string)pairElement.Attribute("Name")] = value;
            }
            return data;
        }
    }
}
