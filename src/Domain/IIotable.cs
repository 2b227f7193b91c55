// 仓储实体
namespace Domain
{
    /// <summary>
    /// 仓储项
    /// </summary>
    public interface IIotable
    {

        /// <summary>
        /// 编号 合同约定
        /// </summary>
        string Num { get; set; }

        /// <summary>
        /// 编码 自动生成
        /// </summary>
        string Code { get; set; }
    }

}
