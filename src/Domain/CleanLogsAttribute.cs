using System;

namespace Domain;

/// <summary>
///  标记此实体模型应该被清除日志
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public sealed class CleanLogsAttribute : Attribute
{
}
