/*
 * Kind of data change: Delete is 0, so an unset value reads as delete, and AddOrUpdate is 1.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    public enum DataChangeType
    {
        /// <summary>
        /// 删除操作 
        /// </summary>
        [Display(Name = "删除")]
        Delete = 0,

        /// <summary>
        /// 添加或更新 
        /// </summary>
        [Display(Name = "添加或更新")]
        AddOrUpdate = 1
    }
}
