// Stand-in for the Android platform (Mono.Android): Android.Webkit. A web view draws nothing: it turns a page's HTML into
// plain views (its texts, its links as buttons, its forms' fields and submit buttons). A tap on a link or a submit is a
// navigation: the app's WebViewClient is asked first (ShouldOverrideUrlLoading), else the page is fetched, through the
// proxy that the environment names, and each redirect is a navigation again. It runs no scripts, whatever its settings say.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebView : ViewGroup
    {
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private static readonly Regex Tokens = new Regex(
            "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>|<form\\s([^>]*)>|<input\\s([^>]*)>|<[^>]*>|([^<]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private WebViewClient client = new WebViewClient();

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Url { get; private set; }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// mimeType, encoding and historyUrl are ignored in this stub. Android's WebView uses the
        /// first two to read the data and records historyUrl as the history entry.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl ?? "about:blank";
            Show(data);
        }

        private void Navigate(string url, HttpContent form)
        {
            // The client is asked about POST submits too, unlike Android, which never calls
            // ShouldOverrideUrlLoading for POST requests.
            while (!client.ShouldOverrideUrlLoading(this, url))
            {
                // The page is fetched and shown before the call returns, whereas Android's WebView
                // loads asynchronously.
                var response = Http.Send(new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = form });
                if (response.Headers.Location == null)
                {
                    Url = url;
                    Show(response.Content.ReadAsStringAsync().Result);
                    return;
                }
                url = new Uri(new Uri(url), response.Headers.Location).ToString();
                form = null;
            }
        }

        /// <summary>The page's texts, links and form fields as child views, in their order.</summary>
        private void Show(string html)
        {
            RemoveAllViews();
            string action = null, method = null;
            var fields = new List<KeyValuePair<string, Func<string>>>();
            foreach (Match token in Tokens.Matches(html))
            {
                string Attribute(int group, string name) =>
                    WebUtility.HtmlDecode(Regex.Match(token.Groups[group].Value, name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value);
                if (token.Groups[1].Success)
                {
                    var href = new Uri(new Uri(Url), WebUtility.HtmlDecode(token.Groups[1].Value)).ToString();
                    Add(new Button(Context), Regex.Replace(token.Groups[2].Value, "<[^>]*>", ""), () => Navigate(href, null));
                }
                else if (token.Groups[3].Success)
                {
                    action = new Uri(new Uri(Url), Attribute(3, "action")).ToString();
                    method = Attribute(3, "method");
                    fields = new List<KeyValuePair<string, Func<string>>>();
                }
                else if (token.Groups[4].Success && Attribute(4, "type").ToLowerInvariant() == "submit")
                {
                    var (to, post, values) = (action, method.ToUpperInvariant() == "POST", fields);
                    Add(new Button(Context), Attribute(4, "value"), () =>
                    {
                        var form = values.Select(field => new KeyValuePair<string, string>(field.Key, field.Value()));
                        Navigate(post ? to : to + "?" + new FormUrlEncodedContent(form).ReadAsStringAsync().Result, post ? new FormUrlEncodedContent(form) : null);
                    });
                }
                else if (token.Groups[4].Success)
                {
                    var value = Attribute(4, "value");
                    if (Attribute(4, "type").ToLowerInvariant() != "hidden")
                    {
                        var field = new EditText(Context) { Hint = Attribute(4, "placeholder"), Text = value };
                        AddView(field);
                        fields.Add(new KeyValuePair<string, Func<string>>(Attribute(4, "name"), () => field.Text));
                        continue;
                    }
                    fields.Add(new KeyValuePair<string, Func<string>>(Attribute(4, "name"), () => value));
                }
                else if (token.Groups[5].Success && !string.IsNullOrWhiteSpace(token.Value))
                {
                    AddView(new TextView(Context) { Text = WebUtility.HtmlDecode(token.Value.Trim()) });
                }
            }
        }

        private void Add(Button button, string text, Action onClick)
        {
            button.Text = WebUtility.HtmlDecode(text.Trim());
            button.Click += (sender, args) => onClick();
            AddView(button);
        }
    }
}
