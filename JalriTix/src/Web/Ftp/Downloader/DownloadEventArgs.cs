using System;

namespace JalriTix.Web.Ftp.Downloader
{
    /// <summary>
    /// Progress data for a download event. Both sizes are byte counts.
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
        /// <summary>
        /// Readable only through PercentDone; nothing here computes it from the two sizes.
        /// </summary>
        private int percentDone;
        /// <summary>
        /// Free-text state, exposed read-only as DownloadState.
        /// </summary>
        private string strDownloadState;
        private long totalFileSize;
        private long currentFileSize;

        /// <summary>
        /// Gets or sets the total byte size of the file.
        /// </summary>
        /// <value>The total file size.</value>
        public long TotalFileSize { get => this.totalFileSize; set => this.totalFileSize = value; }

        /// <summary>
        /// Gets or sets the current byte size that has been downloaded.
        /// </summary>
        /// <value>The current file size.</value>
        public long CurrentFileSize { get => this.currentFileSize; set => this.currentFileSize = value; }

        /// <summary>
        /// Gets the percentage of completion.
        /// </summary>
        /// <value>The percent done.</value>
        public int PercentDone { get { return this.percentDone; } }

        /// <summary>
        ///     Gets the internal state of the download request
        /// </summary>
        /// <value>The state of the download.</value>
        public string DownloadState { get { return this.strDownloadState; } }
    }
}
