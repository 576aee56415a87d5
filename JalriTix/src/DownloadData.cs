using System.IO;
using System.Linq;
using System.Net;

/// <summary>
/// State for a single download: the response, its stream, the bytes read so far and the total size.
/// </summary>
internal class DownloadData
{
    /// <summary>
    /// Contains a response stream when downloading a file to a byte array
    /// </summary>
    private WebResponse _response;

    /// <summary>
    /// Holder for a response stream when downloading a file to a byte array
    /// </summary>
    private Stream _responseStream;

    /// <summary>
    /// Number of bytes read from the response stream and counter for number of bytes downloaded
    /// </summary>
    private long _bytesRead;

    /// <summary>
    /// Total file size of the file being downloaded
    /// </summary>
    private long _totalFilesize;

    /// <summary>
    /// Proxy Settings
    /// </summary>
    private IWebProxy _proxy;
    public WebResponse Response { get => this._response; set => this._response = value; }
    /// <summary>
    /// Read-only access to the stored response stream; it has no setter here.
    /// </summary>
    public Stream DownloadStream { get => this._responseStream; }

    public long BytesRead => this._bytesRead;

    public long FileSize => this._totalFilesize;

    /// <summary>
    /// True only when a proxy has been set.
    /// </summary>
    public bool HasProxy => this._proxy != null;
}
