// Stand-in for the author's utility library "Core": JSON converters used by Domain.JsonTextSerializer.
using System.Globalization;
using System.Text.Json;

namespace System.Text.Json.Serialization
{
    /// <summary>
    /// 允许数值以字符串形式读取
    /// </summary>
    public class JsonStringToNumberConverter : JsonConverterFactory
    {
        /// <summary>
        /// 默认实例
        /// </summary>
        public static JsonStringToNumberConverter Default { get; } = new();

        public override bool CanConvert(Type typeToConvert)
        {
            var type = Nullable.GetUnderlyingType(typeToConvert) ?? typeToConvert;
            return type.IsPrimitive && type != typeof(bool) && type != typeof(char) || type == typeof(decimal);
        }

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        {
            return (JsonConverter)Activator.CreateInstance(typeof(NumberConverter<>).MakeGenericType(typeToConvert))!;
        }

        sealed class NumberConverter<T> : JsonConverter<T>
        {
            private static readonly JsonSerializerOptions numberOptions = new() { NumberHandling = JsonNumberHandling.AllowReadingFromString };

            public override bool HandleNull => true;

            public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                if (reader.TokenType == JsonTokenType.String && reader.ValueSpan.Length == 0 || reader.TokenType == JsonTokenType.Null)
                {
                    return default;
                }
                return JsonSerializer.Deserialize<T>(ref reader, numberOptions);
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                JsonSerializer.Serialize(writer, value, numberOptions);
            }
        }
    }

    /// <summary>
    /// 本地时间格式的日期转换器
    /// </summary>
    public class JsonLocalDateTimeConverter : JsonConverter<DateTime>
    {
        private readonly string format;

        public JsonLocalDateTimeConverter(string format)
        {
            this.format = format;
        }

        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var text = reader.GetString()!;
            return DateTime.TryParseExact(text, this.format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value)
                ? value
                : DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToLocalTime().ToString(this.format, CultureInfo.InvariantCulture));
        }
    }
}
