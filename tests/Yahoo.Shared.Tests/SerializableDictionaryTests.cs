/*
 * Round-trips a SerializableDictionary through XmlSerializer inside a class that has another field
 * after it. The test checks both the entries and that reading the dictionary leaves the next
 * element intact.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;
using Yahoo.Shared;

namespace Yahoo.Shared.Tests
{
    public class SerializableDictionaryTests
    {
        public class Holder
        {
            /// <summary>
            /// The dictionary is written as element "d" with After following it, so reading "d"
            /// must stop at its own end.
            /// </summary>
            [XmlElement("d", Type = typeof(SerializableDictionary<string, int>))]
            public SerializableDictionary<string, int> D = new SerializableDictionary<string, int>();
            public string After = "";
        }

        static Holder RoundTrip(Holder h)
        {
            var ser = new XmlSerializer(typeof(Holder));
            var sw = new StringWriter();
            ser.Serialize(sw, h);
            // Serializes to a string and reads it back with the same serializer for Holder.
            return (Holder)ser.Deserialize(new StringReader(sw.ToString()));
        }

        [Fact]
        public void RoundTripsThroughXmlSerializer()
        {
            var h = new Holder();
            h.D["a"] = 1; h.D["b"] = 2;
            h.After = "x";
            var back = RoundTrip(h);
            Assert.Equal(2, back.D.Count);
            Assert.Equal(2, back.D["b"]);
            Assert.Equal("x", back.After);
        }

        [Fact]
        public void EmptyDictionaryDoesNotSwallowFollowingElements()
        {
            // An empty dictionary must come back empty without its reader consuming the After
            // element.
            var back = RoundTrip(new Holder { After = "x" });
            Assert.Empty(back.D);
            Assert.Equal("x", back.After);
        }
    }
}
