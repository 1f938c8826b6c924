/*
 * Checks HashObject's reads. A missing key, null, DBNull or a blank value gives the default when
 * read as a value type. Keys match regardless of case, values are converted to the type asked for,
 * and nested JSON objects come back as IHashObject.
 */
using System;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using Xunit;

namespace Enterprise.Tests.Galbenia
{
    public class HashObjectTests
    {
        private enum Mode { Detail, Group }

        [Fact]
        public void MissingNullAndBlankValuesReadAsTheDefault()
        {
            // Keys and values are given as two parallel arrays.
            var hash = new HashObject(new[] { "null", "dbnull", "blank" }, new object[] { null, DBNull.Value, " " });

            Assert.Null(hash["missing"]);
            Assert.Equal(0, hash.GetValue<int>("missing"));
            Assert.Equal(7, hash.GetValue("null", 7));
            Assert.Equal(7m, hash.GetValue("dbnull", 7m));
            // A blank value counts as missing when read as int, but read as string it is returned
            // unchanged.
            Assert.Equal(7, hash.GetValue("blank", 7));
            Assert.Equal(" ", hash.GetValue<string>("blank"));
        }

        [Fact]
        public void ValuesAreConvertedToTheTypeRead()
        {
            var hash = new HashObject();
            hash.Add("Count", "12");
            hash.Add("price", 12.5m);
            hash.Add("flag", "1");
            hash.Add("mode", "group");
            hash.Add("rows", 3L);

            // "Count" is found as "count", and the string "12" is converted to 12.
            Assert.Equal(12, hash.GetValue<int>("count"));
            Assert.Equal("12.5", hash.GetValue<string>("PRICE"));
            // "1" reads as true, and "group" reads as Mode.Group regardless of case.
            Assert.True(hash.GetValue<bool>("flag"));
            Assert.Equal(Mode.Group, hash.GetValue<Mode>("mode"));
            Assert.Equal(3, hash.GetValue<int?>("rows"));
            // A value that is not a number throws FormatException instead of falling back to the
            // default.
            Assert.Throws<FormatException>(() => hash.GetValue<int>("mode"));
        }

        [Fact]
        public void NestedJsonObjectsReadAsHashObjects()
        {
            var hash = JsonConvert.DeserializeObject<HashObject>("{\"Line\":{\"Qty\":2,\"Name\":\"a\"}}");

            // The nested JSON object is read as an IHashObject, and its keys also match regardless
            // of case.
            IHashObject line = hash.GetValue<IHashObject>("line");

            Assert.Equal(2m, line.GetValue<decimal>("qty"));
            Assert.Equal("a", line.GetValue<string>("NAME"));
        }
    }
}
