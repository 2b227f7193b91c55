namespace Application.Iots
{
    public class IntercomAccount
    {
        /// <summary>
        /// 是新建的吗
        /// </summary>
        public bool IsNewCreate { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string LoginToken { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
    }
}
