/*
 * Sends editor HTTP requests through a WebClient and passes the response body to a caller's
 * callback. SendRequest stores the callback in a static field and adds the user's token as the
 * Authorization header when a user is logged in. It POSTs the model as JSON, or issues a GET when
 * no model is given. The completion handlers in EditorResponseResultController store the body and
 * invoke the static callback. Because that field holds one callback, a later SendRequest replaces
 * the callback for any request still in flight.
 */
using System;
using System.Net;

namespace RaldaVio.SDK.EditorSDK.Controllers
{
    public class EditorRequestController
    {
        public static Action<EditorResponseResultController> OnReceiveResponse;
        private readonly WebClient _client = new WebClient();
        private readonly EditorResponseResultController _result = new EditorResponseResultController();
        public void SendRequest(string currentAddress, Action<EditorResponseResultController> resultAction, object model = null)
        {
            OnReceiveResponse = resultAction;
            Uri uri = new Uri(currentAddress);

            if (DataController.User != null)
            {
                _client.Headers.Add(HttpRequestHeader.Authorization, DataController.User.Token);
            }
            // The same content type header is sent on both the upload and the download path.
            _client.Headers.Add(HttpRequestHeader.ContentType, "text/json");
            if (model != null)
            {
                // JsonUtility serializes only public or [SerializeField] fields of the model, so
                // properties on the model are not sent.
                var data = UnityEngine.JsonUtility.ToJson(model);
                _client.UploadStringCompleted += _result.GetDataFromResponse;
                _client.UploadStringAsync(uri, data);
            }
            else
            {
                _client.DownloadStringCompleted += _result.GetDataFromResponse;
                _client.DownloadStringAsync(uri);
            }
        }
    }
    
    /// <summary>
    /// The object passed to OnReceiveResponse. It holds the last successful response body for
    /// GetFromJsonData to parse.
    /// </summary>
    public class EditorResponseResultController
    {
        private string _data;
        public string GetData => _data;
        /// <summary>
        /// Matches the UploadStringCompleted signature. On error it only logs, so the callback is
        /// never invoked and the caller gets no result for that request.
        /// </summary>
        public void GetDataFromResponse(object sender, UploadStringCompletedEventArgs args)
        {
            if (args.Error != null)
            {
                UnityEngine.Debug.Log(GetErrorMessage(args.Error));
            }
            else
            {          
                _data = args.Result;
                EditorRequestController.OnReceiveResponse?.Invoke(this);
            }
        }

        /// <summary>
        /// Download counterpart of the handler above, with the same rule: on error it logs and does
        /// not call back.
        /// </summary>
        public void GetDataFromResponse(object sender, DownloadStringCompletedEventArgs args)
        {
            if (args.Error != null)
            {
                UnityEngine.Debug.Log(GetErrorMessage(args.Error));
            }
            else
            {
                _data =args.Result;          
                EditorRequestController.OnReceiveResponse?.Invoke(this);
            }
        }      
       
        private static string GetErrorMessage(Exception error)
        {
            // When the server answered with an error status, WebException carries that response,
            // and its body is appended to the message. Any other exception yields only its
            // Message.
            var response = (error as WebException)?.Response;
            if (response == null)
                return error.Message;

            using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
            {
                return $"{error.Message} {reader.ReadToEnd()}";
            }
        }

        /// <summary>
        /// Parses the last stored body with JsonUtility. The public fields of T must match the JSON
        /// keys, and the JSON must be an object, not a top-level array.
        /// </summary>
        public T GetFromJsonData<T>() where T : class
        {
            return UnityEngine.JsonUtility.FromJson<T>(_data);
        }
    }
}
