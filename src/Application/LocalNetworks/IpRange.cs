/*
 * Keeps a list of address ranges to skip, parsed from text whose entries are separated by ';' or
 * '|'. Each entry is either one address or "start-end". Contains reports whether any range
 * includes an address by comparing normalized address bytes. Add appends ranges in code, and
 * ToString writes the list back in a form the constructor can parse.
 */
using System.Buffers.Binary;

namespace Application.LocalNetworks;

/// <summary>
/// ip范围
/// </summary>
public class SkipIPRanges
{
    private readonly List<IPRange> ranges = new List<IPRange>();

    public SkipIPRanges(string? rawValue)
    {
        if (!string.IsNullOrEmpty(rawValue))
        {
            var lines = rawValue.Split(new[]{ ';', '|' });
            foreach (var item in lines)
            {
                if (IPRange.TryParse(item, out var range))
                {
                    this.ranges.Add(range);
                }
            }
        }
    }

    /// <summary>
    /// 是否包含
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    public bool Contains(IPAddress ip)
    {
        // With no ranges this returns false.
        return this.ranges.Any(item => item.Contains(ip));
    }

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="value"></param>
    public void Add(IPAddress value)
    {
        this.Add(value, value);
    }

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public void Add(IPAddress start, IPAddress end)
    {
        // No order check: a range whose start comes after its end contains no address.
        var range = new IPRange(start, end);
        this.ranges.Add(range);
    }

    /// <summary>
    /// ip范围
    /// </summary>
    private class IPRange
    {
        /// <summary>
        /// Used only by ToString to detect single-address ranges.
        /// </summary>
        private readonly uint startValue;
        private readonly uint endValue;

        /// <summary>
        ///开始值
        /// </summary>
        public IPAddress Start { get; }

        /// <summary>
        /// 结束值
        /// </summary>
        public IPAddress End { get; }

        /// <summary>
        /// ip范围
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public IPRange(IPAddress start, IPAddress end)
        {
            this.Start = start;
            this.End = end;

            this.startValue = GetValue(start);
            this.endValue = GetValue(end);
        }

        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private static uint GetValue(IPAddress ip)
        {
            return BinaryPrimitives.ReadUInt32BigEndian(ip.GetAddressBytes().AsSpan());
        }

        public static bool TryParse(string? range, [MaybeNullWhen(false)] out IPRange value)
        {
            value = null;

            if (string.IsNullOrEmpty(range))
            {
                return false;
            }

            var arry = range.Split('-', StringSplitOptions.RemoveEmptyEntries);

            if (arry.Length == 1 && IPAddress.TryParse(arry.First().Trim(), out var startOrEnd))
            {
                value = new IPRange(startOrEnd, startOrEnd);
                return true;
            }

            if (arry.Length == 2 && IPAddress.TryParse(arry.First().Trim(), out var start) && IPAddress.TryParse(arry.Last().Trim(), out var end))
            {
                value = new IPRange(start, end);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否包含
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public bool Contains(IPAddress ip)
        {
            if (ip == null)
            {
                return false;
            }
            var bytes = Normalize(ip).GetAddressBytes();
            var startBytes = Normalize(this.Start).GetAddressBytes();
            var endBytes = Normalize(this.End).GetAddressBytes();
            // For equal-length big-endian bytes, lexicographic order equals numeric order. So
            // [10,0,0,5] lies between [10,0,0,1] and [10,0,0,9]. An IPv4 address (4 bytes) never
            // matches an IPv6 range (16 bytes).
            return bytes.Length == startBytes.Length && bytes.Length == endBytes.Length
                && bytes.AsSpan().SequenceCompareTo(startBytes.AsSpan()) >= 0
                && bytes.AsSpan().SequenceCompareTo(endBytes.AsSpan()) <= 0;
        }

        private static IPAddress Normalize(IPAddress ip)
        {
            return ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip;
        }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A single-address range prints as one address, matching the one-part form TryParse
            // accepts.
            if (this.startValue == this.endValue)
            {
                return $"{this.Start}";
            }

            return $"{this.Start}-{this.End}";
        }
    }

    /// <summary>
    /// 转换为字符串
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // The " | " separator and the surrounding spaces survive a round trip, because the
        // constructor splits on '|' and trims each side.
        return string.Join(" | ", this.ranges);
    }
}
