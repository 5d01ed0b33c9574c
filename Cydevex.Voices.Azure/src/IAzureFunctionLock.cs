using Reactive.Bindings;
using Cydevex.Extensions.Modularity;

namespace Cydevex.Voices.Azure
{
    /// <summary>
    /// Cognitive Services のサービスに対する機能の有効・無効状態を提供及び、変更の機能を有効にします。
    /// </summary>
    public interface IAzureFunctionLock : IAvailability
    {
        /// <summary>
        /// Cognitive Services のサービスに対する機能の状態を、<see langword="true"/> で有効、それ以外は <see langword="false"/> 。
        /// </summary>
        IReadOnlyReactiveProperty<bool> Enabled { get; }
    }
}
