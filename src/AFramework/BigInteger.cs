/*
 * Holds an exact signed decimal as a System.Numerics.BigInteger mantissa and a power-of-ten scale,
 * so the value is mantissa x 10^-scale. Every result passes through the private constructor, which
 * cuts the fraction to MaxScale digits and strips trailing zeros, so each value has one
 * representation and equality can compare the parts directly. Addition, subtraction and comparison
 * first bring both operands to the larger scale. Multiplication adds the scales, and division
 * shifts by powers of ten. Text and numbers come in through Parse, and Unity serialization
 * round-trips the value through the decimal text in mValue.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// The game's big number: an exact decimal of any size (mantissa x 10^-scale), fractions kept
    /// up to MaxScale digits. Instances never change, so they can be shared. JsonUtility saves it
    /// as its decimal text.
    /// </summary>
    [Serializable]
    public class BigInteger : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Fraction digits kept after a division or a product; more are cut off.
        /// </summary>
        private const int MaxScale = 20;

        /// <summary>
        /// Unit names for thousand groups 0 to 4; groups from 5 on are spelled in letters by
        /// UnitName.
        /// </summary>
        private static readonly string[] sUnits = { "", "K", "M", "B", "T" };
        /// <summary>
        /// Powers 10^0 to 10^63 are kept ready; Pow10 computes larger ones when asked.
        /// </summary>
        private static readonly System.Numerics.BigInteger[] sPow10 = BuildPow10(64);

        /// <summary>
        /// Only this text is serialized; it is filled from the parts just before saving and parsed
        /// back into them after loading.
        /// </summary>
        [SerializeField]
        private string mValue;

        [NonSerialized]
        private System.Numerics.BigInteger mMantissa;
        /// <summary>
        /// Always between 0 and MaxScale: Parse and the constructor never leave it negative, and
        /// zero always has scale 0.
        /// </summary>
        [NonSerialized]
        private int mScale;

        /// <summary>
        /// A default instance is zero, the same value an empty mValue loads as.
        /// </summary>
        public BigInteger()
        {
        }

        /// <summary>
        /// Copies only the parts; mValue is rebuilt from them at the next serialization.
        /// </summary>
        public BigInteger(BigInteger other)
        {
            mMantissa = other.mMantissa;
            mScale = other.mScale;
        }

        private BigInteger(System.Numerics.BigInteger mantissa, int scale)
        {
            // Normalized: no trailing zero digits in the fraction, so equal values have equal parts.
            if (scale > MaxScale)
            {
                // Extra digits are dropped by truncation toward zero, as
                // System.Numerics.BigInteger division does, so mantissa -7 at scale 21 becomes 0.
                mantissa /= Pow10(scale - MaxScale);
                scale = MaxScale;
            }
            // Example: mantissa 1500 at scale 3 (1.500) becomes 15 at scale 1 (1.5).
            while (scale > 0 && !mantissa.IsZero && (mantissa % 10).IsZero)
            {
                mantissa /= 10;
                scale--;
            }
            if (mantissa.IsZero)
            {
                // Zero always gets scale 0, so 0.0 and 0 compare and hash alike.
                scale = 0;
            }
            mMantissa = mantissa;
            mScale = scale;
        }

        #region conversions
        public static implicit operator BigInteger(int value)
        {
            return new BigInteger(value, 0);
        }

        public static implicit operator BigInteger(long value)
        {
            return new BigInteger(value, 0);
        }

        /// <summary>
        /// Takes the float's shortest decimal text, so 0.1f becomes exactly 0.1.
        /// </summary>
        public static implicit operator BigInteger(float value)
        {
            return Parse(value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static implicit operator BigInteger(double value)
        {
            return Parse(value.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Decimal text such as "123", "-0.5" or "1.5E+40".
        /// </summary>
        public static implicit operator BigInteger(string value)
        {
            return Parse(value);
        }

        private static BigInteger Parse(string text)
        {
            string s = text.Trim();
            int exponent = 0;
            // The exponent is taken off first, so "1.5E+40" leaves "1.5" with exponent 40.
            int e = s.IndexOfAny(new char[] { 'e', 'E' });
            if (e >= 0)
            {
                // AllowLeadingSign admits "+40" and "-3"; a malformed exponent makes int.Parse
                // throw FormatException.
                exponent = int.Parse(s.Substring(e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
                s = s.Substring(0, e);
            }
            // NaN and the infinities, as double and float write them, have no decimal value and
            // are refused.
            if (s == "NaN" || s.EndsWith("Infinity"))
            {
                throw new OverflowException("BigInteger cannot hold " + text);
            }
            int scale = 0;
            int dot = s.IndexOf('.');
            if (dot >= 0)
            {
                // Each digit after the dot adds one to the scale: "-0.5" gives mantissa -5 at
                // scale 1.
                scale = s.Length - dot - 1;
                s = s.Remove(dot, 1);
            }
            System.Numerics.BigInteger mantissa = System.Numerics.BigInteger.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            // Example: "1.5E+40" gives scale 1 - 40 = -39, so mantissa 15 is multiplied by 10^39
            // and the scale is set to 0, which keeps it non-negative.
            scale -= exponent;
            if (scale < 0)
            {
                mantissa *= Pow10(-scale);
                scale = 0;
            }
            // Text with more than MaxScale fraction digits is cut here by the constructor.
            return new BigInteger(mantissa, scale);
        }

        public float ToFloat()
        {
            return (float)ToDouble();
        }

        /// <summary>
        /// The whole part, cut toward zero and held inside int's range.
        /// </summary>
        public int ToInt()
        {
            // The whole part truncates toward zero, so -2.7 gives -2, and 3E+10 is held at
            // int.MaxValue.
            System.Numerics.BigInteger whole = WholePart();
            if (whole > int.MaxValue)
                return int.MaxValue;
            if (whole < int.MinValue)
                return int.MinValue;
            return (int)whole;
        }

        private double ToDouble()
        {
            if (mScale == 0)
                return (double)mMantissa;
            // The conversion to double can lose digits, and a mantissa beyond double's range
            // becomes infinity.
            return (double)mMantissa / Math.Pow(10, mScale);
        }

        private System.Numerics.BigInteger WholePart()
        {
            return mScale == 0 ? mMantissa : mMantissa / Pow10(mScale);
        }
        #endregion

        #region arithmetic
        public static BigInteger operator +(BigInteger a, BigInteger b)
        {
            // Example: for 1.5 + 0.25 both go to scale 2, so 150 + 25 = 175, which is 1.75.
            int scale = Math.Max(a.mScale, b.mScale);
            return new BigInteger(a.Scaled(scale) + b.Scaled(scale), scale);
        }

        public static BigInteger operator -(BigInteger a, BigInteger b)
        {
            int scale = Math.Max(a.mScale, b.mScale);
            return new BigInteger(a.Scaled(scale) - b.Scaled(scale), scale);
        }

        public static BigInteger operator -(BigInteger a)
        {
            return new BigInteger(-a.mMantissa, a.mScale);
        }

        public static BigInteger operator *(BigInteger a, BigInteger b)
        {
            // Scales add, so 0.5 x 0.5 gives mantissa 25 at scale 2. A scale sum over MaxScale is
            // cut by the constructor, so very small products can become zero.
            return new BigInteger(a.mMantissa * b.mMantissa, a.mScale + b.mScale);
        }

        /// <summary>
        /// Keeps MaxScale fraction digits: 1 / 3 is 0.333... and 150 / 100 is 1.5.
        /// </summary>
        public static BigInteger operator /(BigInteger a, BigInteger b)
        {
            if (b.mMantissa.IsZero)
                throw new DivideByZeroException();
            // a/b = (ma * 10^(MaxScale + sb - sa) / mb) * 10^-MaxScale
            int shift = MaxScale + b.mScale - a.mScale;
            System.Numerics.BigInteger numerator = a.mMantissa;
            System.Numerics.BigInteger denominator = b.mMantissa;
            // When shift is negative the denominator is scaled up instead, so every power of ten
            // used stays non-negative.
            if (shift >= 0)
                numerator *= Pow10(shift);
            else
                denominator *= Pow10(-shift);
            // The quotient truncates toward zero at MaxScale digits. For 150 / 100, shift is 20,
            // and 150 x 10^20 / 100 = 15 x 10^19 at scale 20, which normalizes to 1.5.
            return new BigInteger(numerator / denominator, MaxScale);
        }

        public static BigInteger Abs(BigInteger value)
        {
            return value.mMantissa.Sign < 0 ? -value : value;
        }

        /// <summary>
        /// A whole exponent is exact (within MaxScale fraction digits); a fractional one goes
        /// through logarithms, so it is exact to about 15 digits.
        /// </summary>
        public static BigInteger Pow(BigInteger value, BigInteger exponent)
        {
            // Only a whole exponent within int's range takes the exact path; 2.5 or 10^12 go
            // through logarithms instead.
            if (exponent.mScale == 0 && System.Numerics.BigInteger.Abs(exponent.mMantissa) <= int.MaxValue)
            {
                int n = (int)exponent.mMantissa;
                BigInteger result = 1;
                BigInteger square = value;
                // This is square-and-multiply. For n = 5 (binary 101), result picks up value and
                // value^4. The square is skipped at the last bit because it would not be used.
                for (int k = Math.Abs(n); k > 0; k >>= 1)
                {
                    if ((k & 1) == 1)
                        result *= square;
                    if (k > 1)
                        square *= square;
                }
                // A negative exponent inverts through division, so zero raised to a negative power
                // throws DivideByZeroException. For n = 0, result stays 1. Each product is cut to
                // MaxScale digits along the way.
                return n < 0 ? 1 / result : result;
            }
            // A zero or negative base falls back to Math.Pow. A NaN result, as for a negative
            // base, makes the conversion from double throw OverflowException.
            if (value.mMantissa.Sign <= 0)
                return Math.Pow(value.ToDouble(), exponent.ToDouble());
            // 10^(exponent * log10(value)), split into a 16-digit mantissa and a power of ten.
            double log10 = exponent.ToDouble() * (System.Numerics.BigInteger.Log10(value.mMantissa) - value.mScale);
            double whole = Math.Floor(log10);
            // 10^(fraction + 15) is a 16-digit integer. For 2^0.5, log10 is 0.150515, whole is 0,
            // digits is 1414213562373095 and power is -15, giving 1.414213562373095.
            System.Numerics.BigInteger digits = new System.Numerics.BigInteger(Math.Round(Math.Pow(10, log10 - whole + 15)));
            int power = (int)whole - 15;
            return power >= 0 ? new BigInteger(digits * Pow10(power), 0) : new BigInteger(digits, -power);
        }
        #endregion

        #region comparison
        private int CompareTo(BigInteger other)
        {
            int scale = Math.Max(mScale, other.mScale);
            return Scaled(scale).CompareTo(other.Scaled(scale));
        }

        public static bool operator <(BigInteger a, BigInteger b)
        {
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(BigInteger a, BigInteger b)
        {
            return a.CompareTo(b) > 0;
        }

        public static bool operator <=(BigInteger a, BigInteger b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >=(BigInteger a, BigInteger b)
        {
            return a.CompareTo(b) >= 0;
        }

        /// <summary>
        /// By value; null equals only null.
        /// </summary>
        public static bool operator ==(BigInteger a, BigInteger b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            // The parts are compared directly, which is exact only because the constructor
            // normalizes every value.
            return a.mScale == b.mScale && a.mMantissa == b.mMantissa;
        }

        public static bool operator !=(BigInteger a, BigInteger b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as BigInteger;
        }

        public override int GetHashCode()
        {
            // This agrees with ==, since equal values share both parts.
            return mMantissa.GetHashCode() ^ mScale;
        }
        #endregion

        #region text
        /// <summary>
        /// The exact decimal text, e.g. "-1234.5".
        /// </summary>
        public override string ToString()
        {
            string digits = System.Numerics.BigInteger.Abs(mMantissa).ToString(CultureInfo.InvariantCulture);
            if (mScale > 0)
            {
                // Padding leaves a digit before the dot: mantissa 5 at scale 3 becomes "0005",
                // then "0.005".
                digits = digits.PadLeft(mScale + 1, '0');
                digits = digits.Insert(digits.Length - mScale, ".");
            }
            return mMantissa.Sign < 0 ? "-" + digits : digits;
        }

        /// <summary>
        /// Whole numbers below 1000, then up to two decimals and a unit: 1234567 gives "1.23M".
        /// </summary>
        public string ToDisplayString()
        {
            return ToUnitString(2);
        }

        /// <summary>
        /// As ToDisplayString with at most one decimal: 1234567 gives "1.2M".
        /// </summary>
        public string ToShortDisplayString()
        {
            return ToUnitString(1);
        }

        /// <summary>
        /// Units go K, M, B, T, then aa, ab ... az, ba ... for each further factor of 1000. Digits
        /// are cut, not rounded, so 999999 shows 999.99K and never 1000K.
        /// </summary>
        private string ToUnitString(int decimals)
        {
            System.Numerics.BigInteger whole = System.Numerics.BigInteger.Abs(WholePart());
            // The fraction is never shown, and the sign is dropped when the whole part is zero, so
            // -0.5 shows "0" and not "-0".
            string sign = mMantissa.Sign < 0 && !whole.IsZero ? "-" : string.Empty;
            string digits = whole.ToString(CultureInfo.InvariantCulture);
            // Example: 1234567 has 7 digits, so group is 2, head is the one digit "1" and two
            // decimals give "23", making "1.23M".
            int group = (digits.Length - 1) / 3;
            if (group == 0)
                return sign + digits;
            int head = digits.Length - group * 3;
            // Group 1 or more leaves at least three digits after the head, so one or two decimals
            // always fit. Trimming the zeros makes 1000000 show "1M".
            string fraction = digits.Substring(head, decimals).TrimEnd('0');
            StringBuilder text = new StringBuilder(sign);
            text.Append(digits, 0, head);
            if (fraction.Length > 0)
                text.Append('.').Append(fraction);
            return text.Append(UnitName(group)).ToString();
        }

        private static string UnitName(int group)
        {
            if (group < sUnits.Length)
                return sUnits[group];
            // Group 5 is "aa"; each letter position counts in base 26.
            int index = group - sUnits.Length;
            // Group 5 gives index 0, which is "aa". Two letters cover groups 5 to 680, and group
            // 681 starts three letters at "aaa".
            string name = string.Empty;
            int letters = 2;
            int count = 26 * 26;
            while (index >= count)
            {
                index -= count;
                letters++;
                count *= 26;
            }
            for (int i = 0; i < letters; i++)
            {
                // Letters are built from the right, so index 1 gives "ab".
                name = (char)('a' + index % 26) + name;
                index /= 26;
            }
            return name;
        }
        #endregion

        #region save
        public void OnBeforeSerialize()
        {
            mValue = ToString();
        }

        public void OnAfterDeserialize()
        {
            // Empty or missing text loads as zero.
            BigInteger value = string.IsNullOrEmpty(mValue) ? new BigInteger() : Parse(mValue);
            mMantissa = value.mMantissa;
            mScale = value.mScale;
        }
        #endregion

        private System.Numerics.BigInteger Scaled(int scale)
        {
            // Callers pass the larger of two scales, so this only ever multiplies, never divides.
            return scale == mScale ? mMantissa : mMantissa * Pow10(scale - mScale);
        }

        private static System.Numerics.BigInteger Pow10(int n)
        {
            return n < sPow10.Length ? sPow10[n] : System.Numerics.BigInteger.Pow(10, n);
        }

        private static System.Numerics.BigInteger[] BuildPow10(int count)
        {
            System.Numerics.BigInteger[] table = new System.Numerics.BigInteger[count];
            table[0] = System.Numerics.BigInteger.One;
            for (int i = 1; i < count; i++)
                table[i] = table[i - 1] * 10;
            return table;
        }
    }
}
