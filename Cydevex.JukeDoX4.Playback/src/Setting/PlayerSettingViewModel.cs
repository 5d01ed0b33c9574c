/*
 * Backs the audio playback device settings page. It exposes the injected PlayerOptionOwner for
 * binding and offers device name lists per output type, taken from static properties when the view
 * model is created. Reset and Save commands call through to the owner. The commands are disposed
 * with the view model through _d, and Header supplies the page's header text.
 */
using Microsoft.Extensions.Logging;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.Extensions.Windows.Audio;
using Cydevex.Extensions.Windows.Audio.Player;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Playback.Setting
{
    [Logging("StaticLogger", "_logger")]
    [Disposable("_d")]
    public sealed partial class PlayerSettingViewModel : IHeaderItemAware, IDisposable
    {
        public PlayerSettingViewModel(PlayerOptionOwner settingManager)
        {
            this.Setting = settingManager;

            Reset = new ReactiveCommand()
                .WithSubscribe(this.OnReset)
                .AddTo(this._d);

            Save = new ReactiveCommand()
                .WithSubscribe(this.OnSave)
                .AddTo(this._d);
        }

        public PlayerOptionOwner Setting { get; }

        /// <summary>
        /// The player types offered for PlayerType: Wasapi, DirectShow and Wave.
        /// </summary>
        public IReadOnlyList<string> AudioDevices { get; } =
            Cydevex.Extensions.Windows.Audio.Player.WavePlayerFactory.AudioDevices;

        public IReadOnlyList<string> WasapiDeviceNames { get; } =
            WasapiPlayerDevice.WasapiDeviceNames;

        public IReadOnlyList<string> DirectSoundDeviceNames { get; } =
            DirectSoundPlayerDevice.DirectSoundDeviceNames;

        public IReadOnlyList<string> WaveOutDeviceNames { get; } =
            WaveOutPlayerDevice.WaveOutDeviceNames;
        
        #region リセットコマンドを作成する

        /// <summary>
        /// Reset and Save are plain ReactiveCommands with no execution condition. Each forwards to
        /// the PlayerOptionOwner, so this view model keeps no setting values of its own.
        /// </summary>
        public ReactiveCommand Reset { get; }

        public void OnReset() => this.Setting.Reset();
        #endregion

        #region 保存コマンドを作成する

        public ReactiveCommand Save { get; }

        private void OnSave() => this.Setting.Save();

        #endregion

        public string Header { get; } = "音声再生デバイス設定";
    }
}
