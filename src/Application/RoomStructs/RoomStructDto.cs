/*
 * Carries one structure node for output and builds a forest from a flat array of nodes.
 * MergeAsTree indexes the nodes by Id, attaches each one to its parent's Children list, and
 * returns only the nodes whose parent is not in the array.
 */
using Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Application.RoomStructs
{
    /// <summary>
    /// 结构
    /// </summary>

    public class RoomStructDto
    {
        /// <summary>
        /// 结构Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 结构名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 父级结构Id
        /// </summary>
        public string? ParentId { get; set; }

        /// <summary>
        /// 是否是住户
        /// </summary>
        public bool IsRoom { get; set; }

        /// <summary>
        /// 是否已绑定机
        /// </summary>
        public bool IsMachine { get; set; }

        /// <summary>
        /// 完整名称
        /// </summary>
        public string? FullName { get; set; }

        /// <summary>
        /// 别名
        /// </summary>
        public string? NickName { get; set; }

        /// <summary>
        /// 开锁密码
        /// </summary>
        public string? UnlockPassword { get; set; }

        /// <summary>
        /// 子住户
        /// </summary>
        public List<RoomStructDto> Children { get; set; } = new List<RoomStructDto>();

        /// <summary>
        /// 将指定数字对数据结构转换成树列表
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [return: System.Diagnostics.CodeAnalysis.NotNull]
        public static RoomStructDto[] MergeAsTree(RoomStructDto[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }
            // ToDictionary throws on a duplicate or null Id. The dictionary holds the same
            // instances as the array, so adding to a parent's Children changes the input objects
            // themselves.
            var dir = array.ToDictionary(item => item.Id, item => item);

            var list = new List<RoomStructDto>();
            // A node becomes a root when its ParentId is null or is not found in the array. For
            // example, A (no parent), B (parent A) and C (parent X) give [A, C], with B under A.
            foreach (var item in array)
            {
                // 有父级
                if (item.ParentId != null && dir.TryGetValue(item.ParentId, out var parent))
                {
                    parent.Children.Add(item);
                    continue;
                }

                // 顶层
                list.Add(item);
            }
            return list.ToArray();
        }
    }
}
