/*
 * Keeps one options object of type T, loaded from and saved to a JsonSettingRegistry under the key
 * typeof(T).Name, and publishes replacements through property-change notification. OnChange and
 * Subscribe both build on ObserveProperty over CurrentValue, so every assignment that passes
 * SetProperty reaches listeners. Save, Load and Reset, with their async forms, persist, reread or
 * replace the value and log a trace payload.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Extensions.Options;

[LoggingAttribute(nameof(StaticLogger), "_logger")]
public  class OptionsOwner<T> : ObservableObject, IOptionsOwner<T>
    where T : class, new()
{
    #region Public & Private & Protected Field

    [IgnoreDataMember]
    private readonly ILogger<OptionsOwner<T>> _logger = LogManager.CreateLogger<OptionsOwner<T>>();

    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(OptionsOwner<T>));

    /// <summary>
    /// Backing field shared by CurrentValue and InternalCurrentValue; writing it directly skips
    /// change notification.
    /// </summary>
    protected T CurrentValueField;

    #endregion

    #region Constructors

    protected OptionsOwner(JsonSettingRegistry settingRegistry, JsonSerializerOptions? jsonSerializerOptions = null)
    {
        SettingRegistry = settingRegistry;
        JsonSerializerOptions = jsonSerializerOptions;
        // Loaded in the constructor so CurrentValue holds a value before anything subscribes.
        CurrentValueField = settingRegistry.Load<T>(typeof(T).Name, jsonSerializerOptions);
    }

    #endregion

    #region Public & Protected / Private & Internal Properties

    protected JsonSettingRegistry SettingRegistry { get; }

    protected JsonSerializerOptions? JsonSerializerOptions { get; }

    protected T InternalCurrentValue
    {
        // Raises the change under the CurrentValue name, so ObserveProperty subscribers see it.
        set => SetProperty(ref CurrentValueField, value, nameof(CurrentValue));
        get => CurrentValue;
    }

    #endregion

    #region IOptionsMonitor<T> Members

    public T CurrentValue
    {
        // A null property name tells PropertyChanged handlers that the whole object changed.
        // SetProperty compares with the default equality comparer, so assigning the same reference
        // raises nothing.
        set => SetProperty(ref CurrentValueField, value, (string?)null);
        get => CurrentValueField;
    }

    /// <summary>
    /// The name is ignored; every named instance resolves to the same value.
    /// </summary>
    public T Get(string name) => CurrentValue;

    public IDisposable OnChange(Action<T, string?> listener)
    {
        // ObserveProperty pushes the current value on subscription by default, so the listener
        // runs once immediately and then once per change, each time with a null name.
        return this.ObserveProperty(x => x.CurrentValue)
                   .Subscribe(x =>
                              {
                                  listener(x, null);
                              });
    }

    #endregion

    #region IObservable<T> Members

    public IDisposable Subscribe(IObserver<T> observer)
    {
        return this.ObserveProperty(x => x.CurrentValue)
                   .Subscribe(observer);
    }

    #endregion

    #region IOptionsOwner<T> Members

    public virtual void Save()
    {
        // The null-conditional call skips the whole logging expression, payload included, when
        // OnTrace returns null.
        _logger.OnTrace()?
               .ZLogTraceWithPayload(CurrentValue, "Save Option");
        SettingRegistry.Save(typeof(T).Name, CurrentValue, JsonSerializerOptions);
    }

    public virtual void Load()
    {
        CurrentValue = SettingRegistry.Load<T>(typeof(T).Name, JsonSerializerOptions);

        _logger.OnTrace()?
               .ZLogTraceWithPayload(CurrentValue, "Load Option");
    }

    public virtual void Reset()
    {
        var oldValue = CurrentValue;
        // A fresh instance replaces the old one; oldValue is captured beforehand only for the
        // trace payload.
        CurrentValue = new T();

        _logger.OnTrace()?
               .ZLogTraceWithPayload(new { OldValue = oldValue, NewValue = CurrentValue }, "Reset Option");
    }

    public virtual async Task SaveAsync(CancellationToken cancellationToken)
    {
        _logger.OnTrace()?
               .ZLogTraceWithPayload(CurrentValue, "Save Option");
        await SettingRegistry.SaveAsync(typeof(T).Name, CurrentValue, JsonSerializerOptions, cancellationToken);
    }

    public virtual async Task LoadAsync(CancellationToken cancellationToken)
    {
        CurrentValue = await SettingRegistry.LoadAsync<T>(typeof(T).Name, JsonSerializerOptions, cancellationToken);

        _logger.OnTrace()?
               .ZLogTraceWithPayload(CurrentValue, "Load Option");
    }

    public virtual Task ResetAsync(CancellationToken cancellationToken)
    {
        var oldValue = CurrentValue;
        CurrentValue = new T();

        _logger.OnTrace()?
               .ZLogTraceWithPayload(new { OldValue = oldValue, NewValue = CurrentValue }, "Reset Option");
        // The reset work is synchronous, so an already completed task is returned and the token is
        // never checked.
        return Task.CompletedTask;
    }

    #endregion
}
