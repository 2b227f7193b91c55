// Stand-in for the author's utility library "Core": id generators.
using System.Security.Cryptography;

namespace System
{
    /// <summary>
    /// 16位的唯一标识，前段为时间，后段为随机数
    /// </summary>
    public readonly struct Guid16
    {
        private readonly long value;

        private Guid16(long value) => this.value = value;

        /// <summary>
        /// 创建新的标识
        /// </summary>
        public static Guid16 NewGuid16()
        {
            var time = (long)(uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var random = (long)(uint)RandomNumberGenerator.GetInt32(int.MaxValue) << 1 | (uint)RandomNumberGenerator.GetInt32(2);
            return new Guid16(time << 32 | random);
        }

        public override string ToString() => this.value.ToString("x16");
    }

    /// <summary>
    /// 24位的对象标识：时间、随机数和计数器
    /// </summary>
    public static class ObjectId
    {
        private static readonly byte[] random = RandomNumberGenerator.GetBytes(5);
        private static int counter = RandomNumberGenerator.GetInt32(0xffffff);

        /// <summary>
        /// 创建新的字符串标识
        /// </summary>
        public static string NewStringId()
        {
            Span<byte> bytes = stackalloc byte[12];
            var time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var count = Interlocked.Increment(ref counter) & 0xffffff;
            Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(bytes, time);
            random.CopyTo(bytes[4..]);
            bytes[9] = (byte)(count >> 16);
            bytes[10] = (byte)(count >> 8);
            bytes[11] = (byte)count;
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
