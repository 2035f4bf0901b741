/*
 * Extends WebClient so each outgoing HTTP request carries one CookieContainer and each response's
 * cookies are added back to it. Calls through the same instance, or instances given the same
 * container, therefore share a cookie session.
 */
using System.Net;
using WebClient = System.Net.WebClient;

namespace RalroVan.WebSite;

public class WebClientEx : WebClient
{
    /// <summary>
    /// The initializer is always replaced by the constructor argument.
    /// </summary>
    private CookieContainer container = new CookieContainer();

    public WebClientEx(CookieContainer container)
    {
        this.container = container;
    }

    public CookieContainer CookieContainer
    {
        get { return container; }
        set { container = value; }
    }

    protected override WebRequest GetWebRequest(Uri address)
    {
        var r = base.GetWebRequest(address);
        var request = r as HttpWebRequest;

        // Requests that are not HTTP, such as file URIs, are sent without cookies.
        if (request != null)
        {
            request.CookieContainer = container;
        }

        return r;
    }

    /// <summary>
    /// Both the asynchronous and synchronous response paths are overridden so cookies are captured
    /// whichever way WebClient fetches.
    /// </summary>
    protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
    {
        WebResponse response = base.GetWebResponse(request, result);
        ReadCookies(response);
        return response;
    }

    protected override WebResponse GetWebResponse(WebRequest request)
    {
        var response = base.GetWebResponse(request);
        ReadCookies(response);
        return response;
    }

    private void ReadCookies(WebResponse r)
    {
        var response = r as HttpWebResponse;
        // Non-HTTP responses carry no cookie collection and are left untouched.
        if (response != null)
        {
            CookieCollection cookies = response.Cookies;
            container.Add(cookies);
        }
    }
}
