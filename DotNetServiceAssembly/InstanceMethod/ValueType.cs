/*
 * Instance methods that each return their argument unchanged, one for each primitive type, plus
 * one that takes a byte and returns nothing.
 */
using System;

namespace DotNetServiceAssembly.InstanceMethod {
    public class ValueType {
        /// <summary>
        /// DateTime is a struct, so the caller gets back the same date, time and Kind that it
        /// passed in.
        /// </summary>
        public DateTime WithDateTimeParameter(DateTime param) {
            return param;
        }

        public int WithIntParameter(int param) {
            return param;
        }

        public byte WithByteParameter(byte param) {
            return param;
        }

        /// <summary>
        /// The byte is accepted and discarded; nothing is returned or stored.
        /// </summary>
        public void ReceiveByteParameter(byte param) {

        }

        public short WithShortParameter(short param) {
            return param;
        }

        public long WithLongParameter(long param) {
            return param;
        }

        public float WithFloatParameter(float param) {
            return param;
        }

        public double WithDoubleParameter(double param) {
            return param;
        }

        public bool WithBoolParameter(bool param) {
            return param;
        }

        public char WithCharParameter(char param) {
            return param;
        }

        public ushort WithUInt16Parameter(ushort param) {
            return param;
        }

        public uint WithUInt32Parameter(uint param) {
            return param;
        }

        /// <summary>
        /// Covers the full unsigned 64-bit range, 0 to 18446744073709551615, with no conversion.
        /// </summary>
        public ulong WithUInt64Parameter(ulong param) {
            return param;
        }

    }
}
