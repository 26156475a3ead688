using System;
using System.Text;
using System.Web.Http;
using System.Web.Http.Description;

namespace AutomationStudioAPI.Areas.HelpPage
{
    /// <summary>
    /// Use this class to customize the Help Page.
    /// For example you can set a custom <see cref="System.Web.Http.Description.IDocumentationProvider"/> to supply the documentation
    /// or you can provide the samples for the requests/responses.
    /// </summary>
    public static class HelpPageConfig
    {
        /// <summary>
        /// Registers a text sample for BSON so the help page shows a placeholder rather than binary
        /// bytes.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            //// Use a preset object directly as the sample for all actions that support a media
            //// type, regardless of the body parameter or return type. The lines below avoid display of binary content.
            //// The BsonMediaTypeFormatter (if available) is not used to serialize the TextSample object.
            config.SetSampleForMediaType(
                new TextSample("Binary JSON content. See http://bsonspec.org for details."),
                new System.Net.Http.Headers.MediaTypeHeaderValue("application/bson"));
        }
    }

    public static class ApiDescriptionExtensions
    {
        /// <summary>
        /// Generates an URI-friendly ID for the <see cref="ApiDescription"/>. E.g. "Get-Values-id" 
        /// </summary>
        /// <param name="description">The <see cref="ApiDescription"/>.</param>
        /// <returns>The ID as a string.</returns>
        public static string GetFriendlyId(this ApiDescription description)
        {
            string path = description.RelativePath;
            // Query keys are added to the ID so actions that share a path but differ by query
            // parameters get distinct IDs.
            string[] urlParts = path.Split('?');
            string localPath = urlParts[0];
            string queryKeyString = null;
            if (urlParts.Length > 1)
            {
                string query = urlParts[1];
                // Only the key names are used, not their values; "a={a}&b={b}" yields "a_b".
                string[] queryKeys = System.Web.HttpUtility.ParseQueryString(query).AllKeys;
                queryKeyString = string.Join("_", queryKeys);
            }

            StringBuilder friendlyPath = new StringBuilder();
            friendlyPath.AppendFormat("{0}-{1}",
                description.HttpMethod.Method,
                localPath.Replace("/", "-").Replace("{", string.Empty).Replace("}", string.Empty));
            if (queryKeyString != null)
            {
                // Dots in key names become hyphens, since the ID is used as a URL segment.
                friendlyPath.AppendFormat("_{0}", queryKeyString.Replace('.', '-'));
            }
            return friendlyPath.ToString();
        }
    }
}
