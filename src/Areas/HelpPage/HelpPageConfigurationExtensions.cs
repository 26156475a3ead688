using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Description;

namespace AutomationStudioAPI.Areas.HelpPage
{
    /// <summary>
    /// A sample shown as plain text on the help page.
    /// </summary>
    public class TextSample
    {
        public TextSample(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public static class HelpPageConfigurationExtensions
    {
        /// <summary>
        /// Keeps the sample for every action that can be sent or answered in the media type.
        /// </summary>
        public static void SetSampleForMediaType(this HttpConfiguration config, object sample, MediaTypeHeaderValue mediaType)
        {
            config.GetSamples()[mediaType] = sample;
        }

        /// <summary>
        /// The samples kept for the media types the action can be sent or answered in.
        /// </summary>
        public static IEnumerable<KeyValuePair<MediaTypeHeaderValue, object>> GetSamples(this HttpConfiguration config, ApiDescription api)
        {
            return config.GetSamples().Where(s => api.SupportedRequestBodyFormatters.Concat(api.SupportedResponseFormatters)
                .Any(f => f.SupportedMediaTypes.Contains(s.Key)));
        }

        private static ConcurrentDictionary<MediaTypeHeaderValue, object> GetSamples(this HttpConfiguration config)
        {
            return (ConcurrentDictionary<MediaTypeHeaderValue, object>)config.Properties.GetOrAdd(
                typeof(TextSample), k => new ConcurrentDictionary<MediaTypeHeaderValue, object>());
        }
    }
}
