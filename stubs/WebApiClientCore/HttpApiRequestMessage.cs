// Stand-in for WebApiClientCore: the request message with query helpers.
namespace WebApiClientCore
{
    /// <summary>
    /// 接口的请求消息
    /// </summary>
    public class HttpApiRequestMessage : HttpRequestMessage
    {
        /// <summary>
        /// 在请求地址后追加一个查询参数
        /// </summary>
        /// <param name="key">参数名</param>
        /// <param name="value">参数值</param>
        public void AddUrlQuery(string key, string? value)
        {
            var uri = this.RequestUri?.OriginalString ?? throw new InvalidOperationException("请求地址为空，无法添加查询参数");
            var separator = uri.Contains('?') == false ? "?" : uri.EndsWith('?') || uri.EndsWith('&') ? string.Empty : "&";
            var query = Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? string.Empty);
            this.RequestUri = new Uri(uri + separator + query, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// 用值替换请求地址里的{name}模板，模板不存在时返回false
        /// </summary>
        internal bool ReplaceTemplate(string name, string? value)
        {
            var uri = this.RequestUri?.OriginalString;
            if (uri == null)
            {
                return false;
            }

            foreach (var template in new[] { "{" + name + "}", "%7B" + name + "%7D" })
            {
                var index = uri.IndexOf(template, StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                {
                    var newUri = uri.Substring(0, index) + Uri.EscapeDataString(value ?? string.Empty) + uri.Substring(index + template.Length);
                    this.RequestUri = new Uri(newUri, UriKind.RelativeOrAbsolute);
                    return true;
                }
            }
            return false;
        }
    }
}
