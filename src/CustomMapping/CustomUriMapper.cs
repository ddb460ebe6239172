/*
 * Maps navigation URIs: when the text contains both "ShareContent" and "FileId",
 * "SelectRecentVideo" is replaced with "TrimmedVideoPreview"; any other URI is returned unchanged.
 */
using System;
using System.Windows.Navigation;

namespace CustomMapping
{
    class CustomUriMapper : UriMapperBase
    {
        public override Uri MapUri(Uri uri)
        {
            string tempUriString = uri.ToString();

            if (tempUriString.Contains("ShareContent") && tempUriString.Contains("FileId"))
            {
                string tempUri = tempUriString.Replace("SelectRecentVideo", "TrimmedVideoPreview");
                // The replaced text is parsed as a relative URI.
                return new Uri(tempUri, UriKind.Relative);
            }
            else
            {
                return uri;
            }
        }
    }
}
