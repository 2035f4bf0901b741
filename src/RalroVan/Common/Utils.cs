using System.Net;
using System.Security.Claims;
using System.Text.RegularExpressions;

namespace RalroVan.Common
{
    public static class Utils
    {
        /// <summary>
        /// The signed-in user's id, from the NameIdentifier claim.
        /// </summary>
        public static string GetUserId(this ClaimsPrincipal user)
        {
            return user.FindFirstValue(ClaimTypes.NameIdentifier);
        }

        /// <summary>
        /// Persian and Arabic digits become 0-9; other characters stay.
        /// </summary>
        public static string ToEnglishNumber(string text)
        {
            var chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] >= '۰' && chars[i] <= '۹')
                    chars[i] = (char)('0' + chars[i] - '۰');
                else if (chars[i] >= '٠' && chars[i] <= '٩')
                    chars[i] = (char)('0' + chars[i] - '٠');
            }
            return new string(chars);
        }

        /// <summary>
        /// Decodes HTML entities, writes Arabic yeh and kaf as their Persian letters and trims the
        /// whitespace of the page's markup.
        /// </summary>
        public static string FixPersianTextFromWeb(string text)
        {
            text = WebUtility.HtmlDecode(text).Replace('ي', 'ی').Replace('ك', 'ک');
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        /// <summary>
        /// A feature cell shows a tick or a cross icon, or else a text value.
        /// </summary>
        public static string CheckFeature(string html)
        {
            if (html.Contains("icon-check"))
                return "دارد";
            if (html.Contains("icon-close"))
                return "ندارد";
            return FixPersianTextFromWeb(Regex.Replace(html, "<[^>]*>", " "));
        }
    }
}
