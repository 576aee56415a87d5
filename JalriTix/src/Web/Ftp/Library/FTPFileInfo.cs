/*
 * Read-only description of one FTP directory entry: name, path, entry type, size, timestamp and
 * permission string, plus a derived full name and extension.
 */
using System;
using System.Xml.Serialization;

namespace JalriTix.Web.Ftp.Library
{
    public class FTPFileInfo
    {
        /// <summary>
        /// Lower-case three-letter month abbreviations in calendar order, so index 0 is January and
        /// index 11 is December.
        /// </summary>
        private static string[] monthNames = { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };
        /// <summary>
        /// Joins path and filename with no separator, so path must already end with one; for
        /// example, path /pub/ and filename a.txt give /pub/a.txt.
        /// </summary>
        public string FullName { get => this.path + this.filename; }

        private string filename;
        public string Filename { get => this.filename;}

        private string path;
        public string Path { get => this.path; }

        private FTPFileInfo.DirectoryEntryTypes fileType;

        public FTPFileInfo.DirectoryEntryTypes FileType { get => this.fileType; }

        private long size;
        public long Size { get => this.size; }

        private DateTime fileDateTime;
        private string permission;
        public DateTime FileDateTime { get => this.fileDateTime; }
        public string Permission => this.permission;
        /// <summary>
        /// Path.GetExtension returns the extension with its leading dot, for example .txt, and an
        /// empty string when the name has none.
        /// </summary>
        public string Extension => System.IO.Path.GetExtension(this.filename);
        public string NameOnly => this.filename;

        public enum DirectoryEntryTypes
        {
            File,
            Directory
        }
    }
}
