/*
 * Runs a synchronous or asynchronous delegate and turns the outcome into a Result or Result<T>. On
 * success, Exception is null and the value is kept. Any thrown exception is caught and stored
 * instead of being propagated.
 */
namespace Cydevex.Extensions;

/// <summary>
///     exception を捕捉するユーティリティクラス
/// </summary>
public static class Error
{
    public static Result Safe(Action action)
    {
        try
        {
            action();
            return new Result();
        }
        catch (Exception e)
        {
            return new Result(e);
        }
    }

    public static Result<T> Safe<T>(Func<T> func)
    {
        try
        {
            return new Result<T>(func());
        }
        catch (Exception e)
        {
            // Value is default here, so callers must check Exception before they read Value.
            return new Result<T>(e);
        }
    }

    public static async Task<Result> SafeAsync(Func<Task> action)
    {
        try
        {
            await action();
            return new Result();
        }
        catch (Exception e)
        {
            return new Result(e);
        }
    }

    public static async Task<Result<T>> SafeAsync<T>(Func<Task<T>> func)
    {
        try
        {
            // An exception thrown by func before it returns a task is caught, and so is one raised
            // while awaiting that task.
            return new Result<T>(await func());
        }
        catch (Exception e)
        {
            return new Result<T>(e);
        }
    }
}
