namespace Application.BaiduAis
{
    /// <summary>
    /// 人脸图片类型，名称即百度ai的face_type值
    /// </summary>
    public enum FaceType
    {
        /// <summary>
        /// 生活照
        /// </summary>
        LIVE,

        /// <summary>
        /// 身份证芯片照
        /// </summary>
        IDCARD,
    }
}
