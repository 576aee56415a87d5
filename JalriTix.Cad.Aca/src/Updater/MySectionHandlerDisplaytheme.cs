/*
 * Reads a configuration section with five required string attributes: property set names, style
 * name, property names, object type name and excluded values. The three list attributes hold
 * comma-separated values that the helper methods split into ArrayLists. IsValidValue checks a
 * value against the excluded list.
 */
using System.Collections;
using System.Configuration;

namespace JalriTix.Cad.Aca.Updater
{
    public class MySectionHandlerDisplaytheme : ConfigurationSection
    {
        [ConfigurationProperty("propSets", IsRequired = true)]
        public string PropertySets
        {
            get
            {
                return (string)base["propSets"];
            }
        }

        [ConfigurationProperty("styleName", IsRequired = true)]
        public string StyleSetName
        {
            get
            {
                return (string)base["styleName"];
            }
        }

        [ConfigurationProperty("propNames", IsRequired = true)]
        public string PropertyNames
        {
            get
            {
                return (string)base["propNames"];
            }
        }

        [ConfigurationProperty("objectTypeName", IsRequired = true)]
        public string ObjectName
        {
            get
            {
                return (string)base["objectTypeName"];
            }
        }

        [ConfigurationProperty("propExcludeValues", IsRequired = true)]
        public string PropertyExcludeValues
        {
            get
            {
                return (string)base["propExcludeValues"];
            }
        }

        /// <summary>
        /// Splits on ',' without trimming, so "A, B" gives "A" and " B", and an empty attribute
        /// gives one empty entry.
        /// </summary>
        public ArrayList GetPropertysetnames()
        {
            ArrayList result = new ArrayList();

            foreach (string sValue in PropertySets.Split(','))
            {
                result.Add(sValue);
            }

            return result;
        }

        public ArrayList GetPropertyNames()
        {
            ArrayList result = new ArrayList();
            // Porperty names is a comma separated list
            foreach (string sValue in PropertyNames.Split(','))
            {
                result.Add(sValue);
            }
            return result;
        }

        /// <summary>
        /// The list is rebuilt on every call, so each IsValidValue call splits the attribute again.
        /// </summary>
        private ArrayList GetExcludeValues()
        {
            ArrayList result = new ArrayList();
            // Exclude values is a comma separated list
            foreach (string sValue in PropertyExcludeValues.Split(','))
            {
                result.Add(sValue);
            }
            return result;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. For example, with propExcludeValues "0,-", the
        /// value "-" is invalid while " -" and "x" are valid.
        /// </summary>
        public bool IsValidValue(string sValue)
        {
            if (GetExcludeValues().Contains(sValue))
            {
                return false;
            }
            return true;
        }
    }
}
