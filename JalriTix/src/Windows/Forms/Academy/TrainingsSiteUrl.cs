/*
 * Adds a description, meta tags, a viewed flag and a title to a sitemap URL entry, each written as
 * its own child element.
 */
using JalriTix.Web.Sitemap;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Academy
{
    public class TrainingsSiteUrl : SiteUrl
    {
        private string description;
        private string metatags;
        private bool viewed;
        private string title;

        [XmlElement("desc")]
        public string Description { get => this.description; set => this.description = value; }

        [XmlElement("meta")]
        public string Metatags { get => this.metatags; set => this.metatags = value; }

        /// <summary>
        /// As a bool, an entry that was never set reads false and is serialized as false.
        /// </summary>
        [XmlElement("viewed")]
        public bool Viewed { get => this.viewed; set => this.viewed = value; }

        [XmlElement("title")]
        public string Title { get => this.title; set => this.title = value; }

    }
}
