namespace Domain
{
    public interface IVersionable
    {
        /// <summary>
        /// 内核版本号
        /// </summary>
        string KernelVersion { get; set; }

        /// <summary>
        /// 软件版本号
        /// </summary>
        string SoftwareVersion { get; set; }
    }
}
