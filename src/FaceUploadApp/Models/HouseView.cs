namespace FaceUploadApp.Models
{
    /// <summary>
    /// 业主信息
    /// </summary>
    public class HouseView
    {
        public string HouseId { get; set; }

        /// <summary>
        /// 户主名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Telephone { get; set; }

        /// <summary>
        /// 房间全称
        /// </summary>
        public string FullName { get; set; }
    }
}
