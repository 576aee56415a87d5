/*
 * Groups DataCollectorObject entries into lists keyed by a string. The lists are reached through
 * one dictionary property that callers can read or replace.
 */
using System.Collections.Generic;

namespace JalriTix.Utils
{
    public class DataCollector
    {
        private Dictionary<string, List<DataCollectorObject>> dict = new Dictionary<string, List<DataCollectorObject>>();

        /// <summary>
        /// Setting this replaces the whole dictionary, and the setter does not reject null.
        /// </summary>
        public Dictionary<string, List<DataCollectorObject>> DataCollection { get => this.dict; set => this.dict = value; }
    }

}
