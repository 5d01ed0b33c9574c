/*
 * Shared availability check behind each profile's GetAvailability. It lists the languages, then
 * translates a single character into English. It stops at the first failure and appends that
 * call's message to the status.
 */
namespace Cydevex.Translators.Azure.Profiles;

public static class AzureTranslatorCloudProfileExtension
{
    /// <summary>
    /// 言語一覧の取得と一文字の翻訳を試して、翻訳サービスの利用可否を調べます。
    /// </summary>
    public static async ValueTask<AzureAvailability> CheckAvailabilityAsync(this IAzureTranslatorCloudProfile profile, CancellationToken cancellationToken)
    {
        var languages = await profile.LanguageAsync(cancellationToken);
        if (!languages.Succeed)
        {
            return new(false, "Azure翻訳の言語一覧を取得できませんでした。Azure翻訳機能は利用できません。\r\n" + languages.Message);
        }

        // Passing null as the source language asks for automatic detection.
        var translated = await profile.TranslateAsync("あ", null, "en", cancellationToken);
        if (!translated.Succeed)
        {
            return new(false, "Azure翻訳のテスト実行に失敗しました。Azure翻訳機能は利用できません。\r\n" + translated.Message);
        }

        return new(true, "Azure翻訳のテスト実行に成功しました。Azure翻訳機能は利用可能です。");
    }
}
