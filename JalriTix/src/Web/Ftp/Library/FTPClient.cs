/*
 * Holds FTP connection settings as plain strings that start as null: host, user, password and
 * current directory.
 */
using System.Windows.Forms;

namespace JalriTix.Web.Ftp.Library
{
    public class FTPclient
    {
        private string host = null;
        private string user = null;
        private string pass = null;
        private string currentDirectory = null;

        /// <summary>
        /// Fixed 14-digit pattern of year, month, day, 24-hour hour, minute and second with no
        /// separators.
        /// </summary>
        private string dateTimeFormat = "yyyyMMddHHmmss";

        public string Hostname { get => this.host; set => this.host = value; }
        public string Username { get => this.user; set => this.user = value; }
        public string Password { get => this.pass; set => this.pass = value; }
        public string CurrentDirectory { get => this.currentDirectory; set => this.currentDirectory = value; }
    }
}
