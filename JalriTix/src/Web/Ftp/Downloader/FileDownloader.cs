using System;
using System.Net;

namespace JalriTix.Web.Ftp.Downloader
{
    /// <summary>
    /// Download helper with progress and completion events and an optional proxy.
    /// </summary>
    public class FileDownloader
    {
        #region Consts

        /// <summary>
        /// Read chunk size in bytes (1 KB).
        /// </summary>
        private const int BUFFERSIZE = 1024;

        #endregion
        /// <summary>
        ///     Signals that a download to a byte array should be cancelled
        /// </summary>
        private bool _cancelByteArrayDownload;

        private string _downloadingTo;

        private DownloadProgressHandler _progressChanged;

        /// <summary>
        /// Proxy Settings
        /// </summary>
        private IWebProxy _proxy;

        private EventHandler _requestCompleted;

        /// <summary>
        /// Gibt die lokale Verzeichnis oder den Pfad und die Datei an wohin downgeloaded wird
        /// </summary>
        public string DownloadingTo { get => this._downloadingTo;  }

        /// <summary>
        /// Handlers are combined into a private delegate. Removing a handler that was never added
        /// changes nothing, and removing the last one sets the field back to null.
        /// </summary>
        public event DownloadProgressHandler ProgressChanged
        {
            add
            {
                this._progressChanged = (DownloadProgressHandler)
                    Delegate.Combine(this._progressChanged, value);
            }
            remove
            {
                this._progressChanged = (DownloadProgressHandler)
                    Delegate.Remove(this._progressChanged, value);
            }
        }

        /// <summary>
        /// Gets or sets a web proxy to use when downloading files.
        /// </summary>
        public IWebProxy Proxy
        {
            get { return this._proxy; }
            set { this._proxy = value; }
        }

        /// <summary>
        /// Same pattern as ProgressChanged, so _requestCompleted is null while no handler is
        /// attached.
        /// </summary>
        public event EventHandler DownloadComplete
        {
            add { this._requestCompleted = (EventHandler)Delegate.Combine(this._requestCompleted, value); }
            remove { this._requestCompleted = (EventHandler)Delegate.Remove(this._requestCompleted, value); }
        }
    }
}
