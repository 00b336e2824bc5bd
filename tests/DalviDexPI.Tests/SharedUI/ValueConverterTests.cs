/*
 * Calls the two converters directly with the invariant culture. InvertBoolean negates in both
 * directions and throws on null. Substring cuts a string to an int count and leaves shorter
 * strings whole. It passes an int value, or a count given as a string, through unchanged, and
 * throws NotSupportedException on ConvertBack.
 */
using System;
using System.Globalization;
using SharedUI.ValueConveters;
using Xunit;

namespace DalviDexPI.Tests.UI
{
    public class ValueConverterTests
    {
        [Fact]
        public void InvertBooleanInvertsBothWaysAndRejectsNonBooleans()
        {
            var converter = new InvertBooleanValueConverter();

            Assert.Equal(false, converter.Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.ConvertBack(false, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.ThrowsAny<Exception>(() => converter.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Theory]
        [InlineData("abcdef", 4, "abcd")]
        [InlineData("abc", 4, "abc")]
        [InlineData("abcd", 4, "abcd")]
        public void SubstringCutsTextToTheCount(string text, int count, string expected)
        {
            Assert.Equal(expected, new SubstringValueConverter().Convert(text, typeof(string), count, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void SubstringPassesOtherValuesThroughAndDoesNotConvertBack()
        {
            var converter = new SubstringValueConverter();

            Assert.Equal("abcdef", converter.Convert("abcdef", typeof(string), "4", CultureInfo.InvariantCulture));
            // An int value comes back as it is, even with a count of one.
            Assert.Equal(42, converter.Convert(42, typeof(string), 1, CultureInfo.InvariantCulture));
            Assert.Throws<NotSupportedException>(() => converter.ConvertBack("abc", typeof(string), 4, CultureInfo.InvariantCulture));
        }
    }
}
