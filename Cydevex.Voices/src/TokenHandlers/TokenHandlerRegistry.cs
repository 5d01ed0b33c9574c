using System.Collections.Generic;
using System.Linq;
using Cydevex.Voices.Playback;

namespace Cydevex.Voices.TokenHandlers;

/// <summary>
/// 登録されたトークンハンドラーから、優先度の最も高いものを選択する
/// </summary>
public sealed class TokenHandlerRegistry : ITokenHandlerRegistry
{
    private readonly IReadOnlyList<ITokenHandler> _handlers;

    public TokenHandlerRegistry(IReadOnlyList<ITokenHandler> handlers)
    {
        _handlers = handlers;
        // Keyed by concrete type name, so two handlers of one type make construction fail.
        All = handlers.ToDictionary(x => x.GetType().Name, x => x);
    }

    public IReadOnlyDictionary<string, ITokenHandler> All { get; }

    /// <summary>
    /// Ties go to the handler registered first.
    /// </summary>
    public ITokenHandler GetHandler(ReadingToken token, TokenHandlerState state)
        => _handlers.MaxBy(x => x.GetPriority(token, state))!;
}
