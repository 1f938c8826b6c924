using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Text;

namespace System;

public static class ISessionExts
{
    /// <summary>
    /// 从Session中存值
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="session"></param>
    /// <param name="key"></param>
    /// <param name="value">泛型T</param>
    public static void SetValue<T>(this ISession session, string key, T value)
    {
        // Stored as UTF-8 JSON text, so a null value is stored as "null".
        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        session.Set(key, bytes);
    }

    /// <summary>
    /// 从Session取值，对象必须为值类型，不能为接口与抽象类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="session"></param>
    /// <param name="key"></param>
    /// <param name="defaultValue">默认值</param>
    /// <returns></returns>
    public static T GetValue<T>(this ISession session, string key, T defaultValue = default)
    {
        // Checked before the lookup, so an abstract or interface T throws even when the key is
        // missing.
        if (typeof(T).IsAbstract || typeof(T).IsInterface)
            throw new Exception("用GetValue<T>从Session中取值，T不能为接口或抽象类");


        // A missing key returns defaultValue. A stored "null" returns default(T), not
        // defaultValue.
        if (session.TryGetValue(key, out byte[] value))
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(value));
        }
        return defaultValue;
    }

    /// <summary>
    /// Session中是否存在某个key
    /// </summary>
    /// <param name="session"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool Exists(this ISession session, string key)
    {
        // Tests presence only; the stored bytes are discarded.
        return session.TryGetValue(key, out byte[] value);
    }
}
