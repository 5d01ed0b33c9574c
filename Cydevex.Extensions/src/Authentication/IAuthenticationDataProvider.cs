using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Extensions.Authentication;

/// <summary>
/// 最後に実施した認証結果のインターフェイスを提供するインターフェイス
/// </summary>
public interface IAuthenticationDataProvider
{
    /// <summary>
    /// 最後に実施した認証結果
    /// </summary>
    IReadonlyObservableList<IAuthenticationData> Validated { get; }
}
