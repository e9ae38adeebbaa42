using System.Globalization;
using System.Threading;
using Xunit;

namespace SimPad_Audio_Editor.Tests
{
    public class FileSizeFormatProviderTests
    {
        /// <summary>
        /// For example, 2411724 / 1048576 is about 2.30, shown as 2.3 MB.
        /// </summary>
        [Theory]
        [InlineData(512, "512 B")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(2411724, "2.3 MB")]
        [InlineData(1181116006, "1.1 GB")]
        public void SizeStepsBy1024(int bytes, string expected)
        {
            // Invariant culture fixes the decimal point in the expected strings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal(expected, string.Format(new FileSizeFormatProvider(), "{0:fs}", bytes));
        }

        [Fact]
        public void OtherFormatsAreTheValuesOwn()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // Without fs, 1536 stays unscaled.
            Assert.Equal("1536 0042", string.Format(new FileSizeFormatProvider(), "{0} {1:0000}", 1536, 42));
        }
    }
}
