// Stand-in for the author's utility library "Core": hashing and symmetric encryption helpers.
using System.Text;

namespace System.Security
{
    /// <summary>
    /// MD5哈希
    /// </summary>
    public static class MD5
    {
        /// <summary>
        /// 计算字符串的MD5
        /// </summary>
        /// <param name="value">字符串</param>
        /// <param name="guidFormat">是否输出为36位的guid格式，否则为32位小写十六进制</param>
        public static string ComputeHashString(this string value, bool guidFormat = false)
        {
            var hash = Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(value));
            return guidFormat ? new Guid(hash).ToString() : Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// 计算流的MD5，32位小写十六进制
        /// </summary>
        public static string ComputeHashString(IO.Stream stream)
        {
            return Convert.ToHexString(Cryptography.MD5.HashData(stream)).ToLowerInvariant();
        }
    }

    /// <summary>
    /// DES加解密，输出base64
    /// </summary>
    public class DES
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        /// <summary>
        /// 默认实例
        /// </summary>
        public static DES Default { get; } = new DES("5kHostAp", "5kHostAp");

        public DES(string key, string iv)
        {
            this.key = Encoding.ASCII.GetBytes(key);
            this.iv = Encoding.ASCII.GetBytes(iv);
        }

        /// <summary>
        /// 加密
        /// </summary>
        public string Encrypt(string value)
        {
            using var des = Cryptography.DES.Create();
            des.Key = this.key;
            return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(value), this.iv));
        }

        /// <summary>
        /// 解密
        /// </summary>
        public string Decrypt(string value)
        {
            using var des = Cryptography.DES.Create();
            des.Key = this.key;
            return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromBase64String(value), this.iv));
        }
    }
}
