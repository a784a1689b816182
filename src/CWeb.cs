/*
 * Fetches web content over HTTP in two ways: the body of a URL as a UTF-8 string, read
 * synchronously, or a URL saved to a file in the background. When no target file is given, a save
 * dialog asks for one, suggesting the last path segment of the URL with any query string removed.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace Velnera
{
    public static class CWeb
    {
        /// <summary>
        /// Returns null when GetResponse throws, for example on timeout or an HTTP error status.
        /// Exceptions thrown while reading the body still propagate, after the finally block has
        /// closed the response, stream and reader.
        /// </summary>
        public static string GetStringByLink(string url)
        {
            Encoding encoding = Encoding.GetEncoding("utf-8");

            WebResponse objResponse = null;

            HttpWebRequest objRequest = null;
            Stream objStream = null;
            StreamReader objReader = null;
            objRequest = (HttpWebRequest)WebRequest.Create(url);

            objRequest.Method = "GET";
            // Timeout is in milliseconds and covers the wait for GetResponse.
            objRequest.Timeout = 120000;   //120 seconds
            objRequest.ContentType = "application/x-www-form-urlencoded";
            objRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; Tablet PC 2.0; OfficeLiveConnector.1.4; OfficeLivePatch.1.3)";

            try
            {
                objResponse = objRequest.GetResponse();
            }
            catch (Exception)
            {
                return null;
            }

            objStream = objResponse.GetResponseStream();
            objReader = new StreamReader(objStream, encoding);

            Char[] read = new Char[256] ;
            string str = string.Empty;
            try
            {
                // Reads in 256-character chunks. For example, a 600-character body is read as 256,
                // 256 and 88 characters, then Read returns 0 and the loop ends.
                int count = objReader.Read(read, 0, 256);

                while (count > 0)
                {
                    str += new String(read, 0, count);
                    count = objReader.Read(read, 0, 256);
                }
            }
            finally
            {
                // Releases the resources of the response.
                objResponse.Close();

                // Closes the stream object.
                objStream.Close();

                // Releases the resources of the Stream.
                objReader.Close();
            }
            return str;
        }

        /// <summary>
        /// Returns true both when the download starts and when the user cancels the dialog. Returns
        /// false only if building the client or starting the download throws. Completion, including
        /// download errors in e.Error, is reported only through afterDownload.
        /// </summary>
        public static bool GetFileByLink(string url, string filename = null, Action<string, System.ComponentModel.AsyncCompletedEventArgs> afterDownload = null)
        {
            if (string.IsNullOrEmpty(filename))
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.FileName = GetFileNameFromUrl(url);
                dlg.DefaultExt = System.IO.Path.GetExtension(dlg.FileName);

                bool? result = dlg.ShowDialog();

                if (result == true)
                    filename = dlg.FileName;
                else
                    return true;
            }

            try
            {
                WebClient client = new WebClient();

                if (afterDownload != null)
                    client.DownloadFileCompleted += (sender, e) => { afterDownload(filename, e); };
                // Subscribed after afterDownload, so the callback runs before the client is
                // disposed.
                client.DownloadFileCompleted += (sender, e) => client.Dispose();

                client.DownloadFileAsync(new Uri(url), filename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private static string GetFileNameFromUrl(string url)
        {
            string result = url.Split('?')[0];

            // Reached only when url is empty or starts with '?'.
            if (string.IsNullOrEmpty(result))
                return string.Empty;

            return result.Split('/').ToList().Last();
        }
    }
}
