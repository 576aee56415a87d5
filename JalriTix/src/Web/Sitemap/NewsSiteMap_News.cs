using System;
using System.Xml.Serialization;

namespace JalriTix.Web.Sitemap
{
    /// <summary>
    /// The news element of a news sitemap url: publication, publication date and title, all in the
    /// news namespace.
    /// </summary>
    public class NewsSiteMap_News
    {
        [XmlElement("publication")]
        public NewsSiteMap_Publication Publication { get; set; }

        [XmlElement("publication_date")]
        public DateTime? PublicationDate { get; set; }

        [XmlElement("title")]
        public string Title { get; set; }
    }
}
