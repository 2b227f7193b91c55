/*
 * Builds and walks room-structure hierarchies. StructNode.CreateTree expands a list of numbered
 * ranges into a fresh node tree. Each generated node reuses the id of an existing RoomStruct whose
 * FullName matches and gets a new id otherwise, and the last two ranges together form the room
 * names. Tree links a flat RoomStruct array into TreeNode parent/child links by ParentId, and
 * TreeNode follows those links down to collect descendants, or up to collect ancestors and build a
 * concatenated full name.
 */
using Core;
using Domain;
using Domain.Models;
using QMapper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;

namespace Application.RoomStructs
{
    /// <summary>
    /// 房间结构层次  
    /// </summary>
    [DebuggerDisplay("FullName = {FullName}")]
    public class StructNode
    {
        /// <summary>
        /// Id
        /// </summary>
        public string? Id { get; set; }

        /// <summary>
        /// 父Id
        /// </summary>
        public string? ParentId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string? Name { get; set; }
        /// <summary>
        /// 全名
        /// </summary>
        public string? FullName { get; set; }

        /// <summary>
        /// 是否新建
        /// </summary>
        public bool IsCreateNew { get; set; }

        /// <summary>
        /// 获取所有子级
        /// </summary>
        /// <returns></returns>
        public StructNode[] GetAllChildren()
        {
            // The node itself is not included; GetChildren appends a node's direct children first,
            // then recurses into each child in turn.
            var nodeList = new List<StructNode>();
            GetChildren(this, ref nodeList);
            return nodeList.ToArray();
        }

        /// <summary>
        /// 创建层级树
        /// </summary>
        /// <param name="structNodeRanges"></param>
        /// <param name="dbDatas"></param>
        /// <returns></returns>
        public static StructNode CreateTree(StructNodeRange[] structNodeRanges, RoomStruct[] dbDatas)
        {
            // Every range except the last two builds one intermediate layer, and the last two
            // build rooms together. With fewer than three ranges the loop would not run and
            // lastLayerParents would stay null.
            if (structNodeRanges.Length < 3)
            {
                throw new ArgumentOutOfRangeException(nameof(structNodeRanges));
            }

            var root = new StructNode();
            StructNode[]? lastLayerParents = default;
            // Matching is by exact FullName string, which is how a regenerated tree keeps the ids
            // of records already stored; ToDictionary throws if two existing records share a
            // FullName.
            var fullNameIds = dbDatas.ToDictionary(item => item.FullName, item => item.Id);

            // Each pass expands every node of the previous layer, so counts multiply: ranges 1–2
            // then 1–3 give 2 first-layer nodes, then 6 second-layer parents.
            for (var i = 0; i < structNodeRanges.Length - 2; i++)
            {
                var structNodeRange = structNodeRanges[i];
                lastLayerParents = i == 0
                   ? FillChildren(root, structNodeRange, fullNameIds)
                   : lastLayerParents!.SelectMany(parent => FillChildren(parent, structNodeRange, fullNameIds)).ToArray();

            }

            foreach (var parent in lastLayerParents!)
            {
                // The floor range only supplies the numbers in room names; no floor nodes are
                // created, so rooms attach directly to the last intermediate layer.
                var floorRange = structNodeRanges[^2];
                var roomRange = structNodeRanges[^1];
                FillRooms(parent, floorRange, roomRange, fullNameIds);
            }

            return root;
        }

        /// <summary>
        /// 填充下层楼层
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="structNodeRange"></param>
        /// <param name="fullNameIds"></param>
        /// <returns></returns>
        private static StructNode[] FillChildren(StructNode parent, StructNodeRange structNodeRange, Dictionary<string, string> fullNameIds)
        {
            for (var i = structNodeRange.Start; i <= structNodeRange.End; i++)
            {
                // The number comes before the range name, e.g. i = 3 with name "X" gives "3X". The
                // root's FullName is null, which concatenates as empty, so first-layer full names
                // equal their names.
                var name = $"{i}" + structNodeRange.Name;
                var node = new StructNode
                {
                    ParentId = parent.Id,
                    Name = name,
                    FullName = parent.FullName + name
                };

                // A found id marks the node as existing; otherwise a new Guid16 id is issued and
                // the node is flagged for creation.
                if (fullNameIds.TryGetValue(node.FullName, out var id))
                {
                    node.Id = id;
                    node.IsCreateNew = false;
                }
                else
                {
                    node.Id = Guid16.NewGuid16().ToString();
                    node.IsCreateNew = true;
                }
                parent.Children!.Add(node);
            }

            // The result is the parent's whole child list, which includes any children it already
            // had before this call.
            return parent.Children.ToArray();
        }

        /// <summary>
        /// 填充最终的房间
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="floorRange"></param>
        /// <param name="roomRange"></param>
        /// <param name="fullNameIds"></param>
        private static void FillRooms(StructNode parent, StructNodeRange floorRange, StructNodeRange roomRange, Dictionary<string, string> fullNameIds)
        {
            for (var i = floorRange.Start; i <= floorRange.End; i++)
            {
                for (var j = roomRange.Start; j <= roomRange.End; j++)
                {
                    // The floor number is followed by the room number padded to two digits, e.g.
                    // floor 12, room 3 gives "1203". PadLeft never truncates, so room 123 on floor
                    // 12 gives "12123".
                    var name = $"{i}" + j.ToString().PadLeft(2, '0') + roomRange.Name;
                    var node = new StructNode
                    {
                        ParentId = parent.Id,
                        Name = name,
                        FullName = parent.FullName + name
                    };

                    if (fullNameIds.TryGetValue(node.FullName, out var id))
                    {
                        node.Id = id;
                        node.IsCreateNew = false;
                    }
                    else
                    {
                        node.Id = Guid16.NewGuid16().ToString();
                        node.IsCreateNew = true;
                    }

                    parent.Children!.Add(node);
                }
            }
        }
        // 获取子级
        internal static void GetChildren(StructNode node, ref List<StructNode> nodeList)
        {
            // Appends all direct children before descending into them, and recursion depth equals
            // the tree height.
            nodeList.AddRange(node.Children!);
            foreach (var child in node.Children!)
            {
                GetChildren(child, ref nodeList);
            }
        }

        /// <summary>
        /// 下一层级
        /// </summary>
        [JsonIgnore]
        public List<StructNode>? Children { get; set; } = new List<StructNode>();
    }

    /// <summary>
    /// Describes one level as a non-digit unit name plus an inclusive number range. The constructor
    /// does not apply the validation attributes, and when Start &gt; End the fill loops simply
    /// produce no nodes.
    /// </summary>
    public class StructNodeRange
    {
        /// <summary>
        /// 名称
        /// </summary>
        [Required]
        [StringTrimFlag]
        [RegularExpression("^\\D+$", ErrorMessage = "单位为非数字")]
        public string? Name { get; set; }

        /// <summary>
        /// 起始
        /// </summary>
        [Range(1, 999)]
        public int Start { get; set; }

        /// <summary>
        /// 结束
        /// </summary>
        [Range(1, 999)]
        public int End { get; set; }

        public StructNodeRange()
        {
        }

        public StructNodeRange(string name, int start, int end)
        {
            Name = name;
            Start = start;
            End = end;
        }
    }


    internal class Tree
    {
        /// <summary>
        /// Holds one TreeNode per input RoomStruct, in input order.
        /// </summary>
        private readonly IEnumerable<TreeNode> nodeArray;
        private readonly IDictionary<string, TreeNode> nodeDictionary;

        public RoomStruct[] NodeValues { get; }

        // 根结点
        public TreeNode Root { get; }

        /// <summary>
        /// Repeated and null ids are skipped, as are ids with no node. Because this is an iterator,
        /// the lookup runs only when the result is enumerated.
        /// </summary>
        public IEnumerable<TreeNode> FindNodes(params string[] id)
        {
            foreach (var item in id.Distinct())
            {
                if (item != null && nodeDictionary.TryGetValue(item, out var val))
                {
                    yield return val;
                }
            }
        }

        public Tree(RoomStruct[] values)
        {
            NodeValues = values;
            nodeArray = values.Select(item => new TreeNode(item)).ToArray();
            // ToDictionary throws if two RoomStruct values share an Id.
            nodeDictionary = nodeArray.ToDictionary(item => item.Value.Id, item => item);

            var roots = new List<TreeNode>();
            foreach (var item in nodeArray)
            {
                // A node whose ParentId is null, or refers to an id absent from the array, becomes
                // a root.
                if (item.Value.ParentId != null && nodeDictionary.TryGetValue(item.Value.ParentId, out var node))
                {
                    item.Parent = node;
                    node.Children.Add(item);
                }
                else
                {
                    roots.Add(item);
                }
            }

            // When there are several roots, a synthetic root with a null Value holds them. An
            // empty input array leaves Root null.
            if (roots.Count > 1)
            {
                Root = new TreeNode(default!);
                Root.Children.AddRange(roots);
            }
            else
            {
                Root = roots.FirstOrDefault()!;
            }
        }
    }



    internal class TreeNode
    {
        public RoomStruct Value { get; }

        public TreeNode? Parent { get; set; }
        public List<TreeNode> Children { get; } = new List<TreeNode>();

        public TreeNode(RoomStruct value)
        {
            Value = value;
        }

        public TreeNode[] GetAllChildren()
        {
            var nodeList = new List<TreeNode>();
            GetChildren(this, ref nodeList);
            return nodeList.ToArray();
        }

        public TreeNode[] GetAllParents()
        {
            var nodeList = new List<TreeNode>();
            GetParents(this, ref nodeList);
            return nodeList.ToArray();
        }

        /// <summary>
        /// Ancestors come back nearest first, so reversing them puts the topmost first. Any
        /// ancestor whose Id equals RoomStruct.RootId (ignoring case) is left out, and the
        /// remaining names are joined with the node's own name.
        /// </summary>
        public string GetFullName()
        {
            var parents = GetAllParents()
                .Reverse()
                .Where(item => !item.Value.Id.EqualsIgnoreCase(RoomStruct.RootId));

            return string.Join(null, parents.Select(item => item.Value.Name)) + Value.Name;
        }

        // 获取子级
        internal static void GetChildren(TreeNode node, ref List<TreeNode> nodeList)
        {
            nodeList.AddRange(node.Children);
            foreach (var child in node.Children)
            {
                GetChildren(child, ref nodeList);
            }
        }

        // 获取父级
        internal static void GetParents(TreeNode node, ref List<TreeNode> nodeList)
        {
            // Walks Parent links upward, adding the nearest parent first, and stops at a node with
            // no Parent.
            if (node.Parent != null)
            {
                nodeList.Add(node.Parent);
                GetParents(node.Parent, ref nodeList);
            }
        }
    }
}
