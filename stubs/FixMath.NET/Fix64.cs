// Stand-in for the FixMath.NET library (its Fix64 type), written from what the game's code calls;
// it is not the library's own code. A real, deterministic Q31.32 fixed-point number: the value is
// RawValue / 2^32, held in a long, and every operation is integer arithmetic so all machines agree.

using System;
using System.Globalization;

namespace FixMath.NET
{
    /// <summary>
    /// Signed Q31.32 fixed-point number. + - * saturate at MaxValue / the most negative value
    /// instead of wrapping; / throws DivideByZeroException on a zero divisor and saturates
    /// otherwise; conversions to int and long round down (floor).
    /// </summary>
    [Serializable]
    public partial struct Fix64 : IEquatable<Fix64>, IComparable<Fix64>
    {
        const int FRACTIONAL_BITS = 32;
        const long ONE_RAW = 1L << FRACTIONAL_BITS;
        const long FRACTION_MASK = ONE_RAW - 1;
        const long MAX_RAW = long.MaxValue;
        const long MIN_RAW = long.MinValue;
        const double ONE_DOUBLE = 4294967296.0;
        const decimal ONE_DECIMAL = 4294967296m;

        long m_RawValue;

        public static readonly Fix64 Zero = FromRaw(0L);
        public static readonly Fix64 One = FromRaw(ONE_RAW);
        public static readonly Fix64 MaxValue = FromRaw(MAX_RAW);
        static readonly Fix64 s_MinValue = FromRaw(MIN_RAW);

        public Fix64(int value)
        {
            m_RawValue = (long)value << FRACTIONAL_BITS;
        }

        /// <summary>The underlying value scaled by 2^32.</summary>
        public long RawValue { get { return m_RawValue; } }

        public static Fix64 FromRaw(long rawValue)
        {
            Fix64 result = default(Fix64);
            result.m_RawValue = rawValue;
            return result;
        }

        // Clamps a wide intermediate result into the representable range.
        static Fix64 Saturate(Int128 raw)
        {
            if (raw > MAX_RAW)
                return MaxValue;
            if (raw < MIN_RAW)
                return s_MinValue;
            return FromRaw((long)raw);
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        // Rounding and sign

        /// <summary>Largest integer not above the value, e.g. Floor(-1.5) is -2.</summary>
        public static Fix64 Floor(Fix64 value)
        {
            return FromRaw(value.m_RawValue & ~FRACTION_MASK);
        }

        /// <summary>Smallest integer not below the value, e.g. Ceiling(-1.5) is -1 (saturates).</summary>
        public static Fix64 Ceiling(Fix64 value)
        {
            if ((value.m_RawValue & FRACTION_MASK) == 0)
                return value;
            return Floor(value) + One;
        }

        public static Fix64 Abs(Fix64 value)
        {
            if (value.m_RawValue == MIN_RAW)
                return MaxValue;
            return FromRaw(value.m_RawValue < 0 ? -value.m_RawValue : value.m_RawValue);
        }

        /// <summary>-1, 0 or 1.</summary>
        public static int Sign(Fix64 value)
        {
            return value.m_RawValue < 0 ? -1 : (value.m_RawValue > 0 ? 1 : 0);
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        // Arithmetic

        public static Fix64 operator +(Fix64 a, Fix64 b)
        {
            return Saturate((Int128)a.m_RawValue + b.m_RawValue);
        }

        public static Fix64 operator -(Fix64 a, Fix64 b)
        {
            return Saturate((Int128)a.m_RawValue - b.m_RawValue);
        }

        public static Fix64 operator -(Fix64 value)
        {
            return Saturate(-(Int128)value.m_RawValue);
        }

        /// <summary>Product rounded to the nearest raw step (halves away from zero).</summary>
        public static Fix64 operator *(Fix64 a, Fix64 b)
        {
            Int128 product = (Int128)a.m_RawValue * b.m_RawValue;
            bool negative = product < 0;
            Int128 magnitude = negative ? -product : product;
            magnitude = (magnitude + (ONE_RAW >> 1)) >> FRACTIONAL_BITS;
            return Saturate(negative ? -magnitude : magnitude);
        }

        /// <summary>Quotient rounded to the nearest raw step (halves away from zero).</summary>
        public static Fix64 operator /(Fix64 a, Fix64 b)
        {
            if (b.m_RawValue == 0)
                throw new DivideByZeroException();

            Int128 numerator = (Int128)a.m_RawValue << FRACTIONAL_BITS;
            Int128 quotient = numerator / b.m_RawValue;
            Int128 remainder = numerator % b.m_RawValue;
            if (Int128.Abs(remainder) * 2 >= Int128.Abs((Int128)b.m_RawValue))
                quotient += ((numerator < 0) == (b.m_RawValue < 0)) ? 1 : -1;
            return Saturate(quotient);
        }

        /// <summary>Remainder with the sign of the dividend, as for integers; throws on zero.</summary>
        public static Fix64 operator %(Fix64 a, Fix64 b)
        {
            if (b.m_RawValue == 0)
                throw new DivideByZeroException();
            if (b.m_RawValue == -1)
                return Zero;
            return FromRaw(a.m_RawValue % b.m_RawValue);
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        // Comparison

        public static bool operator ==(Fix64 a, Fix64 b) { return a.m_RawValue == b.m_RawValue; }
        public static bool operator !=(Fix64 a, Fix64 b) { return a.m_RawValue != b.m_RawValue; }
        public static bool operator <(Fix64 a, Fix64 b) { return a.m_RawValue < b.m_RawValue; }
        public static bool operator >(Fix64 a, Fix64 b) { return a.m_RawValue > b.m_RawValue; }
        public static bool operator <=(Fix64 a, Fix64 b) { return a.m_RawValue <= b.m_RawValue; }
        public static bool operator >=(Fix64 a, Fix64 b) { return a.m_RawValue >= b.m_RawValue; }

        ///////////////////////////////////////////////////////////////////////////////////////////
        // Conversions (all explicit; out-of-range values saturate, NaN becomes zero)

        public static explicit operator Fix64(int value)
        {
            return new Fix64(value);
        }

        public static explicit operator Fix64(long value)
        {
            if (value > int.MaxValue)
                return MaxValue;
            if (value < int.MinValue)
                return s_MinValue;
            return FromRaw(value << FRACTIONAL_BITS);
        }

        public static explicit operator Fix64(float value)
        {
            // float to double is exact, so both routes give the same raw value.
            return (Fix64)(double)value;
        }

        public static explicit operator Fix64(double value)
        {
            if (double.IsNaN(value))
                return Zero;
            // Scaling by a power of two is exact; round to the nearest raw step.
            double scaled = value * ONE_DOUBLE;
            if (scaled >= 9223372036854775807.0)
                return MaxValue;
            if (scaled <= -9223372036854775808.0)
                return s_MinValue;
            return FromRaw((long)Math.Round(scaled, MidpointRounding.AwayFromZero));
        }

        public static explicit operator Fix64(decimal value)
        {
            if (value >= 2147483648m)
                return MaxValue;
            if (value < -2147483648m)
                return s_MinValue;
            decimal scaled = Math.Round(value * ONE_DECIMAL, MidpointRounding.AwayFromZero);
            return scaled > long.MaxValue ? MaxValue : FromRaw((long)scaled);
        }

        /// <summary>Rounds down: (int)(Fix64)(-0.5f) is -1.</summary>
        public static explicit operator int(Fix64 value)
        {
            return (int)(value.m_RawValue >> FRACTIONAL_BITS);
        }

        /// <summary>Rounds down, like the int conversion.</summary>
        public static explicit operator long(Fix64 value)
        {
            return value.m_RawValue >> FRACTIONAL_BITS;
        }

        public static explicit operator float(Fix64 value)
        {
            return (float)(value.m_RawValue / ONE_DOUBLE);
        }

        public static explicit operator double(Fix64 value)
        {
            return value.m_RawValue / ONE_DOUBLE;
        }

        public static explicit operator decimal(Fix64 value)
        {
            return (decimal)value.m_RawValue / ONE_DECIMAL;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        // Object members

        /// <summary>
        /// The decimal value, invariant culture, rounded to 10 places with trailing zeros dropped
        /// (enough to tell every raw value apart), e.g. "1.5", "-3", "0.1000000001".
        /// </summary>
        public override string ToString()
        {
            decimal value = Math.Round((decimal)this, 10, MidpointRounding.AwayFromZero);
            return value.ToString("0.##########", CultureInfo.InvariantCulture);
        }

        public bool Equals(Fix64 other)
        {
            return m_RawValue == other.m_RawValue;
        }

        public override bool Equals(object obj)
        {
            return obj is Fix64 other && m_RawValue == other.m_RawValue;
        }

        public override int GetHashCode()
        {
            return m_RawValue.GetHashCode();
        }

        public int CompareTo(Fix64 other)
        {
            return m_RawValue.CompareTo(other.m_RawValue);
        }
    }
}
