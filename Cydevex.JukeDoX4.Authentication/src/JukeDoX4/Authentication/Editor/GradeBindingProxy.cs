/*
 * Wraps an immutable Grade value so an editor can bind to each of its members as a separate
 * settable property, and also exposes the whole value as a reactive property. Each member setter
 * builds a replacement Grade with a `with` copy and stores it through the private InternalValue
 * setter, which raises change events for InternalValue and Value. Assigning Value directly also
 * raises events for every member. The Grade reactive property stays in two-way sync with Value
 * through those notifications, and _d holds its subscription until Dispose releases it. All
 * property events use cached static event-argument objects.
 */
using Cydevex.JukeDoX4.Authentication.Types;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Runtime.Serialization;
using System.Reactive.Disposables;
using IDisposable = System.IDisposable;
using System.Collections.Generic;
using Cydevex.SourceGenerators.Options;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Authentication.Editor
{
    [RecordObservableMember(typeof(Grade), "Value", "Internal", true)]
    [Disposable("_d")]
    public sealed class GradeBindingProxy : ObservableObject, System.IDisposable
    {
        /// <summary>
        /// Single backing store behind both Value and InternalValue; the member properties hold no
        /// state of their own and only read or replace this value.
        /// </summary>
        Grade _Value;

        /// <summary>
        /// Records whether disposal has run so Dispose(bool) acts only once; marked so
        /// data-contract serialization skips it.
        /// </summary>
        [IgnoreDataMember]
        bool disposedValue;
        
        public GradeBindingProxy()
        {
            // Seeded before the reactive property is created, because the synchronized property
            // reads Value as its starting value; it also gives the member getters an instance to
            // read before any Value is assigned.
            _Value = new Grade();

            // Creates a reactive property kept two-way in sync with Value: it follows Value's
            // PropertyChanged notifications, and writes to it are assigned back to Value. The
            // field initializer creates _d before this constructor body runs, so AddTo can
            // register the subscription even though _d is declared further down.
            Grade = this.ToReactivePropertySlimAsSynchronized(v => v.Value).AddTo(_d);
        }

        /// <summary>
        /// Changes made through any member setter reach this property as well, because each one
        /// ends in InternalValue's setter, which raises the Value changed event that the
        /// synchronization listens for.
        /// </summary>
        public IReactiveProperty<Grade> Grade { get; }        

        /// <summary>
        /// Owns the subscription created in the constructor; disposing it stops the Grade property
        /// from following Value. Marked so data-contract serialization skips it.
        /// </summary>
        [IgnoreDataMember]
        readonly CompositeDisposable _d = new CompositeDisposable();
       
        /// <summary>
        /// Public entry of the dispose pattern; calling it more than once is harmless because
        /// Dispose(bool) checks disposedValue.
        /// </summary>
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
            Dispose(disposing: true);
            // Once managed cleanup has run, the finalizer has nothing left to do, so finalization
            // is suppressed for this instance.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by Dispose and the finalizer; the disposing flag tells whether other managed
        /// objects may still be touched.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only the explicit Dispose path releases _d; when called from the finalizer,
                // other managed objects may already have been finalized, so they are left alone.
                if (disposing)
                {
                    _d.Dispose();
                    /* リソースはここで破棄します */
                }

                // Set on both paths so that any later call finds the flag and does nothing.
                disposedValue = true;
            }
        }

        ~GradeBindingProxy()
        {
            // Runs only if Dispose was never called, and then does nothing except mark the
            // instance as disposed.
            Dispose(disposing: false);
        }

        /// <summary>
        /// Replaces the whole Grade at once. Because any member may differ, the setter announces
        /// every member property as well as InternalValue and Value.
        /// </summary>
        public Grade Value
        {
            set
            {
                // Assigning a value that the default comparer judges equal to the current one
                // returns here and raises no events at all.
                if (EqualityComparer<Grade>.Default.Equals(_Value, value))
                    return;

                // All changing events fire before _Value is replaced, so PropertyChanging handlers
                // still read the old member values.
                OnPropertyChanging(IdChangingEventArgs);
                OnPropertyChanging(UuidHexChangingEventArgs);
                OnPropertyChanging(NameChangingEventArgs);
                OnPropertyChanging(FunctionTagChangingEventArgs);
                OnPropertyChanging(FunctionPlaybackChangingEventArgs);
                OnPropertyChanging(FunctionRecordingChangingEventArgs);
                OnPropertyChanging(FunctionExportDaisyChangingEventArgs);
                OnPropertyChanging(FunctionVoiceSapiChangingEventArgs);
                OnPropertyChanging(FunctionVoiceWinrtChangingEventArgs);
                OnPropertyChanging(FunctionVoiceAzureChangingEventArgs);
                OnPropertyChanging(FunctionVoiceFinespeechChangingEventArgs);
                OnPropertyChanging(FunctionVoiceHitvoiceV3ChangingEventArgs);
                OnPropertyChanging(FunctionVoiceHitvoiceV4ChangingEventArgs);
                OnPropertyChanging(FunctionTranslationAzureChangingEventArgs);
                OnPropertyChanging(GenerateSerialCodeChangingEventArgs);
                OnPropertyChanging(MemoChangingEventArgs);
                OnPropertyChanging(IsDisabledChangingEventArgs);
                OnPropertyChanging(CreatedChangingEventArgs);
                OnPropertyChanging(UpdatedChangingEventArgs);

                // InternalValue and Value come last in both event groups, after the individual
                // members.
                OnPropertyChanging(InternalValueChangingEventArgs);
                OnPropertyChanging(ValueChangingEventArgs);


                // Stored between the two event groups, so every changed handler below reads the
                // new value for every member.
                _Value = value;


                // Every member is reported as changed even when only some of its fields differ.
                // For example, replacing a Grade that differs only in Memo still raises events for
                // Id, Name and all the others.
                OnPropertyChanged(IdChangedEventArgs);
                OnPropertyChanged(UuidHexChangedEventArgs);
                OnPropertyChanged(NameChangedEventArgs);
                OnPropertyChanged(FunctionTagChangedEventArgs);
                OnPropertyChanged(FunctionPlaybackChangedEventArgs);
                OnPropertyChanged(FunctionRecordingChangedEventArgs);
                OnPropertyChanged(FunctionExportDaisyChangedEventArgs);
                OnPropertyChanged(FunctionVoiceSapiChangedEventArgs);
                OnPropertyChanged(FunctionVoiceWinrtChangedEventArgs);
                OnPropertyChanged(FunctionVoiceAzureChangedEventArgs);
                OnPropertyChanged(FunctionVoiceFinespeechChangedEventArgs);
                OnPropertyChanged(FunctionVoiceHitvoiceV3ChangedEventArgs);
                OnPropertyChanged(FunctionVoiceHitvoiceV4ChangedEventArgs);
                OnPropertyChanged(FunctionTranslationAzureChangedEventArgs);
                OnPropertyChanged(GenerateSerialCodeChangedEventArgs);
                OnPropertyChanged(MemoChangedEventArgs);
                OnPropertyChanged(IsDisabledChangedEventArgs);
                OnPropertyChanged(CreatedChangedEventArgs);
                OnPropertyChanged(UpdatedChangedEventArgs);

                // Value changed is raised after all the member events, so the synchronized Grade
                // property receives the new value only after every member notification has gone
                // out.
                OnPropertyChanged(InternalValueChangedEventArgs);
                OnPropertyChanged(ValueChangedEventArgs);
            }

            get => _Value;
        }

        /// <summary>
        /// Private path used by the member setters. It swaps the whole Grade but announces only
        /// InternalValue and Value, because the calling setter raises the event for the one member
        /// it changed.
        /// </summary>
        Grade InternalValue
        {
            set
            {
                // Repeats the whole-value equality check, so assigning an equal Grade through this
                // path also stays silent.
                if (EqualityComparer<Grade>.Default.Equals(_Value, value))
                    return;

                OnPropertyChanging(InternalValueChangingEventArgs);
                OnPropertyChanging(ValueChangingEventArgs);

                _Value = value;

                OnPropertyChanged(InternalValueChangedEventArgs);
                OnPropertyChanged(ValueChangedEventArgs);
            }

            get => _Value;
        }

        /// <summary>
        /// Template for every member property below: compare the single field, raise that member's
        /// changing event, store a `with` copy through InternalValue, then raise its changed event.
        /// Trace for Id = 5 when Id is 3: IdChanging, InternalValueChanging, ValueChanging, store,
        /// InternalValueChanged, ValueChanged, IdChanged.
        /// </summary>
        public int Id
        {
            set
            {
                // Checking the single field first means an unchanged assignment raises no event,
                // not even for Value.
                if (EqualityComparer<int>.Default.Equals(InternalValue.Id, value))
                    return;

                OnPropertyChanging(IdChangingEventArgs);

                // The current Grade is not mutated. A copy with one field changed replaces it, so
                // references to the old Grade that were handed out earlier, such as one held by a
                // Grade subscriber, keep their old values.
                InternalValue = InternalValue with { Id = value };

                // Raised after InternalValue's setter has already announced Value, so Grade
                // subscribers see the new record before Id's own changed event arrives.
                OnPropertyChanged(IdChangedEventArgs);
            }
            get => InternalValue.Id;
        }

        public string UuidHex
        {
            set
            {
                // The default string comparer is ordinal and case-sensitive, so changing only the
                // letter case counts as a change, while assigning null over null is treated as
                // equal and raises nothing.
                if (EqualityComparer<string>.Default.Equals(InternalValue.UuidHex, value))
                    return;

                OnPropertyChanging(UuidHexChangingEventArgs);

                InternalValue = InternalValue with { UuidHex = value };

                OnPropertyChanged(UuidHexChangedEventArgs);
            }
            get => InternalValue.UuidHex;
        }

        public string Name
        {
            set
            {
                if (EqualityComparer<string>.Default.Equals(InternalValue.Name, value))
                    return;

                OnPropertyChanging(NameChangingEventArgs);

                InternalValue = InternalValue with { Name = value };

                OnPropertyChanged(NameChangedEventArgs);
            }
            get => InternalValue.Name;
        }

        public bool FunctionTag
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionTag, value))
                    return;

                OnPropertyChanging(FunctionTagChangingEventArgs);

                InternalValue = InternalValue with { FunctionTag = value };

                OnPropertyChanged(FunctionTagChangedEventArgs);
            }
            get => InternalValue.FunctionTag;
        }

        public bool FunctionPlayback
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionPlayback, value))
                    return;

                OnPropertyChanging(FunctionPlaybackChangingEventArgs);

                InternalValue = InternalValue with { FunctionPlayback = value };

                OnPropertyChanged(FunctionPlaybackChangedEventArgs);
            }
            get => InternalValue.FunctionPlayback;
        }

        public bool FunctionRecording
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionRecording, value))
                    return;

                OnPropertyChanging(FunctionRecordingChangingEventArgs);

                InternalValue = InternalValue with { FunctionRecording = value };

                OnPropertyChanged(FunctionRecordingChangedEventArgs);
            }
            get => InternalValue.FunctionRecording;
        }

        public bool FunctionExportDaisy
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionExportDaisy, value))
                    return;

                OnPropertyChanging(FunctionExportDaisyChangingEventArgs);

                InternalValue = InternalValue with { FunctionExportDaisy = value };

                OnPropertyChanged(FunctionExportDaisyChangedEventArgs);
            }
            get => InternalValue.FunctionExportDaisy;
        }

        public bool FunctionVoiceSapi
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionVoiceSapi, value))
                    return;

                OnPropertyChanging(FunctionVoiceSapiChangingEventArgs);

                InternalValue = InternalValue with { FunctionVoiceSapi = value };

                OnPropertyChanged(FunctionVoiceSapiChangedEventArgs);
            }
            get => InternalValue.FunctionVoiceSapi;
        }

        public bool FunctionVoiceWinrt
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionVoiceWinrt, value))
                    return;

                OnPropertyChanging(FunctionVoiceWinrtChangingEventArgs);

                InternalValue = InternalValue with { FunctionVoiceWinrt = value };

                OnPropertyChanged(FunctionVoiceWinrtChangedEventArgs);
            }
            get => InternalValue.FunctionVoiceWinrt;
        }

        public bool FunctionVoiceAzure
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionVoiceAzure, value))
                    return;

                OnPropertyChanging(FunctionVoiceAzureChangingEventArgs);

                InternalValue = InternalValue with { FunctionVoiceAzure = value };

                OnPropertyChanged(FunctionVoiceAzureChangedEventArgs);
            }
            get => InternalValue.FunctionVoiceAzure;
        }

        public bool FunctionVoiceFinespeech
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionVoiceFinespeech, value))
                    return;

                OnPropertyChanging(FunctionVoiceFinespeechChangingEventArgs);

                InternalValue = InternalValue with { FunctionVoiceFinespeech = value };

                OnPropertyChanged(FunctionVoiceFinespeechChangedEventArgs);
            }
            get => InternalValue.FunctionVoiceFinespeech;
        }

        /// <summary>
        /// This member is an int rather than a bool, so any differing number counts as a change,
        /// not just a flip between two states.
        /// </summary>
        public int FunctionVoiceHitvoiceV3
        {
            set
            {
                if (EqualityComparer<int>.Default.Equals(InternalValue.FunctionVoiceHitvoiceV3, value))
                    return;

                OnPropertyChanging(FunctionVoiceHitvoiceV3ChangingEventArgs);

                InternalValue = InternalValue with { FunctionVoiceHitvoiceV3 = value };

                OnPropertyChanged(FunctionVoiceHitvoiceV3ChangedEventArgs);
            }
            get => InternalValue.FunctionVoiceHitvoiceV3;
        }

        public int FunctionVoiceHitvoiceV4
        {
            set
            {
                if (EqualityComparer<int>.Default.Equals(InternalValue.FunctionVoiceHitvoiceV4, value))
                    return;

                OnPropertyChanging(FunctionVoiceHitvoiceV4ChangingEventArgs);

                InternalValue = InternalValue with { FunctionVoiceHitvoiceV4 = value };

                OnPropertyChanged(FunctionVoiceHitvoiceV4ChangedEventArgs);
            }
            get => InternalValue.FunctionVoiceHitvoiceV4;
        }

        public bool FunctionTranslationAzure
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.FunctionTranslationAzure, value))
                    return;

                OnPropertyChanging(FunctionTranslationAzureChangingEventArgs);

                InternalValue = InternalValue with { FunctionTranslationAzure = value };

                OnPropertyChanged(FunctionTranslationAzureChangedEventArgs);
            }
            get => InternalValue.FunctionTranslationAzure;
        }

        public bool GenerateSerialCode
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.GenerateSerialCode, value))
                    return;

                OnPropertyChanging(GenerateSerialCodeChangingEventArgs);

                InternalValue = InternalValue with { GenerateSerialCode = value };

                OnPropertyChanged(GenerateSerialCodeChangedEventArgs);
            }
            get => InternalValue.GenerateSerialCode;
        }

        public string Memo
        {
            set
            {
                if (EqualityComparer<string>.Default.Equals(InternalValue.Memo, value))
                    return;

                OnPropertyChanging(MemoChangingEventArgs);

                InternalValue = InternalValue with { Memo = value };

                OnPropertyChanged(MemoChangedEventArgs);
            }
            get => InternalValue.Memo;
        }

        public bool IsDisabled
        {
            set
            {
                if (EqualityComparer<bool>.Default.Equals(InternalValue.IsDisabled, value))
                    return;

                OnPropertyChanging(IsDisabledChangingEventArgs);

                InternalValue = InternalValue with { IsDisabled = value };

                OnPropertyChanged(IsDisabledChangedEventArgs);
            }
            get => InternalValue.IsDisabled;
        }

        /// <summary>
        /// Kept as a plain string and compared ordinally; nothing here parses or validates its
        /// format.
        /// </summary>
        public string Created
        {
            set
            {
                if (EqualityComparer<string>.Default.Equals(InternalValue.Created, value))
                    return;

                OnPropertyChanging(CreatedChangingEventArgs);

                InternalValue = InternalValue with { Created = value };

                OnPropertyChanged(CreatedChangedEventArgs);
            }
            get => InternalValue.Created;
        }

        public string Updated
        {
            set
            {
                if (EqualityComparer<string>.Default.Equals(InternalValue.Updated, value))
                    return;

                OnPropertyChanging(UpdatedChangingEventArgs);

                InternalValue = InternalValue with { Updated = value };

                OnPropertyChanged(UpdatedChangedEventArgs);
            }
            get => InternalValue.Updated;
        }

        /// <summary>
        /// Event arguments are created once per name and shared by every instance, so raising a
        /// notification allocates nothing. Each string must match the property it announces, or
        /// bindings to that property will not react.
        /// </summary>
        static readonly PropertyChangingEventArgs ValueChangingEventArgs = new PropertyChangingEventArgs("Value");
        static readonly PropertyChangedEventArgs ValueChangedEventArgs = new PropertyChangedEventArgs("Value");
        /// <summary>
        /// Names the private InternalValue property, so PropertyChanged listeners receive this name
        /// alongside Value on every member change.
        /// </summary>
        static readonly PropertyChangingEventArgs InternalValueChangingEventArgs = new PropertyChangingEventArgs("InternalValue");
        static readonly PropertyChangedEventArgs InternalValueChangedEventArgs = new PropertyChangedEventArgs("InternalValue");
        static readonly PropertyChangingEventArgs IdChangingEventArgs = new PropertyChangingEventArgs("Id");
        static readonly PropertyChangedEventArgs IdChangedEventArgs = new PropertyChangedEventArgs("Id");
        static readonly PropertyChangingEventArgs UuidHexChangingEventArgs = new PropertyChangingEventArgs("UuidHex");
        static readonly PropertyChangedEventArgs UuidHexChangedEventArgs = new PropertyChangedEventArgs("UuidHex");
        static readonly PropertyChangingEventArgs NameChangingEventArgs = new PropertyChangingEventArgs("Name");
        static readonly PropertyChangedEventArgs NameChangedEventArgs = new PropertyChangedEventArgs("Name");
        static readonly PropertyChangingEventArgs FunctionTagChangingEventArgs = new PropertyChangingEventArgs("FunctionTag");
        static readonly PropertyChangedEventArgs FunctionTagChangedEventArgs = new PropertyChangedEventArgs("FunctionTag");
        static readonly PropertyChangingEventArgs FunctionPlaybackChangingEventArgs = new PropertyChangingEventArgs("FunctionPlayback");
        static readonly PropertyChangedEventArgs FunctionPlaybackChangedEventArgs = new PropertyChangedEventArgs("FunctionPlayback");
        static readonly PropertyChangingEventArgs FunctionRecordingChangingEventArgs = new PropertyChangingEventArgs("FunctionRecording");
        static readonly PropertyChangedEventArgs FunctionRecordingChangedEventArgs = new PropertyChangedEventArgs("FunctionRecording");
        static readonly PropertyChangingEventArgs FunctionExportDaisyChangingEventArgs = new PropertyChangingEventArgs("FunctionExportDaisy");
        static readonly PropertyChangedEventArgs FunctionExportDaisyChangedEventArgs = new PropertyChangedEventArgs("FunctionExportDaisy");
        static readonly PropertyChangingEventArgs FunctionVoiceSapiChangingEventArgs = new PropertyChangingEventArgs("FunctionVoiceSapi");
        static readonly PropertyChangedEventArgs FunctionVoiceSapiChangedEventArgs = new PropertyChangedEventArgs("FunctionVoiceSapi");
        static readonly PropertyChangingEventArgs FunctionVoiceWinrtChangingEventArgs = new PropertyChangingEventArgs("FunctionVoiceWinrt");
        static readonly PropertyChangedEventArgs FunctionVoiceWinrtChangedEventArgs = new PropertyChangedEventArgs("FunctionVoiceWinrt");
        static readonly PropertyChangingEventArgs FunctionVoiceAzureChangingEventArgs = new PropertyChangingEventArgs("FunctionVoiceAzure");
        static readonly PropertyChangedEventArgs FunctionVoiceAzureChangedEventArgs = new PropertyChangedEventArgs("FunctionVoiceAzure");
        static readonly PropertyChangingEventArgs FunctionVoiceFinespeechChangingEventArgs = new PropertyChangingEventArgs("FunctionVoiceFinespeech");
        static readonly PropertyChangedEventArgs FunctionVoiceFinespeechChangedEventArgs = new PropertyChangedEventArgs("FunctionVoiceFinespeech");
        static readonly PropertyChangingEventArgs FunctionVoiceHitvoiceV3ChangingEventArgs = new PropertyChangingEventArgs("FunctionVoiceHitvoiceV3");
        static readonly PropertyChangedEventArgs FunctionVoiceHitvoiceV3ChangedEventArgs = new PropertyChangedEventArgs("FunctionVoiceHitvoiceV3");
        static readonly PropertyChangingEventArgs FunctionVoiceHitvoiceV4ChangingEventArgs = new PropertyChangingEventArgs("FunctionVoiceHitvoiceV4");
        static readonly PropertyChangedEventArgs FunctionVoiceHitvoiceV4ChangedEventArgs = new PropertyChangedEventArgs("FunctionVoiceHitvoiceV4");
        static readonly PropertyChangingEventArgs FunctionTranslationAzureChangingEventArgs = new PropertyChangingEventArgs("FunctionTranslationAzure");
        static readonly PropertyChangedEventArgs FunctionTranslationAzureChangedEventArgs = new PropertyChangedEventArgs("FunctionTranslationAzure");
        static readonly PropertyChangingEventArgs GenerateSerialCodeChangingEventArgs = new PropertyChangingEventArgs("GenerateSerialCode");
        static readonly PropertyChangedEventArgs GenerateSerialCodeChangedEventArgs = new PropertyChangedEventArgs("GenerateSerialCode");
        static readonly PropertyChangingEventArgs MemoChangingEventArgs = new PropertyChangingEventArgs("Memo");
        static readonly PropertyChangedEventArgs MemoChangedEventArgs = new PropertyChangedEventArgs("Memo");
        static readonly PropertyChangingEventArgs IsDisabledChangingEventArgs = new PropertyChangingEventArgs("IsDisabled");
        static readonly PropertyChangedEventArgs IsDisabledChangedEventArgs = new PropertyChangedEventArgs("IsDisabled");
        static readonly PropertyChangingEventArgs CreatedChangingEventArgs = new PropertyChangingEventArgs("Created");
        static readonly PropertyChangedEventArgs CreatedChangedEventArgs = new PropertyChangedEventArgs("Created");
        /// <summary>
        /// Last pair of the nineteen member names, the same set that the Value setter announces in
        /// both its changing and changed groups.
        /// </summary>
        static readonly PropertyChangingEventArgs UpdatedChangingEventArgs = new PropertyChangingEventArgs("Updated");
        static readonly PropertyChangedEventArgs UpdatedChangedEventArgs = new PropertyChangedEventArgs("Updated");
    }
}
