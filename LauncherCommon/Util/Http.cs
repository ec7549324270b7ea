/*
 * Wraps HttpClient in blocking helpers. Get returns a page body as a string, and Post sends
 * form-encoded key/value pairs and returns the response body. Each call creates and disposes its
 * own client and waits on the task, so callers block until the request finishes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace LauncherCommon.Util
{
    public static class Http
    {
        public static string Get(string url)
        {
            using (var client = new HttpClient())
            {
                var result = client.GetStringAsync(url);
                result.Wait();

                if (result.IsFaulted && result.Exception != null)
                {
                    throw result.Exception;
                }
                return result.Result;
            }
        }

        public static string Post(string url, Dictionary<string, string> values)
        {
            return Post(new Uri(url), values);
        }

        /// <summary>
        /// Only a 401 response is turned into Http401StatusException. Any other status, such as
        /// 500, still returns its body as a normal result. Failures during the waits are logged and
        /// then rethrown.
        /// </summary>
        public static string Post(Uri url, Dictionary<string, string> values)
        {
            // Encodes the pairs as application/x-www-form-urlencoded. Example: a=1 and b="x y"
            // become a=1&b=x+y.
            var content = new FormUrlEncodedContent(values);
            using (var client = new HttpClient())
            {
                var postTask = client.PostAsync(url, content);
                try
                {
                    postTask.Wait();
                }
                catch (Exception e)
                {
                    LauncherLog.Logger.Log(e);
                    throw;
                }

                if (postTask.IsFaulted && postTask.Exception != null)
                {
                    throw postTask.Exception;
                }

                var response = postTask.Result;

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Http401StatusException();
                }

                var readAsStringAsync = response.Content.ReadAsStringAsync();
                try
                {
                    readAsStringAsync.Wait();
                }
                catch (Exception e)
                {
                    LauncherLog.Logger.Log(e);
                    throw;
                }
                return readAsStringAsync.Result;
            }
        }
    }
}
