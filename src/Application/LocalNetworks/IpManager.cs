/*
 * Holds exclusive use of a shared IIpManager from construction until disposal by waiting on a
 * shared SemaphoreSlim, so only one IpManager at a time works on it. It records each allocation
 * and manual addition, and queues forced returns. SaveChanges applies the queued returns and keeps
 * the recorded allocations. Dispose returns any allocations still recorded and restores the
 * position captured at construction. Call the change methods, then SaveChanges if they should
 * stay, then Dispose.
 */
using Application.IpHelpers;
using System.Diagnostics;

namespace Application.LocalNetworks;


/// <summary>
/// Ip管理器
/// </summary>
[DebuggerDisplay("Position = {Position}")]
public class IpManager : Disposable
{
    /// <summary>
    /// Position of the underlying manager when this instance was created; Dispose puts it back when
    /// rolling back allocations.
    /// </summary>
    private readonly IPAddress? position;
    private readonly IpManagerLazy ipManager;
    private readonly List<IPAddress> forceReturnList = new List<IPAddress>();
    /// <summary>
    /// Addresses taken through this instance that Dispose gives back unless SaveChanges clears them
    /// first.
    /// </summary>
    private readonly List<IPAddress> alloctedReturnList = new List<IPAddress>();

    /// <summary>
    /// Ip管理器
    /// </summary>
    /// <param name="manager"></param>
    /// <param name="semaphore"></param>
    internal IpManager(IIpManager manager, SemaphoreSlim semaphore)
    {
        this.ipManager = new IpManagerLazy(manager, semaphore);
        // Reading Value runs the lazy factory, so the constructor blocks here until the semaphore
        // is free.
        this.position = this.ipManager.Value.Position;
    }

    /// <summary>
    /// 重载ip
    /// </summary>
    public void Reload()
    {
        this.ipManager.Value.Reload();
    }

    /// <summary>
    /// 分配ip
    /// </summary>
    /// <returns></returns>
    public string Allocate()
    {
        var ipAddress = this.ipManager.Value.Allocate();
        // Recorded so that Dispose can return the address if SaveChanges is never called.
        this.alloctedReturnList.Add(ipAddress);
        return ipAddress.ToString();
    }

    /// <summary>
    /// 手动添加ip地址
    /// </summary>
    /// <param name="ipAddress"></param>
    public void AddManual(string ipAddress)
    {
        this.AddManual(IpUtil.ToIPAddress(ipAddress));
    }

    /// <summary>
    /// 手动添加ip地址
    /// </summary>
    /// <param name="ipAddress"></param>
    public void AddManual(IPAddress ipAddress)
    {
        this.ipManager.Value.AddManual(ipAddress);
        this.alloctedReturnList.Add(ipAddress);
    }

    /// <summary>
    /// 强制返还Ip
    /// </summary>
    /// <param name="ipAddress"></param>
    public void Return(string ipAddress)
    {
        // Only queued here; the underlying manager does not change until SaveChanges.
        this.forceReturnList.Add(IpUtil.ToIPAddress(ipAddress));
    }

    /// <summary>
    /// 保存更改
    /// </summary>
    /// <returns></returns>
    public int SaveChanges()
    {
        // The count covers both lists, e.g. two allocations and one queued return give 3.
        var count = this.alloctedReturnList.Count + this.forceReturnList.Count;
        foreach (var ipAddress in this.forceReturnList)
        {
            this.ipManager.Value.Return(ipAddress);
            this.ipManager.Value.Position = null;
        }
        this.forceReturnList.Clear();
        // Clearing the allocations makes them permanent, because Dispose only returns what is
        // still listed.
        this.alloctedReturnList.Clear();
        return count;
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        // Rollback path: after SaveChanges this list is empty, so nothing is returned.
        foreach (var ipAddress in this.alloctedReturnList)
        {
            this.ipManager.Value.Return(ipAddress);
            this.ipManager.Value.Position = position;
        }
        // Must come after the loop, because Value throws once the wrapper is disposed. Disposing
        // it releases the semaphore.
        this.ipManager.Dispose();
    }


   
    /// <summary>
    /// 管理器Lazy
    /// </summary>
    private class IpManagerLazy : Disposable
    {
        private readonly Lazy<IIpManager> lazy;
        private readonly SemaphoreSlim semaphore;

        public IIpManager Value
        {
            get
            {
                if (this.IsDisposed)
                {
                    throw new ObjectDisposedException(nameof(IpManager));
                }
                return lazy.Value;
            }
        }

        public IpManagerLazy(IIpManager value, SemaphoreSlim semaphore)
        {
            this.semaphore = semaphore;
            // The factory runs at most once, so each wrapper waits on the semaphore at most once.
            this.lazy = new Lazy<IIpManager>(() =>
            {
                semaphore.Wait();
                return value;
            });
        }


        protected override void Dispose(bool disposing)
        {
            // The semaphore is released only if the factory has run, so each Wait has exactly one
            // Release.
            if (this.lazy.IsValueCreated)
            {
                this.semaphore.Release();
            }
        }
    }


}
