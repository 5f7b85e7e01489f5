/*
 * Round-trips one row through `CsvFile`: a text-qualified field and a plain field are written, and
 * the row is read back as an array.
 */
using System.IO;
using Brimerel.Log;
using Xunit;

namespace Game.Tests
{
    public class CsvFileTests
    {
        [Fact]
        public void WrittenRowsReadBackWithTrailingSeparator()
        {
            string name = Path.Combine(Path.GetTempPath(), "csv" + System.Guid.NewGuid().ToString("N"));
            var w = new CsvFile(name);
            w.writeField("level 1");
            w.writeFieldWithOutTextQualifier("42");
            w.writeNextLine();
            w.close();

            var r = new CsvFile(name, true);
            // The qualified field keeps its quotes, the trailing separator yields an empty last
            // element, and `Line` is 2 after one row is read.
            Assert.Equal(new[] { "\"level 1\"", "42", "" }, r.getnextLineAsArray());
            Assert.Equal(2, r.Line);
            r.close();
            // `CsvFile` stores its data under the given name with ".csv" appended.
            File.Delete(name + ".csv");
        }
    }
}
