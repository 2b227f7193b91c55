/*
 * Plain user record carrying account, enabled flag, contact fields, timestamps and creator; it
 * holds no behavior.
 */
using System;

namespace FaceUploadApp.Models
{
    ///<summary>用户</summary>
    public class UserInfo
    {
        public string Id { get; set; }

        public string Account { get; set; }

        public bool Enable { get; set; }

        public string Name { get; set; }

        public string EMail { get; set; }

        public string Mobile { get; set; }

        /// <summary>
        /// No default is set, so an unset value stays DateTime.MinValue.
        /// </summary>
        public DateTime CreateTime { get; set; }

        public DateTime LastModifyTime { get; set; }

        /// <summary>
        /// 创建者
        /// </summary>
        public string Creater { get; set; }
    }
}
