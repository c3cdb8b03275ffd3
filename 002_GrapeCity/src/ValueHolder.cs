/// <summary>
/// 保存一个只读的值。
/// </summary>
/// <typeparam name="T">值的类型。</typeparam>
internal class ValueHolder<T>
{
    private T _value;

    /// <summary>初始化 ValueHolder 类的实例。</summary>
    /// <param name="value">要保存的值。</param>
    internal ValueHolder(T value)
    {
        _value = value;
    }

    /// <summary>获取保存的值。</summary>
    internal T Value
    {
        get
        {
            return _value;
        }
    }
}
