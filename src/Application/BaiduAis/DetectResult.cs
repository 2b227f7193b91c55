/*
 * Maps the JSON result of face detection: a face count plus one entry per face with its token,
 * bounding box, probability and head angles. The lowercase, underscored property names match the
 * JSON field names directly.
 */
namespace Application.BaiduAis
{
    /// <summary>
    /// 检测结果
    /// </summary>
    public class DetectResult
    {
        public int face_num { get; set; }
        public FaceItem[] face_list { get; set; }

        public class FaceItem
        {
            public string face_token { get; set; }
            public Location location { get; set; }
            public int face_probability { get; set; }
            public Angle angle { get; set; }

            public class Location
            {
                public float left { get; set; }
                public float top { get; set; }
                public int width { get; set; }
                public int height { get; set; }
                public int rotation { get; set; }
            }
            public class Angle
            {
                public float yaw { get; set; }
                public float pitch { get; set; }
                public float roll { get; set; }
            }
        }
    }
}
