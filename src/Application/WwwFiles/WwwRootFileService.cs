using Core;
using System;

namespace Application.WwwFiles
{
    /// <summary>
    /// 公开文件服务
    /// 文件名按时间有序
    /// </summary>
    public class WwwRootFileService : WwwFileService, ISingletonDependency
    {
        /// <summary>
        /// 创建文件名
        /// </summary>
        /// <returns></returns>
        protected override string CreateFileName()
        {
            return ObjectId.NewStringId();
        }
    }
}
