/*
 * Registers KuromojiTokenizer as a singleton and maps four tokenizer and converter interfaces onto
 * that one instance. It also initializes the global Kuromoji entry points and returns the
 * collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.Text.Tokenizers;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
    /// <summary>
    /// <see cref="IServiceCollection"/>の拡張メソッドを含む静的クラスです。
    /// </summary>
    public static class ServiceCollectionExtension
    {
        /// <summary>
        /// 各インターフェースに対する実装型のサービスを追加します。
        /// </summary>
        /// <typeparam name="TServiceCollection"><see cref="IServiceCollection"/>を実装した型。</typeparam>
        /// <param name="self"><see cref="IServiceCollection"/>を実装した型で、現在の<see cref="IServiceCollection"/>。</param>
        /// <returns>渡した<paramref name="self"/>をそのまま返します。</returns>
        public static TServiceCollection AddKuromoji<TServiceCollection>(this TServiceCollection self) where TServiceCollection : IServiceCollection
        {
            self.AddSingleton<KuromojiTokenizer>();
            // Each factory resolves the concrete registration instead of registering the type
            // again, which would create a separate singleton per interface.
            self.AddSingleton<ITokenizer<IMorphologicalAnalysisToken>>(p => p.GetRequiredService<KuromojiTokenizer>());
            self.AddSingleton<ITokenizer>(p => p.GetRequiredService<KuromojiTokenizer>());
            self.AddSingleton<IMorphologicalAnalyser>(p => p.GetRequiredService<KuromojiTokenizer>());
            self.AddSingleton<IYomiganaConverter>(p => p.GetRequiredService<KuromojiTokenizer>());

            // This runs at registration time and creates its own KuromojiTokenizer, separate from
            // the container's singleton.
            GlobalKuromoji.UseKuromoji();

            return self;
        }
    }
}
