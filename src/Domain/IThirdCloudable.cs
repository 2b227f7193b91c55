namespace Domain
{
    public interface IThirdCloudable
    {
        /// <summary>
        /// 是否开启云服务
        /// </summary>
        bool CloudEnable { get; set; }

        /// <summary>
        /// 云Id（如果未开启兼容端转时，告知商用平台的别名）
        /// </summary>
        string CloudId { get; set; }

        /// <summary>
        /// 云账号（不为空时以此作为对讲账号）
        /// </summary>
        string CloudAccount { get; set; }
    }
}
