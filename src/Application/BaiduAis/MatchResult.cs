namespace Application.BaiduAis
{
    /// <summary>
    /// 匹配结果
    /// </summary>
    public class MatchResult
    {
        /// <summary>
        /// 人脸相似度
        /// </summary>
        public float Score { get; set; }
    }
}
