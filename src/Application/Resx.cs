/// <summary>
/// 提示信息资源，各项目共用
/// </summary>
public static class Resx
{
    /// <summary>
    /// 账号{0}已存在
    /// </summary>
    public static string account_repeat => "账号{0}已存在";

    /// <summary>
    /// 卡号已存在
    /// </summary>
    public static string duplicate_card_number => "卡号已存在";

    /// <summary>
    /// 该房间已存在主机
    /// </summary>
    public static string duplicate_master => "该房间已存在主机";

    /// <summary>
    /// 电话号码已存在
    /// </summary>
    public static string duplicate_telephone => "电话号码已存在";

    /// <summary>
    /// 每个住户只能有一张人脸
    /// </summary>
    public static string faceCountLimit => "每个住户只能有一张人脸";

    /// <summary>
    /// 人脸太小
    /// </summary>
    public static string face_is_too_small => "人脸太小，请靠近拍摄";

    /// <summary>
    /// 人脸与证件照不匹配
    /// </summary>
    public static string face_not_match => "人脸与证件照片不匹配";

    /// <summary>
    /// 不存在电话为{0}的住户
    /// </summary>
    public static string house_not_exists => "不存在电话为{0}的住户";

    /// <summary>
    /// 证件号已登记
    /// </summary>
    public static string identity_card_repeat => "该证件号已登记";

    /// <summary>
    /// 配置项{0}无效
    /// </summary>
    public static string invalid_configuration => "配置项{0}无效";

    /// <summary>
    /// {0}不在网关和子网掩码的网段内
    /// </summary>
    public static string invalid_ip => "{0}不在网关和子网掩码的网段内";

    /// <summary>
    /// 无效的第三方云小区id
    /// </summary>
    public static string invalid_thirdcloud_coid => "无效的第三方云小区id";

    /// <summary>
    /// 缺少访客的证件照片
    /// </summary>
    public static string invalid_visitor_idcard_image => "缺少访客的证件照片";

    /// <summary>
    /// 检测到多张人脸
    /// </summary>
    public static string multiple_faces_detected => "检测到多张人脸";

    /// <summary>
    /// 没有检测到人脸
    /// </summary>
    public static string no_face => "没有检测到人脸";

    /// <summary>
    /// 不允许删除所有管理员
    /// </summary>
    public static string not_allow_del_all_admin => "不允许删除所有管理员";

    /// <summary>
    /// 不允许禁用所有管理员
    /// </summary>
    public static string not_allow_disable_all_admin => "不允许禁用所有管理员";

    /// <summary>
    /// 同一上级下已存在同名的结构
    /// </summary>
    public static string roomStruct_name_repeat => "同一上级下已存在同名的结构";

    /// <summary>
    /// 该小区id已被使用
    /// </summary>
    public static string thirdcloud_coid_has_used => "该小区id已被使用";

    /// <summary>
    /// 版本号必须大于已有的最新版本号
    /// </summary>
    public static string versioncde_too_small => "版本号必须大于已有的最新版本号";

    /// <summary>
    /// 账号已被禁用
    /// </summary>
    public static string account_has_disable => "账号已被禁用";

    /// <summary>
    /// 设备不在线
    /// </summary>
    public static string deviceOffline => "设备不在线";

    /// <summary>
    /// 编号已存在
    /// </summary>
    public static string duplicate_id => "编号已存在";

    /// <summary>
    /// 值已存在
    /// </summary>
    public static string duplicate_value => "值已存在";

    /// <summary>
    /// 关联的数据不存在
    /// </summary>
    public static string foreign_ke__does_not_exist => "关联的数据不存在";

    /// <summary>
    /// 账号或密码错误
    /// </summary>
    public static string user_or_pwd_error => "账号或密码错误";

    /// <summary>
    /// 请上传文件
    /// </summary>
    public static string file_is_required => "请上传文件";
}
