/*
 * A configuration entry whose four settings live in the base ConfigurationElement's indexer under
 * the attribute names name, pattern, value and enabled; each property only casts what it reads and
 * stores what it is given.
 */
using System.Configuration;

namespace Esnek.BLL.WebControls
{
    /// <summary>
    /// One entry of a PatternValueCollection: a pattern, the value that goes with it, and the
    /// Name the collection keys it by.
    /// </summary>
    public class PatternValueElement : ConfigurationElement
    {
        public PatternValueElement()
        {
        }

        public PatternValueElement(string pattern, string name, string value, bool enabled)
        {
            Pattern = pattern;
            Name = name;
            Value = value;
            Enabled = enabled;
        }

        /// <summary>
        /// IsKey marks Name as the key the collection identifies this entry by.
        /// </summary>
        [ConfigurationProperty("name", IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("pattern")]
        public string Pattern
        {
            get { return (string)this["pattern"]; }
            set { this["pattern"] = value; }
        }

        [ConfigurationProperty("value")]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }

        /// <summary>
        /// An enabled attribute left out reads back as true through DefaultValue, so the bool cast
        /// gets a value.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }
    }
}
