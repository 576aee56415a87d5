namespace JalriTix.Web.Ftp.Downloader
{
    /// <summary>
    /// Reports the progress of a download
    /// </summary>
    public delegate void DownloadProgressHandler(object sender, DownloadEventArgs e);
}
