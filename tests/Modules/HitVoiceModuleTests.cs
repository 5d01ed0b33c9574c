/*
 * Drives the HitVoice V3 and V4 function locks, their combined availability and the AuthSettingFix
 * from a grade provider whose grade the test sets directly. Each lock reads the grade's
 * per-version function value and turns it into a use mode and an Available flag that update when
 * the grade property changes. The second test gives the voice provider one V4 voice before
 * building the setting owner and the fix, then checks that raising the grade writes that voice as
 * the Japanese default in the language voice provider.
 */
using System.Text.Json;
using Reactive.Bindings;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Options;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Voices.HitVoice;
using Cydevex.Voices.HitVoice;
using Cydevex.Voices.HitVoice.Setting;
using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;
using Cydevex.Voices.Setting;

namespace JukeDoX4.Tests.Modules;

/// <summary>
/// The HitVoice module's function locks and its voice fix, driven by a grade the test changes as a
/// licence would.
/// </summary>
public sealed class HitVoiceModuleTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("jukedox4-hitvoice-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private sealed class Grades : IProductGradeProvider<Grade>
    {
        /// <summary>
        /// The type is written out in full because the property named Grade hides the Grade type
        /// inside this class.
        /// </summary>
        public ReactivePropertySlim<Grade> Grade { get; } = new(Cydevex.JukeDoX4.Authentication.Types.Grade.Free);

        public IReadOnlyReactiveProperty<Grade> ProductGrade => Grade;
    }

    [Fact]
    public void The_use_modes_follow_the_grade_and_stay_closed_under_the_free_grade()
    {
        var grades = new Grades();
        var v3 = new HitVoiceV3FunctionLock(grades);
        var v4 = new HitVoiceV4FunctionLock(grades);
        // Availability receives both locks, V4 first, and combines their Available flags.
        var availability = new HitVoiceAvailability(v4, v3);
        Assert.Equal((HitVoiceV3UseMode.Disable, HitVoiceV4UseMode.Disable, false), (v3.VoiceMode.Value, v4.VoiceMode.Value, availability.Available.Value));

        // A V3 value of 10 gives Restrict, which counts as available; availability is true even
        // though V4 stays unavailable.
        grades.Grade.Value = Grade.Free with { FunctionVoiceHitvoiceV3 = 10 };
        Assert.Equal((HitVoiceV3UseMode.Restrict, true, false), (v3.VoiceMode.Value, v3.Available.Value, v4.Available.Value));
        Assert.True(availability.Available.Value);

        // A value of 2 for both versions gives Use for each.
        grades.Grade.Value = Grade.Free with { FunctionVoiceHitvoiceV3 = 2, FunctionVoiceHitvoiceV4 = 2 };
        Assert.Equal((HitVoiceV3UseMode.Use, HitVoiceV4UseMode.Use), (v3.VoiceMode.Value, v4.VoiceMode.Value));

        // V3 at 3 and V4 at 10 both give Disable, so availability falls back to false.
        grades.Grade.Value = Grade.Free with { FunctionVoiceHitvoiceV3 = 3, FunctionVoiceHitvoiceV4 = 10 };
        Assert.Equal((HitVoiceV3UseMode.Disable, HitVoiceV4UseMode.Disable, false), (v3.VoiceMode.Value, v4.VoiceMode.Value, availability.Available.Value));
    }

    [Fact]
    public void A_grade_that_unlocks_HitVoice_switches_the_japanese_voice_to_the_configured_V4_voice()
    {
        var grades = new Grades();
        var voiceProvider = new HitVoiceVoiceProvider();
        // The voice must exist before the setting owner and fix are built, so the fix has a V4
        // voice to pick once the grade opens.
        voiceProvider.HitVoiceInfos.Value = [new HitVoiceInfo(1000, "V4の声", "hvdata0.pcx")];
        var setting = new HitVoiceSettingOwner(new JsonSettingRegistry(Path.Combine(_dir, "setting.json"), new JsonSerializerOptions()), voiceProvider);
        var languageVoices = new LanguageVoiceProvider();
        // Under the free grade the fix sets no language voice.
        using var fix = new AuthSettingFix(grades, setting, voiceProvider, languageVoices);
        Assert.Empty(languageVoices.LanguageVoices);

        // Only the grade changes here, and the fix reacts to it without any other call.
        grades.Grade.Value = Grade.Free with { FunctionVoiceHitvoiceV4 = 2 };

        Assert.Equal("V4の声", languageVoices.LanguageVoices[KnownLanguageTags.Japanese]);
    }
}
