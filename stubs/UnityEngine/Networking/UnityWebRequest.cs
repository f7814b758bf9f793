// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (the Unity Editor is not available here).
// Real HTTP through System.Net.HttpWebRequest on a worker thread; the operation's isDone/completed
// happen on the host's main loop (UnityEngine.StandIn.MainLoop), as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        private const int ChunkSize = 16 * 1024;

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private UnityWebRequestAsyncOperation m_Operation;
        private HttpWebRequest m_Request;
        private volatile bool m_Aborted;
        private volatile float m_UploadProgress;
        private volatile float m_DownloadProgress;
        private long m_UploadedBytes;
        private long m_DownloadedBytes;
        private volatile bool m_IsNetworkError;
        private volatile bool m_IsHttpError;
        private volatile string m_Error;
        private long m_ResponseCode = -1;

        #region Construction

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url) : this()
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        /// <summary>As in Unity, no download handler.</summary>
        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbDELETE);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST);
            byte[] data = formData?.data;
            if (data != null && data.Length == 0)
                data = null;
            request.uploadHandler = new UploadHandlerRaw(data);
            request.downloadHandler = new DownloadHandlerBuffer();
            if (formData != null)
                foreach (KeyValuePair<string, string> header in formData.headers)
                    request.SetRequestHeader(header.Key, header.Value);
            return request;
        }

        /// <summary>As in Unity, the string is URL-encoded and sent as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST);
            byte[] data = null;
            if (!string.IsNullOrEmpty(postData))
                data = Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData));
            request.uploadHandler = new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" };
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        #endregion

        #region Settings

        public string url { get; set; }

        public string method { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public CertificateHandler certificateHandler { get; set; }

        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }

        /// <summary>Sets a request header. A null or empty name, or a null value, is ignored.</summary>
        public void SetRequestHeader(string name, string value)
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            // Unity throws ArgumentException for a null or empty name or a null value, while this
            // stub ignores them.
            if (string.IsNullOrEmpty(name) || value == null)
                return;
            m_RequestHeaders[name] = value;
        }

        #endregion

        #region State

        public bool isDone
        {
            get { return m_Operation != null && m_Operation.isDone; }
        }

        public bool isNetworkError
        {
            get { return m_IsNetworkError; }
        }

        public bool isHttpError
        {
            get { return m_IsHttpError; }
        }

        public string error
        {
            get { return m_Error; }
        }

        public long responseCode
        {
            get { return Interlocked.Read(ref m_ResponseCode); }
        }

        public float uploadProgress
        {
            get { return m_UploadProgress; }
        }

        public float downloadProgress
        {
            get { return m_DownloadProgress; }
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            lock (m_ResponseHeaders)
                return m_ResponseHeaders.Count == 0 ? null : new Dictionary<string, string>(m_ResponseHeaders);
        }

        #endregion

        #region Send

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            var thread = new Thread(Run) { IsBackground = true, Name = "UnityWebRequest " + method + " " + url };
            thread.Start();
            return m_Operation;
        }

        public void Abort()
        {
            m_Aborted = true;
            try
            {
                m_Request?.Abort();
            }
            catch (Exception)
            {
                // already finished
            }
        }

        public void Dispose()
        {
            // This only aborts a request that is still running. Unity's Dispose also disposes the
            // download and upload handlers by default, through disposeDownloadHandlerOnDispose and
            // disposeUploadHandlerOnDispose. This stub never disposes them.
            if (m_Operation != null && !m_Operation.isDone)
                Abort();
        }

        private void Run()
        {
            try
            {
                if (m_Aborted)
                    throw new WebException("Request aborted", WebExceptionStatus.RequestCanceled);
                string address = url ?? "";
                if (!address.Contains("://"))
                    address = "http://" + address;
                var request = (HttpWebRequest)WebRequest.Create(new Uri(address));
                m_Request = request;
                request.Method = string.IsNullOrEmpty(method) ? kHttpVerbGET : method;
                // Redirects are always followed, up to the HTTP stack's own limit. Unity's request
                // has a redirectLimit setting, which this class does not offer.
                request.AllowAutoRedirect = true;
                request.ServicePoint.Expect100Continue = false;
                if (timeout > 0)
                {
                    request.Timeout = timeout * 1000;
                    request.ReadWriteTimeout = timeout * 1000;
                }
                CertificateHandler certificates = certificateHandler;
                if (certificates != null)
                    request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                        certificate != null && certificates.ValidateCertificateNative(certificate.GetRawCertData());

                foreach (KeyValuePair<string, string> header in m_RequestHeaders)
                    ApplyHeader(request, header.Key, header.Value);

                UploadHandler upload = uploadHandler;
                byte[] body = upload?.data;
                if (body != null && body.Length > 0)
                {
                    if (!m_RequestHeaders.ContainsKey("Content-Type"))
                        request.ContentType = upload.contentType;
                    request.ContentLength = body.Length;
                    request.AllowWriteStreamBuffering = false;
                    using (Stream stream = request.GetRequestStream())
                    {
                        for (int offset = 0; offset < body.Length; offset += ChunkSize)
                        {
                            int count = Math.Min(ChunkSize, body.Length - offset);
                            stream.Write(body, offset, count);
                            Interlocked.Add(ref m_UploadedBytes, count);
                            float p = (float)(offset + count) / body.Length;
                            m_UploadProgress = p;
                            upload.m_Progress = p;
                        }
                    }
                }
                else if (request.Method == kHttpVerbPOST || request.Method == kHttpVerbPUT)
                {
                    request.ContentLength = 0;
                }

                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse r)
                {
                    response = r;
                }
                m_UploadProgress = 1f;
                if (upload != null)
                    upload.m_Progress = 1f;

                string status;
                using (response)
                {
                    status = response.StatusDescription;
                    ReadResponse(response);
                }
                long code = responseCode;
                if (code >= 400)
                {
                    m_IsHttpError = true;
                    m_Error = "HTTP/1.1 " + code + " " + status;
                }
            }
            catch (WebException e)
            {
                Fail(m_Aborted ? "Request aborted" : NetworkErrorText(e.Status, e.Message));
            }
            catch (Exception e)
            {
                Fail(m_Aborted ? "Request aborted" : e.Message);
            }
            finally
            {
                m_Request = null;
                UnityWebRequestAsyncOperation operation = m_Operation;
                MainLoop.Post(operation.Complete);
            }
        }

        private void ReadResponse(HttpWebResponse response)
        {
            Interlocked.Exchange(ref m_ResponseCode, (long)response.StatusCode);
            lock (m_ResponseHeaders)
            {
                foreach (string key in response.Headers.AllKeys)
                    m_ResponseHeaders[key] = response.Headers[key];
            }
            long length = response.ContentLength;
            DownloadHandler download = downloadHandler;
            using (Stream stream = response.GetResponseStream())
            {
                if (stream != null)
                {
                    var buffer = new byte[ChunkSize];
                    long read = 0;
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        read += n;
                        Interlocked.Add(ref m_DownloadedBytes, n);
                        if (download != null && !download.Receive(buffer, n))
                            break;
                        if (length > 0)
                            m_DownloadProgress = Math.Min(1f, (float)read / length);
                    }
                }
            }
            download?.Complete();
            m_DownloadProgress = 1f;
        }

        private void Fail(string message)
        {
            m_IsNetworkError = true;
            m_Error = message;
            Interlocked.Exchange(ref m_ResponseCode, 0);
        }

        private static string NetworkErrorText(WebExceptionStatus status, string message)
        {
            switch (status)
            {
                case WebExceptionStatus.ConnectFailure:
                    return "Cannot connect to destination host";
                case WebExceptionStatus.NameResolutionFailure:
                    return "Cannot resolve destination host";
                case WebExceptionStatus.Timeout:
                    return "Request timeout";
                case WebExceptionStatus.RequestCanceled:
                    return "Request aborted";
                case WebExceptionStatus.TrustFailure:
                case WebExceptionStatus.SecureChannelFailure:
                    return "Unable to complete SSL connection";
                default:
                    return message;
            }
        }

        private static void ApplyHeader(HttpWebRequest request, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-type":
                    request.ContentType = value;
                    break;
                case "accept":
                    request.Accept = value;
                    break;
                case "user-agent":
                    request.UserAgent = value;
                    break;
                case "referer":
                    request.Referer = value;
                    break;
                case "content-length":
                case "host":
                case "connection":
                case "expect":
                case "transfer-encoding":
                    break; // set by the HTTP stack
                default:
                    request.Headers[name] = value;
                    break;
            }
        }

        #endregion
    }
}
