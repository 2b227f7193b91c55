/*
 * Extension methods that treat an IPv4 address as a 32-bit big-endian number. They add to it, step
 * to the next usable host address, parse strings and compare subnets under a mask.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using System.Net;

namespace Application.IpHelpers
{
    /// <summary>
    /// IP地址帮助类
    /// </summary>
    public static class IpUtil
    {
        /// <summary>
        /// 获取ip地址的下一个IP
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="allowLastMinMax"></param>
        /// <returns></returns>
        public static IPAddress Next(this IPAddress ip, bool allowLastMinMax = true)
        {
            byte last;
            do
            {
                ip = ip.Add(1);
                if (allowLastMinMax == true)
                {
                    // With the default true, the method returns the very next address without
                    // checking its last byte.
                    break;
                }
                last = ip.GetAddressBytes().Last();
            }
            while (last == 0 || last == 255);

            return ip;
        }


        /// <summary>
        /// 获取ip地址
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IPAddress Add(this IPAddress ip, int value)
        {
            var bytes = ip.GetAddressBytes().AsSpan();
            var number = BinaryPrimitives.ReadInt32BigEndian(bytes);
            BinaryPrimitives.WriteInt32BigEndian(bytes, number + value);
            return new IPAddress(bytes);
        }

        /// <summary>
        /// 转换成IP地址对象
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static IPAddress ToIPAddress(this string ip)
        {
            // Returns null when the string is not a valid address, and callers must handle that.
            IPAddress.TryParse(ip, out IPAddress address);
            return address;
        }

        /// <summary>
        /// 检查ip地址是否在同一网段
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="gateway"></param>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static bool IsInNetwork(this IPAddress ipAddress, IPAddress gateway, IPAddress mask)
        {
            var mba = mask.GetAddressBytes().AsSpan();
            var gba = gateway.GetAddressBytes().AsSpan();
            var iba = ipAddress.GetAddressBytes().AsSpan();
            for (var i = 0; i < mba.Length; i++)
            {
                if ((gba[i] & mba[i]) != (iba[i] & mba[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
