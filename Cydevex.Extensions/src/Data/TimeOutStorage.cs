/*
 * Holds one value that reads back as its default once TimeOut has passed since the last update.
 * Writing Value stores it and stamps LastUpdate with DateTime.Now. Elapsed measures time from that
 * stamp, IsTimeOut compares Elapsed with TimeOut, and the Value getter checks IsTimeOut before it
 * returns the stored value. Every property access goes through the same AsyncLocker. Before the
 * first write LastUpdate is null, so the storage never counts as timed out and Value returns the
 * field's default.
 */
using Cydevex.SourceGenerators.Disposable;

using Cydevex.Extensions.Threading;


namespace Cydevex.Extensions.Data;

/// <summary>
/// タイムアウト付きの値保持。
/// </summary>
/// <typeparam name="T">保持する値の型。</typeparam>
[Disposable("_d")]
public sealed class TimeOutStorage<T>
    : IDisposable
{
    /// <summary>
    /// Guards _lastUpdate and _value; every getter and setter below takes it, including the ones
    /// that are called from inside another locked member.
    /// </summary>
    readonly AsyncLocker _asyncLocker = new();
    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="timeOut">タイムアウト。</param>
    public TimeOutStorage
    (
        TimeSpan timeOut
    )
    {
        TimeOut = timeOut;
    }
    /// <summary>
    /// タイムアウト。
    /// </summary>
    public TimeSpan TimeOut { get; }

    DateTime? _lastUpdate;
    /// <summary>
    /// 最終処理時間。
    /// </summary>
    public DateTime? LastUpdate
    {
        get { using (_asyncLocker.Lock()) { return _lastUpdate; } }
        set { using (_asyncLocker.Lock()) { _lastUpdate = value; } }
    }
    /// <summary>
    /// 時間経過。
    /// </summary>
    public TimeSpan? Elapsed
    {
        get
        {
            using (_asyncLocker.Lock())
            {
                if (LastUpdate is null)
                {
                    return null;
                }
                // Uses local wall-clock time, the same clock as the stamp the Value setter writes;
                // for example, an update at 10:00:00 read at 10:00:05 gives five seconds.
                var now = DateTime.Now;
                return now - LastUpdate;
            }
        }
    }
    /// <summary>
    /// タイムアウトを過ぎているかどうか。
    /// </summary>
    public bool IsTimeOut
    {
        get
        {
            using (_asyncLocker.Lock())
            {
                var time = Elapsed;
                if (time is not null)
                {
                    // The comparison is inclusive: with a 3-second TimeOut, exactly 3 seconds
                    // elapsed already counts as timed out.
                    return time >= TimeOut;
                }

                return false;
            }
        }
    }
    T? _value;
    /// <summary>
    /// アクセス。
    /// </summary>
    public T? Value
    {
        get
        {
            using (_asyncLocker.Lock())
            {
                if (IsTimeOut)
                {
                    return default(T?);
                }
                if (_value is null)
                {
                    return default(T?);
                }
                return _value;
            }
        }
        set
        {
            using (_asyncLocker.Lock())
            {
                _value = value;
                // Every write, writing null included, restarts the timeout window.
                LastUpdate = DateTime.Now;
            }
        }
    }
    /// <summary>
    /// 文字化。
    /// </summary>
    /// <returns>文字列情報。</returns>
    public override string ToString()
    {
#pragma warning disable CA1305
        return $"{nameof(Value)}: {Value}, {nameof(TimeOut)}: {TimeOut.TotalMilliseconds}ms, {nameof(LastUpdate)}: {LastUpdate: MM/dd/HH:mm:sss.fff}, {nameof(Elapsed)}: {Elapsed?.TotalMilliseconds ?? 0}ms, {nameof(IsTimeOut)}: {IsTimeOut}";
#pragma warning restore CA1305
    }

    #region IDisposable
    [System.Runtime.Serialization.IgnoreDataMember]
    bool disposedValue;
    /// <summary>
    /// 廃棄処理
    /// </summary>
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
    [System.Runtime.Serialization.IgnoreDataMember]
    readonly System.Reactive.Disposables.CompositeDisposable _d = new();
    /// <summary>
    /// 廃棄処理
    /// </summary>
    void Dispose(bool disposing)
    {
        // Repeated Dispose calls release _d only once; the finalizer path passes false and does
        // not touch _d.
        if (!disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }
            disposedValue = true;
        }
    }
    /// <summary>
    /// ファイナライザー
    /// </summary>
    ~TimeOutStorage()
    {
        Dispose(disposing: false);
    }

    #endregion IDisposable
}
