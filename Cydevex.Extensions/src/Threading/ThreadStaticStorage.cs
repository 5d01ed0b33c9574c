/*
 * Caches one value per thread and calls the factory on that thread's first Get.
 */
namespace Cydevex.Extensions.Threading;

/// <summary>
/// ThreadStaticなメモリ領域を確保する
/// </summary>
public static class ThreadStaticStorage<T>
{
    [ThreadStatic]
    static T? _value;

    public static T Get(Func<T?> factory)
    {
        // A null result is not cached, so the factory runs again on the next call.
        _value ??= factory();
        return _value;
    }
}
