/*
 * Rewrites a structure's full name for display by applying each configured pair in turn as a
 * regular-expression replacement, with the key as the pattern and the value as the replacement.
 */
using Core;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Application.RoomStructs
{
    /// <summary>
    /// 结构管理名称展示映射
    /// </summary>
    public class FullNameMapOptions : Dictionary<string, string>, IConfigureOptions
    {
        /// <summary>
        /// 对结构full-name进行展示名称做映射
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public string MapFullName(string fullName)
        {
            foreach (var item in this)
            {
                // Each pattern runs on the output of the previous replacement, so the order of the
                // pairs changes the result.
                fullName = Regex.Replace(fullName, item.Key, item.Value);
            }
            return fullName;
        }
    }
}
