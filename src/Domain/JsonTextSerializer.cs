using System;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Domain;

/// <summary>
/// Json操作类
/// </summary>
public static class JsonTextSerializer
{
    /// <summary>
    /// 序列化配置选项
    /// </summary>
    static readonly JsonSerializerOptions jsonOptions;

    /// <summary>
    /// 静态构造函数
    /// </summary>
    static JsonTextSerializer()
    {
        jsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        jsonOptions.Converters.Add(JsonStringToNumberConverter.Default);
        jsonOptions.Converters.Add(new JsonLocalDateTimeConverter("yyyy-MM-dd HH:mm:ss"));
    }

    #region Serialize

    /// <summary>
    /// 将对象序列化为Json
    /// </summary>
    /// <param name="value">对象</param>
    /// <param name="valueType">序列化类型</param>
    /// <returns></returns>
    public static string Serialize(object? value, Type valueType)
    {
        return JsonSerializer.Serialize(value, valueType, jsonOptions);
    }

    /// <summary>
    /// 将对象序列化为Json
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="value">对象</param>
    /// <returns></returns>
    public static string Serialize<T>(T? value)
    {
        return JsonSerializer.Serialize(value, jsonOptions);
    }

    /// <summary>
    /// 将数据序列化为Json buffer
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="value"></param>
    /// <returns></returns>
    public static byte[] SerializeToUtf8Bytes<T>(T value)
    {
        return JsonSerializer.SerializeToUtf8Bytes(value, jsonOptions);
    }


    /// <summary>
    /// 将数据序列化为Json buffer
    /// </summary>
    /// <param name="value"></param>
    /// <param name="valueType">序列化类型</param>
    /// <returns></returns>
    public static byte[] SerializeToUtf8Bytes(object? value, Type valueType)
    {
        return JsonSerializer.SerializeToUtf8Bytes(value, valueType, jsonOptions);
    }

    #endregion



    /// <summary>
    /// 反序列化json
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="json">json内容</param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="JsonException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public static T Deserialize<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, jsonOptions)!;
    }


    /// <summary>
    /// 反序列化json
    /// </summary>
    /// <param name="returnType">返回值类型</param>
    /// <param name="json">json内容</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException">returnType必须不为null</exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="JsonException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public static object Deserialize(string json, Type returnType)
    {
        return JsonSerializer.Deserialize(json, returnType, jsonOptions)!;
    }



    /// <summary>
    /// 反序列化json
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="json">json内容</param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="JsonException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public static T Deserialize<T>(ReadOnlySpan<byte> json)
    {
        return JsonSerializer.Deserialize<T>(json, jsonOptions)!;
    }


    /// <summary>
    /// 反序列化json
    /// </summary>
    /// <param name="returnType">返回值类型</param>
    /// <param name="json">json内容</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException">returnType必须不为null</exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="JsonException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    public static object Deserialize(ReadOnlySpan<byte> json, Type returnType)
    {
        return JsonSerializer.Deserialize(json, returnType, jsonOptions)!;
    }
}
