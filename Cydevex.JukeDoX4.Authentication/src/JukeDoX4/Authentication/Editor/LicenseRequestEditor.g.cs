using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CommunityToolkit.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using MessagePack;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.JukeDoX4.Authentication;
using Cydevex.JukeDoX4.Authentication.HTTP;
using static System.Reactive.Linq.Observable;

namespace Cydevex.JukeDoX4.Authentication.Editor;

[global::Cydevex.SourceGenerators.Options.RecordObservableMember(typeof(global::Cydevex.JukeDoX4.Authentication.HTTP.LicenseRequest), "Value", "Internal", true)]
[global::Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed class LicenseRequestEditor : global::CommunityToolkit.Mvvm.ComponentModel.ObservableObject, global::System.IDisposable
{
    #region フィールド
    [global::System.Runtime.Serialization.IgnoreDataMember]
    private bool disposedValue;
    private global::Cydevex.JukeDoX4.Authentication.HTTP.LicenseRequest _Value;

    [global::System.Runtime.Serialization.IgnoreDataMember]
    private readonly global::System.Reactive.Disposables.CompositeDisposable _d = new global::System.Reactive.Disposables.CompositeDisposable();
    #endregion

    #region プロパティ
    public global::Reactive.Bindings.IReactiveProperty<global::Cydevex.JukeDoX4.Authentication.HTTP.LicenseRequest> Request { get; }

    public global::Reactive.Bindings.IReadOnlyReactiveProperty<string[]> LicenseErrors { get; }

    public global::Reactive.Bindings.IReadOnlyReactiveProperty<string[]> UserErrors { get; }

    public global::Reactive.Bindings.IReadOnlyReactiveProperty<string[]> CreateErrors { get; }

    public global::System.DateTime? ExpirationDatetime
    {
        get => Expiration?.LocalDateTime;
        set => Expiration = value is not null
            ? new(value.Value) 
            : null;
    }
    #endregion

    public LicenseRequestEditor()
    {
        _Value = new global::Cydevex.JukeDoX4.Authentication.HTTP.LicenseRequest();
        Request = this.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(_d);

        LicenseErrors = Request.Select(x => x.GetLicenseErrors().ToArray())
            .ToReadOnlyReactivePropertySlim(Request.Value.GetLicenseErrors().ToArray())
            .AddTo(_d);

        UserErrors = Request.Select(x => x.GetUserErrors().ToArray())
            .ToReadOnlyReactivePropertySlim(Request.Value.GetUserErrors().ToArray())
            .AddTo(_d);

        CreateErrors = Request.Select(x => x.GetCreateErrors())
            .ToReadOnlyReactivePropertySlim(Request.Value.GetCreateErrors())
            .AddTo(_d);
    }

    #region IDisposable
    /// <summary>
    /// Dispose this instance.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose this instance. If <paramref name="disposing"/> is true, cleanup managed resourced.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposedValue) return;
        if (disposing)
            _d.Dispose();
        disposedValue = true;
    }

    ~LicenseRequestEditor() => Dispose(false);
    #endregion

    public global::Cydevex.JukeDoX4.Authentication.HTTP.LicenseRequest Value
    {
        get => _Value;
        set
        {
            if (EqualityComparer<global::Cydevex.JukeDoX4.Authentication.HTTP.LicenseRequest>.Default.Equals(_Value, value))
            {
                return;
            }

            OnPropertyChanging(SerialCodeChangingEventArgs);
            OnPropertyChanging(MediaNumberChangingEventArgs);
            OnPropertyChanging(ComputerIdChangingEventArgs);
            OnPropertyChanging(ExpirationChangingEventArgs);
            OnPropertyChanging(NameChangingEventArgs);
            OnPropertyChanging(CompanyNameChangingEventArgs);
            OnPropertyChanging(CompanySectionChangingEventArgs);
            OnPropertyChanging(AddressChangingEventArgs);
            OnPropertyChanging(TelChangingEventArgs);
            OnPropertyChanging(MailChangingEventArgs);
            OnPropertyChanging(ShopChangingEventArgs);
            OnPropertyChanging(VersionChangingEventArgs);
            OnPropertyChanging(WindowsChangingEventArgs);
            OnPropertyChanging(HostChangingEventArgs);
            OnPropertyChanging(WindowsUserChangingEventArgs);
            OnPropertyChanging(MemoChangingEventArgs);
            OnPropertyChanging(InternalValueChangingEventArgs);
            OnPropertyChanging(ValueChangingEventArgs);
            _Value = value;
            OnPropertyChanged(SerialCodeChangedEventArgs);
            OnPropertyChanged(MediaNumberChangedEventArgs);
            OnPropertyChanged(ComputerIdChangedEventArgs);
            OnPropertyChanged(ExpirationChangedEventArgs);
            OnPropertyChanged(NameChangedEventArgs);
            OnPropertyChanged(CompanyNameChangedEventArgs);
            OnPropertyChanged(CompanySectionChangedEventArgs);
            OnPropertyChanged(AddressChangedEventArgs);
            OnPropertyChanged(TelChangedEventArgs);
            OnPropertyChanged(MailChangedEventArgs);
            OnPropertyChanged(ShopChangedEventArgs);
            OnPropertyChanged(VersionChangedEventArgs);
            OnPropertyChanged(WindowsChangedEventArgs);
            OnPropertyChanged(HostChangedEventArgs);
            OnPropertyChanged(WindowsUserChangedEventArgs);
            OnPropertyChanged(MemoChangedEventArgs);
            OnPropertyChanged(InternalValueChangedEventArgs);
            OnPropertyChanged(ValueChangedEventArgs);
        }
    }

    private global::Cydevex.JukeDoX4.Authentication.HTTP.LicenseRequest InternalValue
    {
        get => _Value;
        set
        {
            if (EqualityComparer<global::Cydevex.JukeDoX4.Authentication.HTTP.LicenseRequest>.Default.Equals(_Value, value))
            {
                return;
            }

            OnPropertyChanging(InternalValueChangingEventArgs);
            OnPropertyChanging(ValueChangingEventArgs);
            _Value = value;
            OnPropertyChanged(InternalValueChangedEventArgs);
            OnPropertyChanged(ValueChangedEventArgs);
        }
    }

    public global::System.String? SerialCode
    {
        get => InternalValue.SerialCode;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.SerialCode, value))
            {
                return;
            }

            OnPropertyChanging(SerialCodeChangingEventArgs);
            InternalValue = InternalValue with { SerialCode = value };
            OnPropertyChanged(SerialCodeChangedEventArgs);
        }
    }

    public global::System.String? MediaNumber
    {
        get => InternalValue.MediaNumber;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.MediaNumber, value))
            {
                return;
            }

            OnPropertyChanging(MediaNumberChangingEventArgs);
            InternalValue = InternalValue with { MediaNumber = value };
            OnPropertyChanged(MediaNumberChangedEventArgs);
        }
    }

    public global::System.String ComputerId
    {
        get => InternalValue.ComputerId;
        set
        {
            if (EqualityComparer<global::System.String>.Default.Equals(InternalValue.ComputerId, value))
            {
                return;
            }

            OnPropertyChanging(ComputerIdChangingEventArgs);
            InternalValue = InternalValue with { ComputerId = value };
            OnPropertyChanged(ComputerIdChangedEventArgs);
        }
    }

    public global::System.DateTimeOffset? Expiration
    {
        get => InternalValue.Expiration;
        set
        {
            if (EqualityComparer<global::System.DateTimeOffset?>.Default.Equals(InternalValue.Expiration, value))
            {
                return;
            }

            OnPropertyChanging(ExpirationChangingEventArgs);
            InternalValue = InternalValue with { Expiration = value };
            OnPropertyChanged(ExpirationChangedEventArgs);
        }
    }

    public global::System.String? Name
    {
        get => InternalValue.Name;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.Name, value))
            {
                return;
            }

            OnPropertyChanging(NameChangingEventArgs);
            InternalValue = InternalValue with { Name = value };
            OnPropertyChanged(NameChangedEventArgs);
        }
    }

    public global::System.String? CompanyName
    {
        get => InternalValue.CompanyName;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.CompanyName, value))
            {
                return;
            }

            OnPropertyChanging(CompanyNameChangingEventArgs);
            InternalValue = InternalValue with { CompanyName = value };
            OnPropertyChanged(CompanyNameChangedEventArgs);
        }
    }

    public global::System.String? CompanySection
    {
        get => InternalValue.CompanySection;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.CompanySection, value))
            {
                return;
            }

            OnPropertyChanging(CompanySectionChangingEventArgs);
            InternalValue = InternalValue with { CompanySection = value };
            OnPropertyChanged(CompanySectionChangedEventArgs);
        }
    }

    public global::System.String? Address
    {
        get => InternalValue.Address;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.Address, value))
            {
                return;
            }

            OnPropertyChanging(AddressChangingEventArgs);
            InternalValue = InternalValue with { Address = value };
            OnPropertyChanged(AddressChangedEventArgs);
        }
    }

    public global::System.String? Tel
    {
        get => InternalValue.Tel;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.Tel, value))
            {
                return;
            }

            OnPropertyChanging(TelChangingEventArgs);
            InternalValue = InternalValue with { Tel = value };
            OnPropertyChanged(TelChangedEventArgs);
        }
    }

    public global::System.String? Mail
    {
        get => InternalValue.Mail;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.Mail, value))
            {
                return;
            }

            OnPropertyChanging(MailChangingEventArgs);
            InternalValue = InternalValue with { Mail = value };
            OnPropertyChanged(MailChangedEventArgs);
        }
    }

    public global::System.String? Shop
    {
        get => InternalValue.Shop;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.Shop, value))
            {
                return;
            }

            OnPropertyChanging(ShopChangingEventArgs);
            InternalValue = InternalValue with { Shop = value };
            OnPropertyChanged(ShopChangedEventArgs);
        }
    }

    public global::System.Version? Version
    {
        get => InternalValue.Version;
        set
        {
            if (EqualityComparer<global::System.Version?>.Default.Equals(InternalValue.Version, value))
            {
                return;
            }

            OnPropertyChanging(VersionChangingEventArgs);
            InternalValue = InternalValue with { Version = value };
            OnPropertyChanged(VersionChangedEventArgs);
        }
    }

    public global::System.String? Windows
    {
        get => InternalValue.Windows;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.Windows, value))
            {
                return;
            }

            OnPropertyChanging(WindowsChangingEventArgs);
            InternalValue = InternalValue with { Windows = value };
            OnPropertyChanged(WindowsChangedEventArgs);
        }
    }

    public global::System.String? Host
    {
        get => InternalValue.Host;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.Host, value))
            {
                return;
            }

            OnPropertyChanging(HostChangingEventArgs);
            InternalValue = InternalValue with { Host = value };
            OnPropertyChanged(HostChangedEventArgs);
        }
    }

    public global::System.String? WindowsUser
    {
        get => InternalValue.WindowsUser;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.WindowsUser, value))
            {
                return;
            }

            OnPropertyChanging(WindowsUserChangingEventArgs);
            InternalValue = InternalValue with { WindowsUser = value };
            OnPropertyChanged(WindowsUserChangedEventArgs);
        }
    }

    public global::System.String? Memo
    {
        get => InternalValue.Memo;
        set
        {
            if (EqualityComparer<global::System.String?>.Default.Equals(InternalValue.Memo, value))
            {
                return;
            }

            OnPropertyChanging(MemoChangingEventArgs);
            InternalValue = InternalValue with { Memo = value };
            OnPropertyChanged(MemoChangedEventArgs);
        }
    }
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs ValueChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Value");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs ValueChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Value");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs InternalValueChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("InternalValue");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs InternalValueChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("InternalValue");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs SerialCodeChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("SerialCode");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs SerialCodeChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("SerialCode");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs MediaNumberChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("MediaNumber");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs MediaNumberChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("MediaNumber");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs ComputerIdChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("ComputerId");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs ComputerIdChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("ComputerId");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs ExpirationChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Expiration");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs ExpirationChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Expiration");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs NameChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Name");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs NameChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Name");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs CompanyNameChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("CompanyName");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs CompanyNameChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("CompanyName");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs CompanySectionChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("CompanySection");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs CompanySectionChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("CompanySection");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs AddressChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Address");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs AddressChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Address");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs TelChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Tel");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs TelChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Tel");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs MailChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Mail");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs MailChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Mail");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs ShopChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Shop");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs ShopChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Shop");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs VersionChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Version");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs VersionChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Version");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs WindowsChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Windows");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs WindowsChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Windows");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs HostChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Host");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs HostChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Host");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs WindowsUserChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("WindowsUser");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs WindowsUserChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("WindowsUser");
    private static readonly global::System.ComponentModel.PropertyChangingEventArgs MemoChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("Memo");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs MemoChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("Memo");
}
