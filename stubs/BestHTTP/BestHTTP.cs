// Stand-in for BestHTTP: fetches with .NET's HTTP client, or from disk for a file URL. A coroutine can
// yield on the request until it is done; Response is null when the fetch failed.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BestHTTP.Logger
{
    public enum Loglevels : byte { All, Information, Warning, Error, Exception, None }
    public interface ILogger { Loglevels Level { get; set; } }
    public class DefaultLogger : ILogger { public Loglevels Level { get; set; } = Loglevels.Error; }
}

namespace BestHTTP
{
    public static class HTTPManager
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        public static Logger.ILogger Logger { get; } = new Logger.DefaultLogger();
        /// <summary>
        /// Empty here, while the real HTTPManager.Setup prepares the library before use.
        /// </summary>
        public static void Setup() { }
    }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public byte[] Data { get; internal set; }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
    }

    public class HTTPRequest : IEnumerator
    {
        public Uri Uri { get; private set; }
        public HTTPResponse Response { get; private set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        /// <summary>Bytes received so far and the expected length (0 while unknown).</summary>
        public long Downloaded { get; private set; }
        public long DownloadLength { get; private set; }
        Task task;

        public HTTPRequest(Uri uri) { Uri = uri; }

        public HTTPRequest Send()
        {
            // Send returns only after a file URL is fully read, while BestHTTP's Send queues the
            // request and returns at once.
            State = HTTPRequestStates.Processing;
            // A file URL is read at once, so runs from disk are repeatable frame by frame.
            if (Uri.IsFile) { task = Fetch(); task.Wait(); }
            else task = Task.Run(Fetch);
            return this;
        }

        async Task Fetch()
        {
            try
            {
                Stream body; int status;
                if (Uri.IsFile)
                {
                    if (!File.Exists(Uri.LocalPath)) throw new FileNotFoundException(Uri.LocalPath);
                    body = File.OpenRead(Uri.LocalPath); status = 200;
                    DownloadLength = body.Length;
                }
                else
                {
                    var resp = await HTTPManager.Client.GetAsync(Uri, HttpCompletionOption.ResponseHeadersRead);
                    status = (int)resp.StatusCode;
                    DownloadLength = resp.Content.Headers.ContentLength ?? 0;
                    body = await resp.Content.ReadAsStreamAsync();
                }
                using (body)
                using (var ms = new MemoryStream())
                {
                    var buf = new byte[16384];
                    int n;
                    while ((n = await body.ReadAsync(buf, 0, buf.Length)) > 0) { ms.Write(buf, 0, n); Downloaded += n; }
                    Response = new HTTPResponse { StatusCode = status, Data = ms.ToArray() };
                }
                State = HTTPRequestStates.Finished;
            }
            catch (Exception e)
            {
                // Any failure ends as Error with a null Response, including a timeout after 30
                // seconds, while BestHTTP reports timeouts with their own TimedOut states.
                Exception = e;
                State = HTTPRequestStates.Error;
            }
        }

        public bool IsDone { get { return task == null || task.IsCompleted; } }
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone; }
        public void Reset() { }
    }
}
