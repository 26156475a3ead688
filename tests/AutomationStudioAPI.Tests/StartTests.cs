/*
 * Checks the in-memory API host from StudioApi: the sample values endpoint, then that api/AS on
 * emptied data folders reports all-zero counts and recreates three of the folders.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AutomationStudioAPI.Tests
{
    public class StartTests
    {
        [Fact]
        public void ValuesAnswerTheSampleValues()
        {
            // The list endpoint is compared as parsed JSON, but api/values/5 is compared as raw
            // text, so the quotes of the JSON string are part of the expected value.
            Assert.Equal(new JArray("value1", "value2"), JArray.Parse(StudioApi.Get("api/values").Text()));
            Assert.Equal("\"10\"", StudioApi.Get("api/values/5").Text());
        }

        [Fact]
        public void OverviewOfAnEmptyDataRootIsAllZeroAndMakesTheFolders()
        {
            // Other tests share the scratch root: empty it of what they wrote.
            foreach (string folder in new[] { "Modules", "CustomFunction", "TestSuite", "Reports" })
            {
                if (Directory.Exists(StudioApi.Web + folder))
                {
                    Directory.Delete(StudioApi.Web + folder, true);
                }
            }
            // The figures sit in the first element of the returned array.
            JObject figures = (JObject)JArray.Parse(StudioApi.Get("api/AS").Text())[0];
            foreach (var figure in figures)
            {
                Assert.Equal(0, (int)figure.Value);
            }
            // Checked after the zero loop so that an empty object cannot pass.
            Assert.Equal(6, figures.Count);
            // Reports is deleted above but not expected to come back.
            foreach (string folder in new[] { "Modules", "CustomFunction", "TestSuite" })
            {
                Assert.True(Directory.Exists(StudioApi.Web + folder), folder);
            }
        }
    }
}
