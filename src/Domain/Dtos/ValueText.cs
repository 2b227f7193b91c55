namespace Domain.Dtos
{
    /// <summary>
    /// 用于输出的值和文本属性对
    /// </summary>
    public class ValueText
    {
        /// <summary>
        /// 值
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        public string Text { get; set; }
    }
}
