/*
 * Sends the name-value pairs in PostItems to Url as one form-encoded POST and returns the server's
 * reply text. Post encodes each pair, joins the pairs with ampersands and sets the form content
 * type before it uploads the body.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Web;

namespace WelsaRio
{
    /// <summary>
    /// Posts form fields to a web address and returns the answer.
    /// </summary>
    public class PostSubmitter
    {
        public enum PostTypeEnum
        {
            Post
        }

        private readonly NameValueCollection postItems = new NameValueCollection();

        public string Url { get; set; }
        public PostTypeEnum Type { get; set; }

        public NameValueCollection PostItems
        {
            get { return postItems; }
        }

        public string Post()
        {
            // Keys and values are URL-encoded separately, so keys a and b c with values 1 and 2
            // give a=1&b+c=2.
            string body = string.Join("&", postItems.AllKeys.Select(key => HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(postItems[key])).ToArray());
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(Url, "POST", body);
            }
        }
    }
}
