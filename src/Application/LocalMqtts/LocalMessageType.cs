using Domain.Logs;
using Domain.Models;
using System;

namespace Application.LocalMqtts
{
    /// <summary>
    /// 本地mqtt消息类型
    /// 每个类型以Data特性标明消息数据的类型
    /// </summary>
    public enum LocalMessageType
    {
        /// <summary>
        /// 住户新增或修改
        /// </summary>
        [Data(typeof(House))]
        House_AddOrUpdate = 1,

        /// <summary>
        /// 住户删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        House_Delete = 2,

        /// <summary>
        /// 住户房间关系新增或修改
        /// </summary>
        [Data(typeof(HouseRoom))]
        HouseRoom_AddOrUpdate = 3,

        /// <summary>
        /// 住户房间关系删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        HouseRoom_Delete = 4,

        /// <summary>
        /// 卡片新增或修改
        /// </summary>
        [Data(typeof(Card))]
        Card_AddOrUpdate = 5,

        /// <summary>
        /// 卡片删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        Card_Delete = 6,

        /// <summary>
        /// 人脸新增或修改
        /// </summary>
        [Data(typeof(Face))]
        Face_AddOrUpdate = 7,

        /// <summary>
        /// 人脸删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        Face_Delete = 8,

        /// <summary>
        /// 房间结构新增或修改
        /// </summary>
        [Data(typeof(RoomStruct))]
        RoomStruct_AddOrUpdate = 9,

        /// <summary>
        /// 房间结构删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        RoomStruct_Delete = 10,

        /// <summary>
        /// 门口机新增或修改
        /// </summary>
        [Data(typeof(EntranceMachine))]
        EM_AddOrUpdate = 11,

        /// <summary>
        /// 门口机删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        EM_Delete = 12,

        /// <summary>
        /// 呼叫机新增或修改
        /// </summary>
        [Data(typeof(CallingMachine))]
        CM_AddOrUpdate = 13,

        /// <summary>
        /// 呼叫机删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        CM_Delete = 14,

        /// <summary>
        /// 室内机新增或修改
        /// </summary>
        [Data(typeof(IndoorMachine))]
        IM_AddOrUpdate = 15,

        /// <summary>
        /// 室内机删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        IM_Delete = 16,

        /// <summary>
        /// 户门口机新增或修改
        /// </summary>
        [Data(typeof(RoomEntranceMachine))]
        RM_AddOrUpdate = 17,

        /// <summary>
        /// 户门口机删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        RM_Delete = 18,

        /// <summary>
        /// 留言视频新增或修改
        /// </summary>
        [Data(typeof(LeaveVideo))]
        LeaveVideo_AddOrUpdate = 19,

        /// <summary>
        /// 留言视频删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        LeaveVideo_Delete = 20,

        /// <summary>
        /// 广告内容发布
        /// </summary>
        [Data(typeof(MediaContent))]
        MC_AddOrUpdate = 21,

        /// <summary>
        /// 广告内容删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        MC_Delete = 22,

        /// <summary>
        /// 广告位新增或修改
        /// </summary>
        [Data(typeof(MediaPosition))]
        MP_AddOrUpdate = 23,

        /// <summary>
        /// 广告位删除
        /// </summary>
        [Data(typeof(DeleteKey))]
        MP_Delete = 24,

        /// <summary>
        /// 门口机报警
        /// </summary>
        [Data(typeof(AlarmLog))]
        Alarm_Invoke = 25,

        /// <summary>
        /// 门口机开锁
        /// </summary>
        [Data(typeof(UnlockLog))]
        EM_Unlock_Invoke = 26,

        /// <summary>
        /// 室内机报警
        /// </summary>
        [Data(typeof(IndoorAlarmLog))]
        IndoorAlarm_Invoke = 27,

        /// <summary>
        /// 室内机报警已处理
        /// </summary>
        [Data(typeof(IndoorAlarmLog))]
        IndoorAlarm_Handled = 28,

        /// <summary>
        /// 测试升级包
        /// </summary>
        [Data(typeof(UpgradePackage))]
        Upgrade_Test = 29,

        /// <summary>
        /// 检查升级，无数据
        /// </summary>
        [Data(typeof(object))]
        CheckUpgrade = 30,

        /// <summary>
        /// 重启，无数据
        /// </summary>
        [Data(typeof(object))]
        Reboot = 31,

        /// <summary>
        /// 上传指定日期的调试日志
        /// </summary>
        [Data(typeof(DateTime))]
        EntDebugLog = 32
    }
}
