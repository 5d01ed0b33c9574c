using R3;

using System;

namespace Cydevex.Translators.Azure;

/// <summary>
/// R3ヘルパクラス
/// </summary>
public static class R3Helper
{
    /// <summary>
    /// <see cref="System.IObservable{T}"/>を<see cref="Observable{T}"/>に変換する
    /// </summary>
    /// <typeparam name="T">変換型</typeparam>
    /// <param name="self">インスタンス</param>
    /// <returns><see cref="Observable{T}"/></returns>
    public static Observable<T> ToR3Observable<T>(this IObservable<T> self) => self.ToObservable();
}
