/*
 * Sends one HTTP request through a WebRequest created by WebClient and reports success only when
 * the status code is 2xx. The response body is returned for both success and error replies. Fetch
 * builds and sends the request, and ProcessResponse reads the body, headers and status code from
 * whichever response arrived: a normal one, or one carried by a WebException.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

using SQPulseBrokerCommon;
using SQPulseBrokerResources.Properties;

namespace SQPulseBrokerHostService.MMSWeb
{
    /// <summary>
    /// Exposes WebClient's protected GetWebRequest, so Fetch can build a request from the headers
    /// and proxy set on the wrapper and then set the method and body itself.
    /// </summary>
    public class WebClientWrapper : WebClient
    {
        public virtual WebRequest GetWebRequestWrapper(Uri address)
        { return GetWebRequest(address); }
    }

	public class RestfulHelper
	{
		/// <summary>
		/// protected property containign an instance of Broker Logger, with helper functions. 
		/// </summary>
		protected readonly SQPulseBrokerLogger logger;

		///<summary>
		/// create an instance of the Broker API.
		///</summary>
		public RestfulHelper()
		{
			logger = new SQPulseBrokerLogger();
		}

		/// <summary>
		/// For a 2xx reply, fetchResponse is the trimmed body. For an HTTP error it is the
		/// exception message in an HTML comment, followed by the error body. The result is true
		/// only for status codes 200–299.
		/// </summary>
		public bool Fetch(string url, out string fetchResponse, string method = "GET", string jsonToSend = "")
        {
			var me = MethodBase.GetCurrentMethod().ReflectedType;
			var methodName = String.Format(LogStrings.SQPulseBrokerAPIBaseFormat, (me != null) ? (me.FullName) : String.Empty, MethodBase.GetCurrentMethod().Name);
            string responseBody = null, responseHeaders = null;
            int responseStatusCode = 0;
		    bool returnResult = false;
			try
			{
				logger.LogEnter(methodName);

                var webClientWrapper = new WebClientWrapper
                {
                    Proxy = WebRequest.DefaultWebProxy
                };
                webClientWrapper.Headers.Add(HttpRequestHeader.Accept, "application/json");
                // The default empty jsonToSend means no body and no content type, as in a plain
                // GET.
                if (!String.IsNullOrWhiteSpace(jsonToSend))
                {
                    webClientWrapper.Headers.Add(HttpRequestHeader.ContentType, "application/json; charset=utf-8");
                }
                var webRequest = webClientWrapper.GetWebRequestWrapper(new Uri(url));
                webRequest.Method = method;
                // A blank body with method PUT instead sets ContentLength to 0.
                if (!String.IsNullOrWhiteSpace(jsonToSend))
                {
                    // WriteLine appends a line break after the JSON. Disposing the writer closes
                    // the request stream before GetResponse is called.
                    using (StreamWriter streamWriter = new StreamWriter(webRequest.GetRequestStream(), Encoding.UTF8))
                    {
                        streamWriter.WriteLine(jsonToSend);
                    }
                }
                else if (method == "PUT") webRequest.ContentLength = 0;
                // Non-success HTTP codes make GetResponse throw a WebException, which is handled
                // below.
                using (var response = webRequest.GetResponse())
                {
                    this.ProcessResponse(response, out fetchResponse, out responseHeaders, out responseStatusCode);
                }
            }
            catch (WebException exception)
            {
                // Exception.Response is null when no reply came back, such as on a timeout.
                // ProcessResponse then leaves the status at 0.
                using (var response = exception.Response)
                {
                    this.ProcessResponse(response, out responseBody, out responseHeaders, out responseStatusCode);
                }
                fetchResponse = "<!-- " + exception.Message + " -->\r\n\r\n" + responseBody;
                logger.LogError("[ERROR] [WEB] " + exception.Message);
            }
            catch (Exception)
            {
                logger.LogExit(methodName);
                throw;
            }
            finally
            {
                // Runs on every path: 200 or 204 gives true, while 404, 500 or the 0 left when no
                // response arrived give false.
                if (200 <= responseStatusCode && 300 > responseStatusCode)
                {
                    returnResult = true;
                }
            }
		    logger.LogExit(methodName);
		    return returnResult;
		}

	    private void ProcessResponse(WebResponse response, out string responseBody,
	                                 out string responseHeaders, out int responseStatusCode)
	    {
            var me = MethodBase.GetCurrentMethod().ReflectedType;
            var methodName = String.Format(LogStrings.SQPulseBrokerAPIBaseFormat, (me != null) ? (me.FullName) : String.Empty, MethodBase.GetCurrentMethod().Name);
            try
            {
                logger.LogEnter(methodName);
                // Out parameters are set first so every return path, including the null-response
                // one, hands back defined values.
                responseBody = responseHeaders = String.Empty;
                responseStatusCode = 0;
                if (response == null)
                {
                    logger.LogMMSWebInfo("[WEB] Unable to process response.");
                    responseBody = "[WEB] Unable to process response.";
                    logger.LogExit(methodName);
                    return;
                }
                using (var responseStream = response.GetResponseStream())
                {
                    // Reads the body as UTF-8, the encoding of JSON.
                    using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                    {
                        // Trim drops leading and trailing whitespace, so a reply of only blanks
                        // comes back empty.
                        responseBody = reader.ReadToEnd().Trim();
                    }
                }
                responseHeaders = response.Headers.ToString();
                var httpWebResponse = response as HttpWebResponse;
                // Only an HTTP response carries a status code. Any other WebResponse leaves it at
                // 0, which Fetch treats as failure.
                if (httpWebResponse != null)
                {
                    responseStatusCode = (int)httpWebResponse.StatusCode;
                    logger.LogMMSWebInfo("[WEB] RESTful response Status Code: " + responseStatusCode);
                }
                else logger.LogMMSWebInfo("[WEB] RESTful NO response");
                logger.LogExit(methodName);
            }
            catch (Exception)
            {
                logger.LogExit(methodName);
                throw;
            }
	    }
	}
}
