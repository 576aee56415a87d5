/*
 * Describes one view in which a database change happened: an id, the owning IndexContainer, start
 * and end points, a description and a view name. XML attributes choose which properties are
 * stored. Browsable(false) hides the id, container and points from the property grid, and numbered
 * categories order the rest. StartImage and EndImage are computed from the container on each read
 * and are never stored.
 */
using System;
using System.Windows.Forms;
using JalriTix.Mathematics.GeoLib;
using JalriTix.Windows.Forms.Index;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Index
{
    [Description("Ansicht, bei der eine Datenbankänderung erfolgte.")]
    public class IndexViewObject
    {
        private Guid myguid;
        private IndexContainer container;
        private Point3D startPoint;
        private Point3D endPoint;
        private string description;
        private string viewName;

        [Browsable(false), XmlElement("guid")]
        public Guid Myguid { get => this.myguid; set => this.myguid = value; }

        /// <summary>
        /// XmlIgnore keeps this back-reference out of the XML, so after deserializing it is null
        /// until assigned again, and both image flags then read false.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public IndexContainer Container { get => this.container; set => this.container = value; }

        [XmlElement("startpoint"),Browsable(false)]
        public Point3D StartPoint { get => this.startPoint; set => this.startPoint = value; }

        [Browsable(false), XmlElement("endpoint")]
        public Point3D EndPoint { get => this.endPoint; set => this.endPoint = value; }

        /// <summary>
        /// The numeric prefixes in DisplayName and Category make the property grid, which sorts by
        /// text, show these entries in that order.
        /// </summary>
        [DisplayName("1 Startbild"), Description("Ein Bild vom Zustand vor der Änderung ist vorhanden"), XmlIgnore, Category("2 Images"), ReadOnly(true)]
        public bool StartImage
        {
            get
            {
                // True only when a container is set and its UpdateStartImage is not null; with no
                // container it returns false instead of throwing.
                return (this.Container != null && this.Container.UpdateStartImage != null);
            }
        }

        [XmlIgnore, DisplayName("2 Endbild"), Category("2 Images"), ReadOnly(true), Description("Ein Bild vom Endzustand nach der Änderung ist vorhanden")]
        public bool EndImage
        {
            get
            {
                // Same check as StartImage, but against the container's UpdatedEndImage.
                return (this.Container != null && this.Container.UpdatedEndImage != null);
            }
        }

        [XmlElement("description")]
        [Description("Die Beschreibung zum Änderungsbereich"), DisplayName("3 Beschreibung"), ReadOnly(false), Category("1 General")]
        public string Description { get => this.description; set => this.description = value; }

        [XmlElement("view")]
        [DisplayName("1 Ansicht"), ReadOnly(false), Description("Der CAD Name der Ansicht"), Category("1 General")]
        public string ViewName { get => this.viewName; set => this.viewName = value; }
    }
}
