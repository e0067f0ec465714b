/*
 * Checks two JSON/XML converters, GoNet.Util and Bloom.GNetUse, against the same expectations. It
 * also checks that the token cache config creates its folder under the user's home.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace GAzureUnitTest
{
    public class ConversionTests
    {
        const string Json = "{\"name\":\"scan\",\"points\":[\"a\",\"b\"]}";
        /// <summary>
        /// The JSON array "points" corresponds to repeated &lt;points&gt; elements under the root.
        /// </summary>
        const string Xml = "<cloud><name>scan</name><points>a</points><points>b</points></cloud>";

        [Fact]
        public void ToXML_puts_the_json_under_the_root_element()
        {
            using (var util = new GoNet.Util())
                Assert.Equal(Xml, util.ToXML(Json, "cloud").Replace("\r", "").Replace("\n", "").Replace(" ", ""));
            using (var use = new Bloom.GNetUse())
                Assert.Equal(Xml, use.ToXML(Json, "cloud").Replace("\r", "").Replace("\n", "").Replace(" ", ""));
        }

        [Fact]
        public void ToJson_turns_the_xml_into_json()
        {
            // The root element becomes the single top-level key, and the repeated <points>
            // elements come back as an array.
            const string expected = "{\"cloud\":{\"name\":\"scan\",\"points\":[\"a\",\"b\"]}}";
            using (var util = new GoNet.Util())
                Assert.Equal(expected, util.ToJson(Xml));
            using (var use = new Bloom.GNetUse())
                Assert.Equal(expected, use.ToJson(Xml));
        }

        [Fact]
        public void ToXML_of_text_that_is_not_json_prints_the_exception_and_returns_empty()
        {
            // Console output is captured to count the exception messages and is restored in the
            // finally block, even if an assertion fails.
            var saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                using (var util = new GoNet.Util())
                    Assert.Equal("", util.ToXML("not json", "cloud"));
                using (var use = new Bloom.GNetUse())
                    Assert.Equal("", use.ToXML("not json", "cloud"));
            }
            finally { Console.SetOut(saved); }
            // Splitting on the marker gives one more piece than there are matches, so 2 means each
            // converter printed exactly one message.
            Assert.Equal(2, output.ToString().Split("ToXML exception: ").Length - 1);
        }

        [Fact]
        public void ToJson_of_text_that_is_not_xml_throws()
        {
            using (var util = new GoNet.Util())
                Assert.Throws<XmlException>(() => util.ToJson("{}"));
            using (var use = new Bloom.GNetUse())
                Assert.Throws<XmlException>(() => use.ToJson("{}"));
        }
    }

    public class TokenCacheConfigTests
    {
        [Fact]
        public void The_config_creates_its_cache_folder()
        {
            // The user's home, for this process, is a new folder: the config must create BloomCE in it.
            string home = Environment.GetEnvironmentVariable("HOME");
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("HOME", root);
            try
            {
                string expected = Path.Combine(root, "BloomCE");
                Assert.Equal(expected, GAzure.TokenCacheConfig.CacheDir);
                Assert.True(Directory.Exists(expected));
            }
            finally
            {
                // HOME is restored before the temporary home and its created BloomCE folder are
                // deleted.
                Environment.SetEnvironmentVariable("HOME", home);
                Directory.Delete(root, true);
            }
        }
    }
}
