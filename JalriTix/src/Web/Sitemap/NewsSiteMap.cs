/*
 * Describes one url entry of a news sitemap: location, priority, last-modified date and a news
 * child element in the news namespace. NewsSiteMap_Publication holds a publication name and a
 * language.
 */
using System;
using System.Xml.Serialization;

namespace JalriTix.Web.Sitemap
{
    public class NewsSiteMap
    {
        private string location;
        /// <summary>
        /// Gibt die Prority für diese(n) URL/SiteMap an
        /// </summary>
        private string prority;
        private NewsSiteMap_News news;
        private DateTime? lastMod;
        /// <summary>
        /// The public parameterless constructor lets XmlSerializer create instances while reading.
        /// </summary>
        public NewsSiteMap()
        {

        }

        [XmlElement("loc")]
        public string Loc { get => this.location; set => this.location = value; }

        /// <summary>
        /// Priority is kept as text, so no numeric range check is applied here.
        /// </summary>
        [XmlElement("priority")]
        public string Priority { get => this.prority; set => this.prority = value; }

        [XmlElement("lastmod")]
        public DateTime? LastModified { get => this.lastMod; set => this.lastMod = value; }


        /// <summary>
        /// Written as news in the namespace that equals GoogleNewsSiteMap.NamespaceUri, so the news
        /// content sits apart from the sitemap namespace.
        /// </summary>
        [XmlElement(Namespace = "http://www.google.com/schemas/sitemap-news/0.9", ElementName = "news")]
        public NewsSiteMap_News NewsSiteMapNews { get => this.news; set => this.news = value; }
    }

    public class NewsSiteMap_Publication
    {

        private string name;
        private string language;

        [XmlElement("name")]
        public string Name { get => this.name; set => this.name = value; }

        [XmlElement("language")]
        public string Language { get => this.language; set => this.language = value; }

    }
}
