using System;

namespace Application.WwwFiles
{
    /// <summary>
    /// 已保存的文件
    /// </summary>
    public class WwwFile
    {
        /// <summary>
        /// 物理路径
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// 访问地址
        /// </summary>
        public Uri FileUri { get; }

        /// <summary>
        /// 已保存的文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileUri"></param>
        public WwwFile(string filePath, Uri fileUri)
        {
            this.FilePath = filePath;
            this.FileUri = fileUri;
        }
    }
}
