/*
 * Turns a URI's query string into a dictionary that maps parameter names to values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace SharedCore.Helpers
{
    public static class WebParseHelpers
    {
        /// <summary>
        /// Splits on &amp; or ; and drops empty pieces. Repeated keys are joined with commas. For
        /// example, "?a=1&amp;a=2;b=x=y&amp;c" gives a="1,2", b="x=y" and c="". A null URI or an
        /// empty query gives an empty dictionary. Values are not URL-decoded.
        /// </summary>
        public static Dictionary<string, string> DecodeQueryParameters(this Uri uri)
        {
            if (uri == null || uri.Query.Length == 0)
                return new Dictionary<string, string>();

            return uri.Query.TrimStart('?')
                .Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                .GroupBy(parts => parts[0],
                    parts => parts.Length <= 2
                        ? (parts.Length <= 1 ? String.Empty : parts[1])
                        : string.Join("=", parts, 1, parts.Length - 1))
                .ToDictionary(grouping => grouping.Key,
                    grouping => string.Join(",", grouping));
        }
    }
}
