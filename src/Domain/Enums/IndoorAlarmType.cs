/*
 * Indoor alarm and door events; values start at 1 and rise by one, so 访客门关门 is 14.
 */
namespace Domain.Enums
{
    public enum IndoorAlarmType
    {
        紧急按钮 = 1,
        烟雾报警,
        红外报警1,
        门磁报警1,
        红外报警2,
        门磁报警2,
        通用报警1,
        通用报警2,
        防拆报警,
        其它,
        开门,
        关门,
        访客门开门,
        访客门关门
    }
}
