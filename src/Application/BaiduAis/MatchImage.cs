/*
 * JSON item for one image in a face match request, carrying the image, its type and face type,
 * with quality and liveness control set to NONE by default.
 */
namespace Application.BaiduAis
{
    /// <summary>
    /// 带类型和质量参数的图片匹配项
    /// </summary>
    internal class MatchImage
    {
        public string image { get; set; }
        public string image_type { get; set; }
        public string face_type { get; set; }
        public string quality_control { get; set; } = "NONE";
        public string liveness_control { get; set; } = "NONE";

        /// <summary>
        /// Lets a MatchImageItem be used directly wherever a MatchImage is expected, always as
        /// base64 with the FaceType name as face_type.
        /// </summary>
        public static implicit operator MatchImage(MatchImageItem face) => new()
        {
            image = face.ToBase64String(),
            face_type = face.FaceType.ToString(),
            image_type = "BASE64"
        };
    }
}
