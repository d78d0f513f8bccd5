/*
 * Checks the game's own BigInteger from AFramework, which N builds from a string through the
 * type's implicit conversion. The tests cover decimal fractions kept through arithmetic, sizes
 * past long and double, comparison and hashing by value whatever the scale, whole and fractional
 * powers, and both suffixed display forms.
 */
using System;
using AFramework;
using Xunit;

namespace GameTests
{
    /// <summary>The game's big number: fractions kept, values past long's range, and its short display.</summary>
    public class BigIntegerTests
    {
        static BigInteger N(string text)
        {
            return text;
        }

        [Fact]
        public void ArithmeticKeepsFractionsAndGoesPastLong()
        {
            // A gold multiplier, a percent and a ratio behave as real numbers.
            Assert.Equal(N("3.5"), (BigInteger)7 * (BigInteger)0.5f);
            Assert.Equal(N("1.5"), (BigInteger)150 / (BigInteger)100f);
            Assert.Equal(0.25f, ((BigInteger)30 / (BigInteger)120).ToFloat());
            Assert.Equal(N("0.3"), (BigInteger)0.1f + (BigInteger)0.2f);
            // Division stops at twenty fractional digits, so 1/3 gives exactly that many 3s, with
            // the last one not rounded.
            Assert.Equal(N("0.33333333333333333333"), (BigInteger)1 / (BigInteger)3);

            BigInteger big = (BigInteger)long.MaxValue * 1000 + 1;
            Assert.Equal("9223372036854775807001", big.ToString());
            Assert.Equal(N("-9223372036854775807001"), (BigInteger)0 - big);
            Assert.Equal(big, BigInteger.Abs((BigInteger)0 - big));
            Assert.Equal(N("1E+40") * N("1E+40"), N("1E+80"));
            Assert.Equal(N("1E+40"), N("1.5E+40") - N("0.5E+40"));
            // Past int's range ToInt gives int.MaxValue, and a fraction is cut toward zero, so
            // -2.9 gives -2, not -3.
            Assert.Equal(int.MaxValue, big.ToInt());
            Assert.Equal(-2, N("-2.9").ToInt());
            Assert.Throws<DivideByZeroException>(() => big / (BigInteger)0);
        }

        [Fact]
        public void ComparesByValueAcrossScales()
        {
            Assert.True(N("2.5") > 2);
            Assert.True(N("1E+30") > (BigInteger)long.MaxValue);
            Assert.True(N("-1E+30") < N("-0.5"));
            // 2.50 and 2.5 differ only in scale, so both == and GetHashCode must ignore trailing
            // zeros, or equal values would hash apart.
            Assert.True(N("2.50") == N("2.5"));
            Assert.True(N("100") >= (BigInteger)100f);
            Assert.False(N("0.5") <= 0);
            // == accepts null operands: two nulls are equal, and zero is not equal to null.
            Assert.True((BigInteger)null == null);
            Assert.False(N("0") == null);
            Assert.Equal(N("2.50").GetHashCode(), N("2.5").GetHashCode());
        }

        [Fact]
        public void PowersWholeAndFractional()
        {
            Assert.Equal(N("1024"), BigInteger.Pow(2, 10));
            Assert.Equal(N("0.125"), BigInteger.Pow(2, -3));
            Assert.Equal(N("1.1025"), BigInteger.Pow(N("1.05"), 2));
            Assert.Equal(N("1E+60"), BigInteger.Pow(1000, 20));
            Assert.Equal(10f, BigInteger.Pow(100, N("0.5")).ToFloat(), 4);
            // A fractional power of a value past double's range keeps its size.
            Assert.Equal(1f, (BigInteger.Pow(N("4E+400"), N("0.5")) / N("2E+200")).ToFloat(), 5);
        }

        /// <summary>
        /// Both forms cut digits rather than round: the full one keeps two decimals and the short
        /// one keeps one, so 999999 gives 999.99K and 999.9K. 1E+15 is aa and 1E+18 is ab, so
        /// 12345E+15 (12.345E+18) gives 12.34ab.
        /// </summary>
        [Theory]
        [InlineData("0", "0", "0")]
        [InlineData("999.9", "999", "999")]
        [InlineData("1000", "1K", "1K")]
        [InlineData("999999", "999.99K", "999.9K")]
        [InlineData("1E+15", "1aa", "1aa")]
        [InlineData("12345E+15", "12.34ab", "12.3ab")]
        [InlineData("1E+2043", "1aaa", "1aaa")]
        [InlineData("-1500", "-1.5K", "-1.5K")]
        [InlineData("-0.5", "0", "0")]
        public void DisplaysWithUnitSuffixes(string value, string display, string shortDisplay)
        {
            Assert.Equal(display, N(value).ToDisplayString());
            Assert.Equal(shortDisplay, N(value).ToShortDisplayString());
        }
    }
}
