/*
 * Names saved files after a new Guid, so names are random rather than time ordered.
 */
using Core;
using System;

namespace Application.WwwFiles
{
    /// <summary>
    /// 安全文件服务
    /// 文件名为随机值，不可猜测，只有拿到地址的一方才能访问
    /// </summary>
    public class WwwSecureFileService : WwwFileService, ISingletonDependency
    {
        /// <summary>
        /// 创建文件名
        /// </summary>
        /// <returns></returns>
        protected override string CreateFileName()
        {
            // Format N yields 32 hex digits with no hyphens.
            return Guid.NewGuid().ToString("N");
        }
    }
}
