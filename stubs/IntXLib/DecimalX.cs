// Stand-in for the IntX library's DecimalX: a signed decimal number of any size with a fixed
// 18 decimal places, kept as a BigInteger counting units of 10^-18.
using System;
using System.Globalization;
using System.Numerics;

namespace IntXLib
{
    public struct DecimalX
    {
        const int Places = 18;
        static readonly BigInteger One = BigInteger.Pow(10, Places);
        const string Suffixes = "KMBT";

        BigInteger units;

        public DecimalX(int value)
        {
            units = value * One;
        }

        // Decimal text such as "1234.000000999" or "-1.5e3"; places past the 18th are cut off.
        public DecimalX(string text)
        {
            units = ParseUnits(text);
        }

        static DecimalX FromUnits(BigInteger units)
        {
            DecimalX result = new DecimalX();
            result.units = units;
            return result;
        }

        static BigInteger ParseUnits(string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            string s = text.Trim();
            int exponent = 0;
            int e = s.IndexOfAny(new[] { 'e', 'E' });
            if (e >= 0)
            {
                exponent = int.Parse(s.Substring(e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
                s = s.Substring(0, e);
            }
            bool negative = s.StartsWith("-");
            if (negative || s.StartsWith("+")) s = s.Substring(1);
            int dot = s.IndexOf('.');
            string digits = dot < 0 ? s : s.Remove(dot, 1);
            int shift = Places + exponent - (dot < 0 ? 0 : s.Length - dot - 1);
            BigInteger value = BigInteger.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture);
            value = shift >= 0 ? value * BigInteger.Pow(10, shift) : value / BigInteger.Pow(10, -shift);
            return negative ? -value : value;
        }

        public static implicit operator DecimalX(int value) { return new DecimalX(value); }
        public static implicit operator DecimalX(long value) { return FromUnits(value * One); }

        // Goes through the shortest text that reads back as the same double, so 1.07 is 1.07.
        public static implicit operator DecimalX(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) throw new OverflowException("DecimalX cannot hold " + value);
            return FromUnits(ParseUnits(value.ToString("R", CultureInfo.InvariantCulture)));
        }

        public static explicit operator double(DecimalX value)
        {
            return double.Parse(value.ToString(), CultureInfo.InvariantCulture);
        }

        public static explicit operator float(DecimalX value) { return (float)(double)value; }

        public static DecimalX operator +(DecimalX a, DecimalX b) { return FromUnits(a.units + b.units); }
        public static DecimalX operator -(DecimalX a, DecimalX b) { return FromUnits(a.units - b.units); }
        public static DecimalX operator -(DecimalX a) { return FromUnits(-a.units); }
        public static DecimalX operator *(DecimalX a, DecimalX b) { return FromUnits(a.units * b.units / One); }
        public static DecimalX operator /(DecimalX a, DecimalX b) { return FromUnits(a.units * One / b.units); }

        public static bool operator <(DecimalX a, DecimalX b) { return a.units < b.units; }
        public static bool operator >(DecimalX a, DecimalX b) { return a.units > b.units; }
        public static bool operator <=(DecimalX a, DecimalX b) { return a.units <= b.units; }
        public static bool operator >=(DecimalX a, DecimalX b) { return a.units >= b.units; }
        public static bool operator ==(DecimalX a, DecimalX b) { return a.units == b.units; }
        public static bool operator !=(DecimalX a, DecimalX b) { return a.units != b.units; }

        public override bool Equals(object obj) { return obj is DecimalX && ((DecimalX)obj).units == units; }
        public override int GetHashCode() { return units.GetHashCode(); }

        // A negative power is one divided by the positive power.
        public static DecimalX Pow(DecimalX value, int power)
        {
            if (power < 0) return (DecimalX)1 / Pow(value, -power);
            DecimalX result = 1;
            while (power > 0)
            {
                if ((power & 1) != 0) result *= value;
                value *= value;
                power >>= 1;
            }
            return result;
        }

        public static DecimalX Floor(DecimalX value)
        {
            BigInteger remainder;
            BigInteger whole = BigInteger.DivRem(value.units, One, out remainder);
            if (remainder.Sign < 0) whole -= 1;
            return FromUnits(whole * One);
        }

        public static DecimalX Ceiling(DecimalX value) { return -Floor(-value); }

        public static DecimalX Round(DecimalX value) { return Round(value, 0); }

        // Halves round away from zero.
        public static DecimalX Round(DecimalX value, int digits)
        {
            if (digits >= Places) return value;
            BigInteger step = BigInteger.Pow(10, Places - digits);
            BigInteger remainder;
            BigInteger count = BigInteger.DivRem(BigInteger.Abs(value.units), step, out remainder);
            if (remainder * 2 >= step) count += 1;
            return FromUnits(value.units.Sign * count * step);
        }

        // Plain decimal text without trailing zeros.
        public override string ToString()
        {
            BigInteger fraction;
            BigInteger whole = BigInteger.DivRem(BigInteger.Abs(units), One, out fraction);
            string text = whole.ToString(CultureInfo.InvariantCulture);
            if (!fraction.IsZero) text += "." + fraction.ToString(CultureInfo.InvariantCulture).PadLeft(Places, '0').TrimEnd('0');
            return units.Sign < 0 ? "-" + text : text;
        }

        // The display form: below 1000 the whole number with any fraction rounded up; then three
        // significant digits, cut, with K, M, B or T; from 10^15 on, like "1.23e15".
        public string ToShortString()
        {
            string sign = units.Sign < 0 ? "-" : "";
            BigInteger size = BigInteger.Abs(units);
            if (size < 1000 * One) return sign + ((size + One - 1) / One).ToString(CultureInfo.InvariantCulture);
            string digits = (size / One).ToString(CultureInfo.InvariantCulture);
            int exponent = digits.Length - 1;
            if (exponent >= 3 * (Suffixes.Length + 1)) return sign + Leading(digits, 1) + "e" + exponent;
            return sign + Leading(digits, exponent % 3 + 1) + Suffixes[exponent / 3 - 1];
        }

        // The first three digits with the point after wholeDigits of them, trailing zeros dropped.
        static string Leading(string digits, int wholeDigits)
        {
            string fraction = digits.Substring(wholeDigits, 3 - wholeDigits).TrimEnd('0');
            return digits.Substring(0, wholeDigits) + (fraction.Length > 0 ? "." + fraction : "");
        }
    }
}
