/*
 * Flags naming the readers a client subscribes to; values combine, so 3 means ID card plus
 * fingerprint.
 */
using System;

namespace ReaderApp.WebSockets
{
    /// <summary>
    /// 表示讯息订阅的角色
    /// </summary>
    [Flags]
    public enum Role
    {
        UnKonw = 0,
        IdReader = 1,
        FpReader = 2,
        CameraReader = 4
    }
}
