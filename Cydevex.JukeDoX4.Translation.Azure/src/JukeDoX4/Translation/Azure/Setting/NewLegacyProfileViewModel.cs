/*
 * Backs a form for creating a legacy-style Azure translator connection profile. The user edits a
 * name, three endpoints and an access key, all held in reactive properties. A combined stream
 * re-runs the offline field checks on every edit and on every change to the existing profiles, and
 * its result enables the Check and Add commands. Both commands run without blocking under the busy
 * notifier, clear Errors, repeat the offline checks, and then test the service through a temporary
 * profile. Add then stores the profile with its key encrypted, and Errors also carries the success
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.Extensions.WPF.Dialogs;
using ZLogger;

namespace Cydevex.JukeDoX4.Translation.Azure.Setting;

/// <summary>
/// 新しいプロファイルViewModel
/// </summary>
[SourceGenerators.Disposable.Disposable("_d")]
[SourceGenerators.Logging.Logging("StaticLogger", "_logger")]
public sealed partial class NewLegacyProfileViewModel
   : BindableBase
   , IDisposable
{
   /// <summary>ビジー通知</summary>
   public BusyNotifier BusyNotifier { get; } = new();
   /// <summary>ヘッダー</summary>
   public string Header { get => "旧式接続"; }
   /// <summary>翻訳プロファイル</summary>
   public Translators.Azure.Profiles.AzureTranslatorCloudProfiles Profiles { get; }
   /// <summary>名前</summary>
   public ReactivePropertySlim<string> Name { get; }
   /// <summary>アクセストークンエンドポイント</summary>
   public ReactivePropertySlim<string> AccessTokenEndPoint { get; }
   /// <summary>言語一覧取得エンドポイント</summary>
   public ReactivePropertySlim<string> LanguagesEndPoint { get; }
   /// <summary>翻訳エンドポイント</summary>
   public ReactivePropertySlim<string> TranslatorEndPoint { get; }
   /// <summary>アクセスキー</summary>
   public ReactivePropertySlim<string> AccessKey { get; }

   /// <summary>エラー通知</summary>
   public ReactiveCollection<string> Errors { get; }

   /// <summary>地域の設定</summary>
   public ReactiveCommand<string> SetRegion { get; }
   /// <summary>Azureポータルの表示</summary>
   public ReactiveCommand ShowAzurePortal { get; }
   /// <summary>アクセスキーの設定</summary>
   public ReactiveCommand SetKey { get; }

   /// <summary>追加が可能か？</summary>
   public ReadOnlyReactivePropertySlim<bool> CanAdd { get; }

   /// <summary>接続チェック</summary>
   public ReactiveCommand Check { get; }
   /// <summary>追加</summary>
   public ReactiveCommand Add { get; }


   /// <summary>インスタンスを生成する</summary>
   /// <param name="profiles"></param>
   public NewLegacyProfileViewModel( Translators.Azure.Profiles.AzureTranslatorCloudProfiles profiles ) {
      Profiles = profiles;
      // The starting name is the first free default name. The subscription at the end of the
      // constructor overwrites it whenever the profile list changes, including right after this
      // view model adds a profile.
      Name = new ReactivePropertySlim<string>( ToNewName( profiles.Profiles ) ).AddTo( _d );
      AccessTokenEndPoint = new ReactivePropertySlim<string>( Translators.Azure.EndPoints.GlobalAccessTokenEndPoint ).AddTo( _d );
      LanguagesEndPoint = new ReactivePropertySlim<string>( Translators.Azure.EndPoints.DefaultLanguagesEndPoint ).AddTo( _d );
      TranslatorEndPoint = new ReactivePropertySlim<string>( Translators.Azure.EndPoints.GlobalTranslatorEndPoint ).AddTo( _d );
      // The key starts empty, so CanAdd stays false until a key is supplied through SetKey or
      // binding.
      AccessKey = new ReactivePropertySlim<string>( "" ).AddTo( _d );

      // Errors holds both validation failures and success notes, and the handlers change it only
      // through the OnScheduler helpers.
      Errors = [];
      SetRegion = new ReactiveCommand<string>().WithSubscribe( OnSetRegion ).AddTo( _d );
      ShowAzurePortal = new ReactiveCommand().WithSubscribe( OnShowAzurePortal ).AddTo( _d );
      SetKey = new ReactiveCommand().WithSubscribe( OnSetKey ).AddTo( _d );


      var profiles_ = profiles.Profiles.ToReadOnlyReactivePropertySlim(); // リアルタイム変更に追従するため

      // CombineLatest emits only once every source has produced a value, which is why the initial
      // value is false. After that, any edit to one field or to the profile list recomputes the
      // flag through ToCanAdd.
      CanAdd = Name
         .CombineLatest(
            AccessTokenEndPoint,
            LanguagesEndPoint,
            TranslatorEndPoint,
            AccessKey,
            profiles_,
         ( name, accessEndPoint, languageEndPoint, translateEndPoint, accessKey, currentProfiles )
            => ToCanAdd( name, accessEndPoint, languageEndPoint, translateEndPoint, accessKey, currentProfiles )
         )
         .ToReadOnlyReactivePropertySlim( initialValue: false )
         .AddTo( _d );

      // Both commands take their can-execute state from CanAdd; initialValue applies only before
      // CanAdd pushes its first value.
      Check = CanAdd
         .ToReactiveCommand( initialValue: true )
         .WithSubscribe( OnCheck )
         .AddTo( _d );

      // Add repeats the checks that Check runs before saving, because the values can change
      // between a Check and an Add.
      Add = CanAdd
         .ToReactiveCommand( initialValue: true )
         .WithSubscribe( OnAdd )
         .AddTo( _d );

      // プロファイル一覧に変更があったら新しい名前を再計算する
      profiles.Profiles.ToReadOnlyReactivePropertySlim()
         .Subscribe( obj => Name.Value = ToNewName( obj ) )
         .AddTo( _d )
         ;
   }

   /// <summary>既存の接続設定と重複しない新しい名前を生成する</summary>
   /// <param name="profiles"></param>
   /// <returns></returns>
   private static string ToNewName( IReadOnlyList<Translators.Azure.Profiles.IAzureTranslatorCloudProfile> profiles ) {
      var baseName = "新しい接続設定";
      // An unused base name is returned as is, with no suffix.
      if ( !profiles.Any( x => x.Name.Equals( baseName ) ) ) {
         return baseName;
      }

      // Tries the suffixes (1), (2) and so on in order and returns the first unused one. For
      // example, if the base name and the base name with (1) both exist, the result carries (2).
      foreach ( var index in Enumerable.Range( 1, int.MaxValue ) ) {
         var name = baseName + $"({index})";
         if ( !profiles.Any( x => x.Name.Equals( name ) ) ) {
            return name;
         }
      }

      // Reached only if every suffixed candidate is already taken.
      return baseName;
   }

   /// <summary></summary>
   /// <param name="region"></param>
   private void OnSetRegion( string region ) {
      // Only the access token and translator endpoints depend on the region; the languages
      // endpoint keeps its current value.
      AccessTokenEndPoint.Value = Translators.Azure.EndPoints.GetAccessTokenEndPoint( region );
      TranslatorEndPoint.Value = Translators.Azure.EndPoints.GetTranslatorEndPoint( region );
   }

   /// <summary></summary>
   private void OnShowAzurePortal() {
      // UseShellExecute lets the shell open the address with its default handler instead of
      // treating it as a program to start.
      Process.Start( new ProcessStartInfo( "https://aka.ms/Azure" ) { UseShellExecute = true } );
   }

   /// <summary></summary>
   private void OnSetKey() {
      // The pattern match applies the result only when the dialog returns a string, so any other
      // result leaves the current key unchanged.
      if ( PasswordDialog.ShowDialog( "Azure翻訳サービスキー", "Azure翻訳サービスのキーを入力してください" ) is string key ) {
         AccessKey.Value = key;
      }
   }

   /// <summary></summary>
   private void OnCheck() {
      // The task is not awaited, so the command handler returns at once; progress shows through
      // BusyNotifier and results through Errors.
      CheckAsync().FireAndForget();
   }

   /// <summary></summary>
   /// <returns></returns>
   private async Task CheckAsync() {
      // Disposing this handle when the method exits, on every return path, ends the busy state.
      using var _ = BusyNotifier.ProcessStart();
      Errors.ClearOnScheduler();

      // All offline problems are reported together, and they stop the check before any network
      // call is made.
      if ( OfflineValidate(
         Name.Value,
         AccessTokenEndPoint.Value,
         LanguagesEndPoint.Value,
         TranslatorEndPoint.Value,
         AccessKey.Value,
         Profiles.Profiles.ToReadOnlyList()
      )
      .ToReadOnlyList() is { Count: > 0 } errors ) {
         Errors.AddRangeOnScheduler( errors );
         return;
      }

      // OnlineValidate stops at its first failure, so at most one online message is added.
      if ( await OnlineValidate(
         Name.Value,
         AccessTokenEndPoint.Value,
         LanguagesEndPoint.Value,
         TranslatorEndPoint.Value,
         AccessKey.Value,
         Profiles.Profiles.ToReadOnlyList()
      ).ToArrayAsync() is { Length: > 0 } errors_ ) {
         Errors.AddRangeOnScheduler( errors_ );
         return;
      }

      // 何もなければ結果として問題ありません的な
      Errors.AddRangeOnScheduler( ["現在の設定は利用可能です。保存が可能です。"] );
   }

   /// <summary></summary>
   /// <param name="name"></param>
   /// <param name="accessEndPoint"></param>
   /// <param name="languageEndPoint"></param>
   /// <param name="translateEndPoint"></param>
   /// <param name="accessKey"></param>
   /// <param name="profiles"></param>
   /// <returns></returns>
   private bool ToCanAdd(
      string name,
      string accessEndPoint,
      string languageEndPoint,
      string translateEndPoint,
      string accessKey,
      IReadOnlyList<Translators.Azure.Profiles.IAzureTranslatorCloudProfile> profiles ) {

      // True only when every field is non-blank and the name matches no existing profile.
      return !OfflineValidate(
         name,
         accessEndPoint,
         languageEndPoint,
         translateEndPoint,
         accessKey,
         profiles
      ).Any();
   }

   /// <summary></summary>
   private void OnAdd() {
      OnAddAsync().FireAndForget();
   }

   /// <summary></summary>
   /// <returns></returns>
   private async Task OnAddAsync() {
      // Uses the same busy scope and clearing as CheckAsync, so messages from an earlier check are
      // replaced.
      using var _ = BusyNotifier.ProcessStart();
      Errors.ClearOnScheduler();

      if ( OfflineValidate(
         Name.Value,
         AccessTokenEndPoint.Value,
         LanguagesEndPoint.Value,
         TranslatorEndPoint.Value,
         AccessKey.Value,
         Profiles.Profiles.ToReadOnlyList()
      )
      .ToReadOnlyList() is { Count: > 0 } errors ) {
         Errors.AddRangeOnScheduler( errors );
         return;
      }

      if ( await OnlineValidate(
         Name.Value,
         AccessTokenEndPoint.Value,
         LanguagesEndPoint.Value,
         TranslatorEndPoint.Value,
         AccessKey.Value,
         Profiles.Profiles.ToReadOnlyList()
      ).ToArrayAsync() is { Length: > 0 } errors_ ) {
         Errors.AddRangeOnScheduler( errors_ );
         return;
      }

      try {
         // The key is encrypted before it is stored. A successful add changes the profile list,
         // which sets a new default name and makes CanAdd re-evaluate.
         Profiles.Add( new Translators.Azure.Profiles.Normal.NormalAzureTranslatorCloudProfile(
            Name.Value,
            AccessTokenEndPoint.Value,
            LanguagesEndPoint.Value,
            TranslatorEndPoint.Value,
            Translators.Azure.Profiles.Normal.NormalAzureTranslatorCloudProfile.Encrypt( AccessKey.Value )
         ) );
      }
      catch ( Exception ex ) {
         // Only failures from Profiles.Add are caught here: the user sees a generic message while
         // the exception goes to the log.
         _logger.OnError()?.ZLogError( ex, $"接続設定保存エラー" );
         Errors.AddRangeOnScheduler( [ $"接続設定の保存に失敗しました。" ] );
         return;
      }

      // 何もなければ結果として問題ありません的な
      Errors.AddRangeOnScheduler( [ $"接続設定を保存しました。" ] );
   }

   /// <summary></summary>
   /// <param name="name"></param>
   /// <param name="accessEndPoint"></param>
   /// <param name="languageEndPoint"></param>
   /// <param name="translateEndPoint"></param>
   /// <param name="accessKey"></param>
   /// <param name="profiles"></param>
   /// <returns></returns>
   private IEnumerable<string> OfflineValidate( string name, string accessEndPoint, string languageEndPoint, string translateEndPoint, string accessKey, IReadOnlyList<Translators.Azure.Profiles.IAzureTranslatorCloudProfile> profiles ) {
      // 名前が入っているか？
      if ( name.IsNullOrWhiteSpace() ) {
         // Each failed check yields its own message and none of them short-circuits, so several
         // messages can be reported at once.
         yield return "接続設定名が設定されていません。";
      }

      // アクセストークンエンドポイント
      if ( accessEndPoint.IsNullOrWhiteSpace() ) {
         yield return "アクセストークンエンドポイントが設定されていません。";
      }

      // 言語一覧エンドポイント
      if ( languageEndPoint.IsNullOrWhiteSpace() ) {
         yield return "言語一覧エンドポイントが設定されていません。";
      }

      // 翻訳エンドポイント
      if ( translateEndPoint.IsNullOrWhiteSpace() ) {
         yield return "翻訳エンドポイントが設定されていません。";
      }

      // アクセスキー
      if ( accessKey.IsNullOrWhiteSpace() ) {
         yield return "アクセスキーが設定されていません。";
      }

      // 名前の重複
      if ( profiles.Any( x => x.Name.Equals( name, StringComparison.InvariantCulture ) ) ) {
         // Compares with InvariantCulture, so a name equal to any existing profile name blocks the
         // add, even when the other fields are valid.
         yield return "同じ名前の接続設定が存在します。";
      }
   }

   /// <summary></summary>
   /// <param name="name"></param>
   /// <param name="accessEndPoint"></param>
   /// <param name="languageEndPoint"></param>
   /// <param name="translateEndPoint"></param>
   /// <param name="accessKey"></param>
   /// <param name="profiles"></param>
   /// <returns></returns>
   private async IAsyncEnumerable<string> OnlineValidate( string name, string accessEndPoint, string languageEndPoint, string translateEndPoint, string accessKey, IReadOnlyList<Translators.Azure.Profiles.IAzureTranslatorCloudProfile> profiles ) {
      // プロファイルを作成して
      var profile = new Translators.Azure.Profiles.Normal.NormalAzureTranslatorCloudProfile(
         name,
         accessEndPoint,
         languageEndPoint,
         translateEndPoint,
         Translators.Azure.Profiles.Normal.NormalAzureTranslatorCloudProfile.Encrypt( accessKey )
      );

      // 言語一覧取得テストを行い、接続可能である事を確認する
      if ( await profile.LanguageAsync() is var languageResult && !languageResult.Succeed ) {
         // The yield break reports only the first failing step, and the translation test runs only
         // after the language list request succeeds.
         yield return "音声一覧が取得できませんでした。 " + languageResult.Message;
         yield break;
      }

      // 翻訳のテスト実行
      if ( await profile.TranslateAsync( "あ", null, "en" ) is var transResult && !transResult.Succeed ) {
         // When both steps succeed nothing is yielded, which the callers read as a usable
         // configuration.
         yield return "翻訳のテスト実行に失敗しました。 " + transResult.Message;
         yield break;
      }
   }
}
