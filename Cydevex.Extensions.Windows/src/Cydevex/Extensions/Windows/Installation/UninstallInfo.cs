/*
 * Finds an installed application's directory from its Uninstall registry entry under
 * HKEY_LOCAL_MACHINE. The string overload of ReadInstallLocation opens the machine hive in a view
 * chosen by OS bitness, builds the Uninstall subkey path from the OS and target architectures,
 * opens that subkey, and reads its InstallLocation value. A missing subkey, a missing value or a
 * value that is not a plain string all yield null.
 */
using System.Runtime.InteropServices;
using ArchitectureOs = System.Runtime.InteropServices.RuntimeInformation;
using Architectures = System.Runtime.InteropServices.Architecture;
using Microsoft.Win32;

#pragma warning disable CA1416

namespace Cydevex.Extensions.Windows.Installation;

// アーキテクチャごとの BaseKey のサブキーの場所

public static class UninstallInfo {
    /// <summary>
    /// アーキテクチャ依存しない、ベースとなるレジストリキーを開きます。
    /// </summary>
    public static RegistryKey OpenBaseKey() {
        // Only an X86 OS gets the 32-bit view; X64, Arm, Arm64 and any other value get the 64-bit
        // view.
        var view = ArchitectureOs.OSArchitecture is Architectures.X86
            ? RegistryView.Registry32
            : RegistryView.Registry64;
        return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
    }

    /// <summary>
    /// アンインストールレジストリキーを開きます。
    /// </summary>
    public static RegistryKey? OpenUninstallRegistryKey(RegistryKey baseKey, string app, Architectures targetArchitecture) {
        var targetPath = GetUninstallSubKeyPath(app, targetArchitecture);
        return baseKey.OpenSubKey(targetPath);
    }

    /// <summary>
    /// インストール場所を読み込みます。
    /// </summary>
    public static string? ReadInstallLocation(this RegistryKey key) {
        const RegistryValueKind validKind = RegistryValueKind.String;
        const string installLocationKey = "InstallLocation";
        // The null check comes first because GetValueKind throws when the value does not exist;
        // ExpandString and other kinds are rejected.
        if (key.GetValue(installLocationKey) is null || key.GetValueKind(installLocationKey) is not validKind)
            return null;

        if (key.GetValue(installLocationKey) as string is { } installLocation)
            return installLocation;

        return null;
    }

    /// <summary>
    /// アーキテクチャを記載して、アプリをアンインストールした時に登録されるレジストリキーを開いて、インストール場所を取得します。
    /// </summary>
    public static string? ReadInstallLocation(string app, Architectures targetArchitecture) {
        // The base key is disposed when this method returns, after the value has been read.
        using var baseKey = OpenBaseKey();
        if (OpenUninstallRegistryKey(baseKey, app, targetArchitecture) is { } unicodeKey)
            return unicodeKey.ReadInstallLocation();

        return null;
    }

    /// <summary>
    /// Uses the native Uninstall path only when the OS and target architectures are both X86 or
    /// both X64; every other pairing uses WOW6432Node. For example, an X64 OS with an X86 target
    /// gives SOFTWARE\WOW6432Node\...\Uninstall\{app}, and so does an Arm64 OS with an Arm64
    /// target.
    /// </summary>
    private static string GetUninstallSubKeyPath(string app, Architectures targetArchitecture) {
        // 特に追加の記載がない場合は ARM アーキテクチャの発展形であるということで推測
        // https://docs.microsoft.com/ja-jp/dotnet/api/system.runtime.interopservices.architecture
        var architectureOs = ArchitectureOs.OSArchitecture;
        var isOnX86 = architectureOs is Architectures.X86 && targetArchitecture is Architectures.X86;
        var isX64Env = architectureOs is Architectures.X64 && targetArchitecture is Architectures.X64;
        var isValidPattern = false || isOnX86 || isX64Env;
        return isValidPattern
            ? @$"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{app}"

            // 上記以外
            // 32bit OS
            //   Windows Vista, 2008 Server, XP, 2003 Server, 2000 の場合
            // 64bit OS
            //   Windows 7, 2008 Server R2, 8, 8.1, 2012 Server, 2012 Server R2, 10, 11, 2016 Server, 2019 Server, 2022 Server の場合
            : $@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{app}";
    }
}
