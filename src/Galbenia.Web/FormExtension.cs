/*
 * Turns posted form fields into a percent-encoded query string, and returns an empty string for a
 * null or empty form.
 */
using System;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web;

public static class FormExtension
{
    public static string ToQueryString(this IFormCollection form)
    {
        if (form == null || form.Count == 0)
        {
            return string.Empty;
        }

        var queryString = new StringBuilder();
        foreach (var field in form)
        {
            if (queryString.Length > 0)
            {
                queryString.Append("&");
            }

            string encodedKey = Uri.EscapeDataString(field.Key);
            // A field with several values becomes one comma-joined string, so a=1 and a=2 give
            // "a=1%2C2".
            string encodedValue = Uri.EscapeDataString(field.Value);

            queryString.Append(encodedKey).Append("=").Append(encodedValue);
        }

        return queryString.ToString();
    }
}
