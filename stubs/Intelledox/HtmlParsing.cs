// Stand-in for the Intelledox Infiniti extension SDK: sanitizing is handed on to the HtmlSanitizer package.
using Ganss.Xss;

namespace Intelledox.Common
{
    public static class HtmlParsing
    {
        private static readonly HtmlSanitizer _sanitizer = new HtmlSanitizer();

        public static string Sanitize(string html)
        {
            return string.IsNullOrEmpty(html) ? string.Empty : _sanitizer.Sanitize(html);
        }
    }
}
