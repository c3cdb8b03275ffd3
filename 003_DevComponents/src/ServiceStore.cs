using System;
using System.Collections.Generic;

/// <summary>
/// Values keyed by type. SetValue files a value under its own runtime type, so a second value of
/// the same type replaces the first; Register files it under the interface it is asked for.
/// </summary>
internal class ServiceStore
{
    private readonly Dictionary<Type, object> values = new Dictionary<Type, object>();

    public void SetValue(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }
        values[value.GetType()] = value;
    }

    public void Register<T>(T value) where T : class
    {
        values[typeof(T)] = value;
    }

    /// <summary>
    /// Null when nothing is filed under the type.
    /// </summary>
    public object GetValue(Type type)
    {
        object value;
        values.TryGetValue(type, out value);
        return value;
    }

    public T GetValue<T>() where T : class => GetValue(typeof(T)) as T;

    public T GetCommand<T>() where T : class => GetValue<T>();
}
