/*
 * Thread-safe singleton store of IP-to-MAC records. It reports whether a newly added record
 * conflicts with an existing one that has the same IP and a different MAC.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Application.IpHelpers
{
    public class AddressRecordService : ISingletonDependency
    {
        private readonly object syncRoot = new();
        private readonly HashSet<IpNet> hashSet = new();

        public bool Add(IpNet ipNet)
        {
            lock (syncRoot)
            {
                hashSet.Add(ipNet);
                return !hashSet.Any(item => item.IPAddress.Equals(ipNet.IPAddress) && item.MacAddress != ipNet.MacAddress);
            }
        }

        public IpNet[] ToArray()
        {
            lock (syncRoot)
            {
                return hashSet.ToArray();
            }
        }
    }
}
