// Stand-in for the cloud MQTT protocol model "CloudModel": the request and result data of the cloud actions.
namespace CloudModel.Datas
{
    /// <summary>
    /// 以住户电话指定住户的数据（Machine、DeleteFace）
    /// </summary>
    public class DataOfTel
    {
        /// <summary>
        /// 住户电话
        /// </summary>
        public string Tel { get; set; } = default!;
    }

    /// <summary>
    /// 住户人脸数据（UpdateFace）
    /// </summary>
    public class DataOfFace : DataOfTel
    {
        /// <summary>
        /// 人脸图片的base64
        /// </summary>
        public string FaceBase64 { get; set; } = default!;
    }

    /// <summary>
    /// 住户的云端信息（UpdateHouse）
    /// </summary>
    public class DataOfHouse : DataOfTel
    {
        /// <summary>
        /// 云端id
        /// </summary>
        public string? CloudId { get; set; }

        /// <summary>
        /// 云端账号
        /// </summary>
        public string? CloudAccount { get; set; }

        /// <summary>
        /// 其他户户的对讲用户Id
        /// </summary>
        public string[]? OtherIntercoms { get; set; }
    }

    /// <summary>
    /// 住户可用的机器（Machine的结果项）
    /// </summary>
    public class Machine
    {
        /// <summary>
        /// 机器id
        /// </summary>
        public string Id { get; set; } = default!;

        /// <summary>
        /// 机器名称
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// 对讲用户id
        /// </summary>
        public string? IntercomUserId { get; set; }
    }
}
