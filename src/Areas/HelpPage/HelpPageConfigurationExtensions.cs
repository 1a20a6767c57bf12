using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Web.Http;

namespace ReqRespTagDetails.Areas.HelpPage
{
    public static class HelpPageConfigurationExtensions
    {
        private const string SampleKey = "MS_HelpPageSamplesForMediaType";

        /// <summary>
        /// Sets the sample the help page shows for every action under this media type.
        /// </summary>
        public static void SetSampleForMediaType(this HttpConfiguration config, object sample, MediaTypeHeaderValue mediaType)
        {
            config.GetSamplesForMediaType()[mediaType.MediaType] = sample;
        }

        /// <summary>
        /// The samples set with SetSampleForMediaType, by media type.
        /// </summary>
        public static IDictionary<string, object> GetSamplesForMediaType(this HttpConfiguration config)
        {
            return (IDictionary<string, object>)config.Properties.GetOrAdd(SampleKey, k => new SortedDictionary<string, object>());
        }
    }
}
