/*
 * Instance methods that each return their argument unchanged, one for each of byte, short, int,
 * long, float, double, bool and char. None is static, so calling them needs an object of the
 * class.
 */
using System;

namespace DotNetServiceAssembly.StaticMethod
{
    public class ValueType
    {
        public byte MethodWithByteParameter(byte param) {
            return param;
        }

        public short MethodWithShortParameter(short param) {
            return param;
        }

        public int MethodWithIntParameter(int param) {
            return param;
        }

        public long MethodWithLongParameter(long param) {
            return param;
        }

        /// <summary>
        /// NaN and the infinities come back as passed.
        /// </summary>
        public float MethodWithFloatParameter(float param) {
            return param;
        }

        public double MethodWithDoubleParameter(double param) {
            return param;
        }

        public bool MethodWithBoolParameter(bool param) {
            return param;
        }

        public char MethodWithCharParameter(char param) {
            return param;
        }

    }
}
