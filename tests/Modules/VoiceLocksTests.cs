/*
 * Builds the Azure voice lock and the FineSpeech use mode over one grade provider whose grade the
 * test sets directly, and checks both before and after the grade gains the two voice functions.
 * For FineSpeech the check also runs the Checker function on a single voice template, so the grade
 * is applied per voice as well as through the Available flag.
 */
using Reactive.Bindings;
using Cydevex.Extensions.Authentication;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.JukeDoX4.Voices.FS;
using Cydevex.Voices.FS.Voice;
using AzureFunctionLock = Cydevex.JukeDoX4.Voices.Azure.AzureFunctionLock;

namespace JukeDoX4.Tests.Modules;

/// <summary>
/// The grade-based locks the Azure voice and FineSpeech modules register: closed under the free
/// grade, open while the licence's grade has the function.
/// </summary>
public sealed class VoiceLocksTests
{
    private sealed class Grades : IProductGradeProvider<Grade>
    {
        /// <summary>
        /// The type is written out in full because the property named Grade hides the Grade type
        /// here.
        /// </summary>
        public ReactivePropertySlim<Grade> Grade { get; } = new(Cydevex.JukeDoX4.Authentication.Types.Grade.Free);

        public IReadOnlyReactiveProperty<Grade> ProductGrade => Grade;
    }

    [Fact]
    public void The_Azure_voice_and_FineSpeech_locks_follow_the_grade()
    {
        var grades = new Grades();
        var azure = new AzureFunctionLock(grades);
        var fineSpeech = new FsVoiceUseMode(grades);
        var voice = new FsVoiceTemplate("ゆき", "yuki.vsd", "", 16000);
        // Under the free grade all four values are false, including the check on a concrete voice.
        Assert.Equal((false, false, false, false), (azure.Available.Value, azure.Enabled.Value, fineSpeech.Available.Value, fineSpeech.Checker.Value(voice)));

        // One grade change turns on both functions, and all four values must follow it without
        // further calls.
        grades.Grade.Value = Grade.Free with { FunctionVoiceAzure = true, FunctionVoiceFinespeech = true };

        Assert.Equal((true, true, true, true), (azure.Available.Value, azure.Enabled.Value, fineSpeech.Available.Value, fineSpeech.Checker.Value(voice)));
    }
}
