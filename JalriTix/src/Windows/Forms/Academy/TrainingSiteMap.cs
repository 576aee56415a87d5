/*
 * Extends the sitemap root with a last-update date and a list of training entries written as
 * contenturl elements. These sit alongside the url list inherited from GoogleSiteMap.
 */
using JalriTix.Web.Sitemap;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Academy
{
    [XmlRootAttribute("urlset", Namespace = "http://www.sitemaps.org/schemas/sitemap/0.9")]
    public class TrainingSiteMap : GoogleSiteMap
    {
        /// <summary>
        /// Readonly and created up front, so Content is never null and XmlSerializer adds
        /// deserialized entries through the getter.
        /// </summary>
        private readonly List<TrainingsSiteUrl> items = new List<TrainingsSiteUrl>();
        private DateTime? lastUpdated;

        [XmlElement("lastupdate")]
        public DateTime? LastUpdated { get => this.lastUpdated; set => this.lastUpdated = value; }

        [XmlElement("contenturl")]
        public List<TrainingsSiteUrl> Content
        {
            get
            {
                return this.items;
            }
        }

    }
}
