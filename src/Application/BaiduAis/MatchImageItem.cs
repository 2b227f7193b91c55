/*
 * Holds one face image as base64 text together with its FaceType, so ToBase64String returns the
 * stored text without encoding again.
 */
using System;
using System.Diagnostics;

namespace Application.BaiduAis
{
    /// <summary>
    /// 匹配图像项
    /// </summary>
    [DebuggerDisplay("FaceType = {FaceType}")]
    public class MatchImageItem
    {
        private readonly string base64;

        public FaceType FaceType { get; }

        /// <summary>
        /// Encodes the bytes to base64 once, then chains to the string constructor, which stores
        /// the text as given.
        /// </summary>
        public MatchImageItem(byte[] image, FaceType faceType)
            : this(Convert.ToBase64String(image), faceType)
        {
        }

        /// <summary>
        /// 匹配图像项
        /// </summary>
        /// <param name="imageBase64"></param>
        /// <param name="faceType"></param>
        public MatchImageItem(string imageBase64, FaceType faceType)
        {
            this.base64 = imageBase64;
            this.FaceType = faceType;
        }

        public string ToBase64String()
        {
            return this.base64;
        }
    }
}
