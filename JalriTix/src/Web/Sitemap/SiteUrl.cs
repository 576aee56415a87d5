/*
 * One url entry of a plain sitemap: location, an optional news string in the news namespace, a
 * last-modified date and a change frequency. All of them are set freely without checks.
 */
using System;
using System.Xml.Serialization;

namespace JalriTix.Web.Sitemap
{
    public class SiteUrl
    {
        private string location;
        /// <summary>
        /// Held as a plain string, while NewsSiteMap uses a structured object under the same
        /// element name and namespace.
        /// </summary>
        private string news;
        private DateTime? lastModified;
        private string changefreq;

        [XmlElement("loc")]
        public string Location { get => this.location; set => this.location = value; }

        [XmlElement(Namespace = "http://www.google.com/schemas/sitemap-news/0.9", ElementName = "news")]
        public string News { get => this.news; set => this.news = value; }

        /// <summary>
        /// Gibt an wann die URL zu letzt geändert wurde
        /// </summary>
        [XmlElement("lastmod")]
        public DateTime? LastModified { get => this.lastModified; set => this.lastModified = value; }
        /// <summary>
        /// Free text; no set of allowed frequency values is enforced.
        /// </summary>
        [XmlElement("changefreq")]
        public string ChangeFrequency { get => this.changefreq; set => this.changefreq = value; }
    }
}
