/*
 * Carries a face image as Base64 text with an optional expiry, and checks the text by trying to
 * decode it through a private validation attribute.
 */
using Domain;
using System;
using System.ComponentModel.DataAnnotations;

namespace Application.Houses
{
    /// <summary>
    /// 人脸输入信息
    /// </summary>
    public class FaceInput
    {
        /// <summary>
        /// Base64数据
        /// </summary>
        [Required]
        [Base64(ErrorMessage = "无效的base64格式")]
        [StringTrimFlag]
        public string Data { get; set; }

        /// <summary>
        ///过期时间
        /// </summary>
        public DateTime? ExpiredData { get; set; }

        /// <summary>
        /// validate Base64 Format
        /// </summary>
        private class Base64Attribute : ValidationAttribute
        {
            /// <summary>
            /// Reports valid exactly when Convert.FromBase64String accepts the value's string form;
            /// a null value fails as well, because the conversion throws on null and the catch maps
            /// every exception to false.
            /// </summary>
            public override bool IsValid(object value)
            {
                try
                {
                    Convert.FromBase64String(value?.ToString());
                    return true;
                }
                catch
                {
                    return false;
                }
            }

        }
    }
}
