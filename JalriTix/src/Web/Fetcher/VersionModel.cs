/*
 * Plain settable record for one module's release data: module and product names, version, release
 * date, release notes and a download link, all held as strings without parsing or checks.
 */
using JalriTix.Utils.Version;
using System.Xml.Serialization;

namespace JalriTix.Web.Fetcher
{
    public class VersionModel
    {
        private string moduleName;
        private string currentVersion;
        private string lastReleaseDate;
        private string releaseNotes;
        private string downloadLink;
        private string productName;

        public string ModuleName { get => this.moduleName; set => this.moduleName = value; }

        /// <summary>
        /// Version and release date are kept as raw text, so any ordering or date arithmetic must
        /// parse them first.
        /// </summary>
        public string CurrentVersion { get => this.currentVersion; set => this.currentVersion = value; }

        public string LastReleaseDate { get => this.lastReleaseDate; set => this.lastReleaseDate = value; }

        public string ReleaseNotes { get => this.releaseNotes; set => this.releaseNotes = value; }

        public string DownloadLink { get => this.downloadLink; set => this.downloadLink = value; }

        public string ProductName { get => this.productName; set => this.productName = value; }
    }
}
