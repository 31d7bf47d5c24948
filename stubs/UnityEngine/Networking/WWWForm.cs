// Stand-in for UnityEngine.WWWForm: form fields sent url-encoded by WWW.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public byte[] data
        {
            get
            {
                var parts = new List<string>();
                foreach (var f in _fields)
                {
                    parts.Add(WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value));
                }
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
