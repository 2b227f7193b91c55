// Stand-in for WebApiClient (v1): [TraceFilter] writes each request and its response status.
using System;

namespace WebApiClient.Attributes
{
    /// <summary>
    /// 输出目标
    /// </summary>
    [Flags]
    public enum OutputTarget
    {
        Console = 4
    }

    /// <summary>
    /// 请求跟踪
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method)]
    public sealed class TraceFilterAttribute : Attribute
    {
        public OutputTarget OutputTarget { get; set; } = OutputTarget.Console;

        /// <summary>
        /// 输出跟踪信息
        /// </summary>
        public void Write(string message)
        {
            if (this.OutputTarget.HasFlag(OutputTarget.Console))
            {
                Console.WriteLine(message);
            }
        }
    }
}
