/*
 * Wraps two native IP helper calls, one for the ARP (IP-to-physical) table and one for the IPv4
 * TCP connection table. Each follows the same two-call pattern: it first asks the native side for
 * the buffer size, then fetches into a buffer of that size and walks the rows by fixed struct
 * offsets. The results come back as IpNet or TcpItem arrays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Application.IpHelpers
{
    /// <summary>
    /// iphlpapi官方内置库
    /// </summary>
    public static class IpHlpApi
    {
        #region 结构体
        /// <summary>
        /// Native ARP row layout: the interface index at offset 0, the physical address length at
        /// offset 4, eight MAC bytes starting at offset 8, then the IPv4 address and the entry
        /// type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_IPNETROW
        {
            [MarshalAs(UnmanagedType.U4)]
            public uint dwIndex;
            [MarshalAs(UnmanagedType.U4)]
            public uint dwPhysAddrLen;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac0;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac1;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac2;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac3;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac4;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac5;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac6;
            [MarshalAs(UnmanagedType.U1)]
            public byte mac7;
            [MarshalAs(UnmanagedType.U4)]
            public uint dwAddr;
            [MarshalAs(UnmanagedType.U4)]
            public uint dwType;
        }


        /// <summary>
        /// Native TCP row layout of six 32-bit fields, with the addresses and ports in network byte
        /// order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MIB_TCPROW_OWNER_PID
        {
            public uint State;
            public uint LocalAddr;
            public uint LocalPort;
            public uint RemoteAddr;
            public uint RemotePort;
            public uint OwningPid;
        }
        #endregion

        #region DllImport
        [DllImport("IpHlpApi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern int GetIpNetTable(IntPtr pIpNetTable, [MarshalAs(UnmanagedType.U4)] ref int pdwSize, bool bOrder);

        [DllImport("IpHlpApi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int FreeMibTable(IntPtr plpNetTable);

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern unsafe uint GetExtendedTcpTable(byte* pTcpTable, int* dwOutBufLen, bool sort, System.Net.Sockets.AddressFamily ipVersion, int tblEnum, int reserved);
        #endregion



        /// <summary>
        /// Win32 error codes: the buffer was too small for the data, or there is no data.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_NO_DATA = 232;
        /// <summary>
        /// Row type value for an ARP entry marked invalid, which the parser skips.
        /// </summary>
        private const int MIB_IPNET_TYPE_INVALID = 2;

        public static unsafe IpNet[] GetIpNetTable()
        {
            int bytesNeeded = 0;
            // The first call passes no buffer, so it fails on purpose and writes the size it needs
            // into bytesNeeded.
            int result = GetIpNetTable(IntPtr.Zero, ref bytesNeeded, true);
            // An empty ARP table gives an empty array instead of an exception.
            if (result == ERROR_NO_DATA)
            {
                return Array.Empty<IpNet>();
            }
            if (result != ERROR_INSUFFICIENT_BUFFER)
            {
                throw new Win32Exception(result);
            }

            var buffer = IntPtr.Zero;
            var list = new List<IpNet>();
            try
            {
                // CoTaskMem is allocated here and always released in the finally block, even when
                // a Win32Exception is thrown.
                buffer = Marshal.AllocCoTaskMem(bytesNeeded);
                result = GetIpNetTable(buffer, ref bytesNeeded, true);
                if (result != 0)
                {
                    throw new Win32Exception(result);
                }

                // The table starts with a 32-bit row count.
                var rows = Marshal.ReadInt32(buffer);

                // Rows start right after the 4-byte count and follow each other at the struct
                // size.
                var source = new IntPtr(buffer.ToInt64() + Marshal.SizeOf(typeof(int)));
                var rowArray = new MIB_IPNETROW[rows];

                for (int i = 0; i < rows; i++)
                {
                    var source2 = new IntPtr(source.ToInt64() + i * Marshal.SizeOf(typeof(MIB_IPNETROW)));
                    var row = (MIB_IPNETROW)Marshal.PtrToStructure(source2, typeof(MIB_IPNETROW));
                    // Invalid entries are skipped, so the result can have fewer items than the
                    // count of rows.
                    if (row.dwType == MIB_IPNET_TYPE_INVALID)
                    {
                        continue;
                    }

                    var address = new IPAddress(row.dwAddr);
                    var physAddrLen = Marshal.ReadInt32(source2, 4);
                    var span = new Span<byte>(source2.ToPointer(), Marshal.SizeOf(typeof(MIB_IPNETROW)));
                    // Only the valid physical address bytes from offset 8 are used, each written
                    // as two lowercase hex digits and joined with hyphens, for example six bytes
                    // give "00-1a-2b-3c-4d-5e".
                    var mac = span.Slice(8, physAddrLen).ToArray().Select(i => i.ToString("x2"));
                    list.Add(new IpNet(address.ToString(), string.Join("-", mac)));
                }
            }
            finally
            {
                // FreeCoTaskMem does nothing on IntPtr.Zero, so this is fine if the allocation
                // never ran.
                Marshal.FreeCoTaskMem(buffer);
            }
            return list.ToArray();
        }


        /// <summary>
        /// Shortcut for the IPv4 table.
        /// </summary>
        public static TcpItem[] GetTcpTable()
        {
            return GetTcpTable(AddressFamily.InterNetwork);
        }

        /// <summary>
        /// 获取当前机器上的Tcp列表
        /// </summary>
        /// <returns></returns>
        public static unsafe TcpItem[] GetTcpTable(AddressFamily ipVersion)
        {
            var pdwSize = 0;
            // Selects the table class whose rows match the MIB_TCPROW_OWNER_PID layout, including
            // the owning process id.
            var tcpTableClass = 5;
            // A size query with a null buffer: its return value is ignored, and only pdwSize is
            // used.
            GetExtendedTcpTable(null, &pdwSize, false, ipVersion, tcpTableClass, 0);
            // The table is placed on the stack with the size just reported, so a very large table
            // uses a lot of stack.
            byte* tableptr = stackalloc byte[pdwSize];
            var r = GetExtendedTcpTable(tableptr, &pdwSize, false, ipVersion, tcpTableClass, 0);
            // Any failure of the real call, including a table that grew between the two calls,
            // gives an empty array.
            if (r != 0)
            {
                return Array.Empty<TcpItem>();
            }

            var list = new List<TcpItem>();
            var count = *(int*)tableptr;
            // Marshal.SizeOf of the int value is 4, so the row pointer skips the count field.
            byte* rowPtr = tableptr + Marshal.SizeOf<int>(count);

            for (var i = 0; i < count; i++)
            {
                // Each row is read straight from the buffer, and the pointer then advances by one
                // struct size.
                var row = *(MIB_TCPROW_OWNER_PID*)rowPtr;
                var tcpItem = new TcpItem
                {
                    OwningPid = (int)row.OwningPid,
                    LocalAddress = new IPAddress(row.LocalAddr),
                    RemoteAddress = new IPAddress(row.RemoteAddr),
                    LocalPort = (ushort)IPAddress.NetworkToHostOrder((short)row.LocalPort),
                    RemotePort = (ushort)IPAddress.NetworkToHostOrder((short)row.RemotePort),
                    State = (TcpState)row.State
                };
                list.Add(tcpItem);
                rowPtr += Marshal.SizeOf<MIB_TCPROW_OWNER_PID>();
            }
            return list.ToArray();
        }
    }
}
