namespace Domain
{
    /// <summary>
    /// 房间结构
    /// </summary>
    public interface IRoomStructable
    {

        /// <summary>
        /// 房间结构Id
        /// </summary>
        string RoomStructId { get; set; }
    }

}
