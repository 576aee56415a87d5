/*
 * Root of a news sitemap, serialized as urlset in the sitemap namespace with one url element for
 * each NewsSiteMap entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalriTix.Web.Sitemap
{
    [XmlRootAttribute("urlset", Namespace = "http://www.sitemaps.org/schemas/sitemap/0.9")]
    public class GoogleNewsSiteMap
    {
        /// <summary>
        /// Prefix and URI of the news namespace; the URI matches the namespace on NewsSiteMap's
        /// news element.
        /// </summary>
        internal const string NamespacePrefix = "n";

        internal const string NamespaceUri = "http://www.google.com/schemas/sitemap-news/0.9";

        private List<NewsSiteMap> items;


        [XmlElement("url")]
        public List<NewsSiteMap> List { get => this.items; }
    }
}
