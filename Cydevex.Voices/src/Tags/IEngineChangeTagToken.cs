using Cydevex.Extensions.Text.Tags;

namespace Cydevex.Voices.Tags;

/// <summary>
/// 音声エンジンの切り替えを伴うタグのトークン
/// </summary>
public interface IEngineChangeTagToken : ITagToken
{
}
