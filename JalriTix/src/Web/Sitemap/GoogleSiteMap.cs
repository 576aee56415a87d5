/*
 * Root of a standard sitemap, serialized as urlset with one url element for each SiteUrl.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalriTix.Web.Sitemap
{
    [XmlRootAttribute("urlset", Namespace = "http://www.sitemaps.org/schemas/sitemap/0.9")]
    public class GoogleSiteMap
    {
        /// <summary>
        /// Created once and readonly; callers add entries through Urls, and XmlSerializer adds
        /// deserialized entries through the getter.
        /// </summary>
        private readonly List<SiteUrl> urls = new List<SiteUrl>();

        [XmlElement("url")]
        public List<SiteUrl> Urls { get => this.urls; }
    }
}
