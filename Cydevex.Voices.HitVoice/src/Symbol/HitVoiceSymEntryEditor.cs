/*
 * Keeps an editable word, an optional narrator and a symbol string in step with two derived views:
 * a flat list of parsed symbol elements and that list cut into lines. Assigning Sym tokenizes the
 * text; if tokenizing reports errors the element list is emptied, otherwise the elements are
 * rebuilt and this editor subscribes to their events. Element events feed back in two ways: most
 * rebuild the text and assign Sym, which re-tokenizes and replaces every element, while mora
 * property changes and accent toggles write the text through SymOnly, keeping the current element
 * objects and only re-splitting lines. GetResult, GetKey and IsValidate fulfil the
 * IDataStoreItemEditor contract for the edited entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Cydevex.Extensions.Collections;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.DataStore;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;

namespace Cydevex.Voices.HitVoice.Symbol
{
    public sealed class HitVoiceSymEntryEditor : ObservableObject, IDataStoreItemEditor<HitVoiceSymEntry>
    {
        private string? _narrator;
        private string _word = "";
        private string _sym = "";
        /// <summary>
        /// Starts as an empty list so Errors is not null before the first tokenize.
        /// </summary>
        private IReadOnlyList<HitVoiceSymbolError> _errors = new List<HitVoiceSymbolError>();

        /// <summary>
        /// Tokenized elements of Sym in text order, empty whenever the current Sym has tokenize
        /// errors; joining every element's Text gives the symbol text that the handlers below write
        /// back.
        /// </summary>
        public ManualOnlyObservableList<IHitVoiceSymbolElement> Elements { get; } = new();
        /// <summary>
        /// Each entry covers a consecutive run of Elements ending just after an end-of-line
        /// element, or at the end of the list; rebuilt by InitializeLines after every change to
        /// Elements or to mora state.
        /// </summary>
        public ManualOnlyObservableList<HitVoiceSymLine> Lines { get; } = new();

        public HitVoiceSymEntryEditor() { }

        /// <summary>
        /// Errors is set through its property so its change is raised; when there are errors no
        /// elements are created, so Lines also ends up empty.
        /// </summary>
        public HitVoiceSymEntryEditor(string word, string sym)
        {
            _word = word;
            var (symbols, errors) = HitVoiceSymbolHelper.Tokenize(sym);
            _sym = sym;
            Errors = errors;
            IReadOnlyList<IHitVoiceSymbolElement> list = errors.Count == 0 ? symbols : Array.Empty<IHitVoiceSymbolElement>();
            InitializeElements(list);
        }

        public string Word { get => _word; set => SetProperty(ref _word, value); }

        /// <summary>
        /// Re-tokenizes and rebuilds Elements and Lines even when the value equals the current
        /// text, since only the notification inside SetProperty is skipped on equality; each
        /// rebuild replaces the element objects and unsubscribes the old ones.
        /// </summary>
        public string Sym
        {
            get => _sym;
            set
            {
                var (symbols, errors) = HitVoiceSymbolHelper.Tokenize(value);
                SetProperty(ref _sym, value);
                Errors = errors;
                if (errors.Count == 0)
                    InitializeElements(symbols);
                else
                    InitializeElements(Array.Empty<IHitVoiceSymbolElement>());
            }
        }

        public string Narrator { get => _narrator; set => SetProperty(ref _narrator, value); }

        /// <summary>
        /// Updates the text and raises the change under the name Sym without tokenizing, so the
        /// existing element objects, their subscriptions and Lines stay as they are; used where the
        /// elements already hold the new state.
        /// </summary>
        private string SymOnly
        {
            set => SetProperty(ref _sym, value, nameof(Sym));
        }

        public IReadOnlyList<HitVoiceSymbolError> Errors
        {
            get => _errors;
            private set => SetProperty(ref _errors, value);
        }

        /// <summary>
        /// Loads an entry by writing backing fields directly and raising a single PropertyChanged
        /// with an empty name, which INotifyPropertyChanged listeners treat as all properties
        /// changed; Elements and Lines are already rebuilt before that notification.
        /// </summary>
        public void UpdateAll(HitVoiceSymEntry self)
        {
            _word = self.Word;
            var (symbols, errors) = HitVoiceSymbolHelper.Tokenize(self.Sym);
            _sym = self.Sym;
            _errors = errors;
            IReadOnlyList<IHitVoiceSymbolElement> list = errors.Count == 0 ? symbols : Array.Empty<IHitVoiceSymbolElement>();
            InitializeElements(list);
            _narrator = self.Narrator;
            OnPropertyChanged(string.Empty);
        }

        public HitVoiceSymEntry GetResult() => new(Word, Sym, Narrator);

        /// <summary>
        /// The word alone is the key, so two entries with the same word and different symbols share
        /// a key.
        /// </summary>
        public object[] GetKey() => [Word];

        /// <summary>
        /// Needs a non-empty word and no errors from Validate on Sym; the Errors list from Tokenize
        /// is not consulted here.
        /// </summary>
        public bool IsValidate() => Word.IsNotNullOrEmpty()
                                    && HitVoiceSymbolHelper.Validate(Sym).IsEmpty();

        /// <summary>
        /// Detaches handlers from the current elements before clearing, iterating a copy taken by
        /// ToArray; both loops must handle the same element types and events, or removed elements
        /// stay subscribed or new ones never report back.
        /// </summary>
        private void InitializeElements(IEnumerable<IHitVoiceSymbolElement> elements)
        {
            foreach (var symbol in Elements.ToArray())
            {
                switch (symbol)
                {
                    case HitVoiceSymbolEol ss:
                        ss.DeleteRequested -= HitVoiceSymbolEolOnDeleteRequested;
                        ss.PropertyChanged -= HitVoiceSymbolEolOnPropertyChanged;
                        break;
                    case HitVoiceSymbolPhraseSplitter pp:
                        pp.DeleteRequested -= HitVoiceSymbolPhraseSplitterOnDeleteRequested;
                        pp.PropertyChanged -= HitVoiceSymbolPhraseSplitterOnPropertyChanged;
                        break;
                    case HitVoiceSymbolPhraseProperty ps:
                        ps.PropertyChanged -= HitVoiceSymbolPhrasePropertyOnPropertyChanged;
                        break;
                    case HitVoiceSymbolWordSplitter ws:
                        ws.DeleteRequested -= HitVoiceSymbolWordSplitterOnDeleteRequested;
                        ws.PropertyChanged -= HitVoiceSymbolWordSplitterOnPropertyChanged;
                        break;
                    case HitVoiceSymbolMora ms:
                        ms.AccentChangedRequested -= HitVoiceSymbolMoraOnAccentChangedRequested;
                        ms.DeleteRequested -= HitVoiceSymbolMoraOnDeleteRequested;
                        ms.PropertyChanged -= HitVoiceSymbolMoraOnPropertyChanged;
                        ms.AfterPhraseRequested -= HitVoiceSymbolMoraOnAfterPhraseRequested;
                        ms.AfterWordRequested -= HitVoiceSymbolMoraOnAfterWordRequested;
                        ms.PrevPhraseRequested -= HitVoiceSymbolMoraOnPrevPhraseRequested;
                        ms.PrevWordRequested -= HitVoiceSymbolMoraOnPrevWordRequested;
                        break;
                }
            }

            Elements.Clear();

            foreach (var symbol in elements)
            {
                switch (symbol)
                {
                    case HitVoiceSymbolEol ss:
                        ss.DeleteRequested += HitVoiceSymbolEolOnDeleteRequested;
                        ss.PropertyChanged += HitVoiceSymbolEolOnPropertyChanged;
                        break;
                    case HitVoiceSymbolPhraseSplitter pp:
                        pp.DeleteRequested += HitVoiceSymbolPhraseSplitterOnDeleteRequested;
                        pp.PropertyChanged += HitVoiceSymbolPhraseSplitterOnPropertyChanged;
                        break;
                    case HitVoiceSymbolPhraseProperty ps:
                        ps.PropertyChanged += HitVoiceSymbolPhrasePropertyOnPropertyChanged;
                        break;
                    case HitVoiceSymbolWordSplitter ws:
                        ws.DeleteRequested += HitVoiceSymbolWordSplitterOnDeleteRequested;
                        ws.PropertyChanged += HitVoiceSymbolWordSplitterOnPropertyChanged;
                        break;
                    case HitVoiceSymbolMora ms:
                        ms.AccentChangedRequested += HitVoiceSymbolMoraOnAccentChangedRequested;
                        ms.DeleteRequested += HitVoiceSymbolMoraOnDeleteRequested;
                        ms.PropertyChanged += HitVoiceSymbolMoraOnPropertyChanged;
                        ms.AfterPhraseRequested += HitVoiceSymbolMoraOnAfterPhraseRequested;
                        ms.AfterWordRequested += HitVoiceSymbolMoraOnAfterWordRequested;
                        ms.PrevPhraseRequested += HitVoiceSymbolMoraOnPrevPhraseRequested;
                        ms.PrevWordRequested += HitVoiceSymbolMoraOnPrevWordRequested;
                        break;
                }

                Elements.Add(symbol);
            }

            Elements.Refresh();

            InitializeLines();
        }

        /// <summary>
        /// Splits Elements after each end-of-line element, which stays in the line it ends.
        /// Example: [m, m, Eol, m] gives, at i = 3, the segment from 0 with count 3, then the
        /// remainder from 3 with count 1.
        /// </summary>
        private void InitializeLines()
        {
            Lines.Clear();

            var startIndex = 0;
            for (var i = 0; i < Elements.Count; i++)
            {
                if (i != 0 && Elements[i - 1] is HitVoiceSymbolEol)
                {
                    Lines.Add(new HitVoiceSymLine(new ReadOnlyListSegment<IHitVoiceSymbolElement>(Elements, startIndex, i - startIndex)));
                    startIndex = i;
                }
            }

            // The tail after the last break becomes the final line; an empty Elements yields no
            // lines, and a trailing Eol yields no empty last line, so [m, Eol] is one line of two.
            var hasRemain = Elements.Count - startIndex > 0;
            if (hasRemain)
            {
                Lines.Add(new HitVoiceSymLine(new ReadOnlyListSegment<IHitVoiceSymbolElement>(Elements, startIndex, Elements.Count - startIndex)));
            }

            Lines.Refresh();
        }

        private void HitVoiceSymbolEolOnDeleteRequested(object? sender, EventArgs e)
        {
            if (sender is IHitVoiceSymbolElement ss)
            {
                DeleteElement(ss);
            }
        }

        private void HitVoiceSymbolPhraseSplitterOnDeleteRequested(object? sender, EventArgs e)
        {
            if (sender is IHitVoiceSymbolElement ss)
            {
                DeleteElement(ss);
            }
        }

        private void HitVoiceSymbolWordSplitterOnDeleteRequested(object? sender, EventArgs e)
        {
            if (sender is IHitVoiceSymbolElement ss)
            {
                DeleteElement(ss);
            }
        }

        /// <summary>
        /// Works in place on the existing mora objects: toggles the sender's accent within its word
        /// range, clears the others there, recomputes High flags, then writes the text through
        /// SymOnly so the elements are not recreated.
        /// </summary>
        private void HitVoiceSymbolMoraOnAccentChangedRequested(object? sender, EventArgs e)
        {
            if (sender is HitVoiceSymbolMora ss)
            {
                var list = GetAccentRange(ss, Elements);
                ToggleAccentInRange(ss, list);
                SetPositionInRange(list);
                SymOnly = Elements.Select(x => x.Text).JoinString();
                InitializeLines();
            }
        }

        private void HitVoiceSymbolMoraOnDeleteRequested(object? sender, EventArgs e)
        {
            if (sender is IHitVoiceSymbolElement ss)
            {
                DeleteElement(ss);
            }
        }

        /// <summary>
        /// Non-mora element edits go through Sym, so the joined text is re-tokenized and every
        /// element is recreated and resubscribed.
        /// </summary>
        private void HitVoiceSymbolEolOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Sym = Elements.Select(x => x.Text).JoinString();
        }
        private void HitVoiceSymbolPhraseSplitterOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Sym = Elements.Select(x => x.Text).JoinString();
        }
        private void HitVoiceSymbolPhrasePropertyOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Sym = Elements.Select(x => x.Text).JoinString();
        }
        private void HitVoiceSymbolWordSplitterOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Sym = Elements.Select(x => x.Text).JoinString();
        }
        /// <summary>
        /// Mora edits keep the element objects alive; only the text and the line split are
        /// refreshed.
        /// </summary>
        private void HitVoiceSymbolMoraOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SymOnly = Elements.Select(x => x.Text).JoinString();
            InitializeLines();
        }

        /// <summary>
        /// Appends "|" to the sender's text in the joined string and assigns Sym, so the new
        /// splitter exists only after re-tokenizing; the three handlers below do the same with "/"
        /// or as a prefix.
        /// </summary>
        private void HitVoiceSymbolMoraOnAfterPhraseRequested(object? sender, EventArgs e)
        {
            if (sender is HitVoiceSymbolMora mora)
                Sym = Elements.Select(a => a == mora ? a.Text + "|" : a.Text).JoinString();
        }
        private void HitVoiceSymbolMoraOnAfterWordRequested(object? sender, EventArgs e)
        {
            if (sender is HitVoiceSymbolMora mora)
                Sym = Elements.Select(a => a == mora ? a.Text + "/" : a.Text).JoinString();
        }
        private void HitVoiceSymbolMoraOnPrevPhraseRequested(object? sender, EventArgs e)
        {
            if (sender is HitVoiceSymbolMora mora)
                Sym = Elements.Select(a => a == mora ? "|" + a.Text : a.Text).JoinString();
        }
        private void HitVoiceSymbolMoraOnPrevWordRequested(object? sender, EventArgs e)
        {
            if (sender is HitVoiceSymbolMora mora)
                Sym = Elements.Select(a => a == mora ? "/" + a.Text : a.Text).JoinString();
        }

        /// <summary>
        /// Builds a new array without the element, then takes the item now at the same index, or
        /// the one before it when the last element was removed, and fixes accents and High flags in
        /// that item's range before assigning Sym from the reduced array. If the element is not
        /// found, the list is unchanged but Sym is still reassigned and rebuilt.
        /// </summary>
        private void DeleteElement(IHitVoiceSymbolElement element)
        {
            var index = Elements.IndexOf(element);
            var elements = GetRemoveElements(Elements, index);

            if (elements.Count > 0)
            {
                // Example: deleting index 2 of [a, b, W, c] leaves [a, b, c], and item is c, the
                // element that followed the removed one.
                var item = elements.ElementAtOrDefault(index) ?? elements.ElementAtOrDefault(index - 1);
                if (item is not null)
                {
                    var range = GetAccentRange(item, elements);
                    FicAccent(range);
                    SetPositionInRange(range);
                }
            }

            Sym = elements.Select(x => x.Text).JoinString();

            IReadOnlyList<IHitVoiceSymbolElement> GetRemoveElements(IReadOnlyList<IHitVoiceSymbolElement> elements, int index)
            {
                if (index < 0)
                    return elements;

                // A phrase splitter and a phrase property directly after it are removed together.
                if (element is HitVoiceSymbolPhraseSplitter)
                {
                    var ps = elements.ElementAtOrDefault(index + 1);
                    if (ps is HitVoiceSymbolPhraseProperty ss)
                    {
                        return [.. elements.Where(x => x != element).Where(x => x != ss)];
                    }
                }

                return [.. elements.Where(x => x != element)];
            }
        }

        /// <summary>
        /// Finds the index of the element in the given list, then scans Elements both ways for the
        /// nearest word splitter, phrase splitter or end-of-line and keeps only the moras between
        /// them. Example: [P, m1, m2, W, m4, m5, Eol] with element m4 at 4 gives start 3, end 6, so
        /// the result is m4 and m5.
        /// </summary>
        private HitVoiceSymbolMora[] GetAccentRange(IHitVoiceSymbolElement element, IReadOnlyList<IHitVoiceSymbolElement> elements)
        {
            var index = elements.IndexOf(element);
            // An element not in the list gives an empty range, which the later steps simply skip.
            if (index == -1)
                return [];

            var startIndex = FindLastPreviousWordSplitter(index);
            var endIndex = FindFirstAfterWordSplitter(index);

            return Enumerable.Range(startIndex, endIndex - startIndex + 1)
                .Select(i => Elements[i])
                .OfType<HitVoiceSymbolMora>()
                .ToArray();

            int FindLastPreviousWordSplitter(int start)
            {
                for (var i = start - 1; i >= 0; i--)
                {
                    if (Elements[i] is HitVoiceSymbolWordSplitter _)
                        return i;
                    else if (Elements[i] is HitVoiceSymbolPhraseSplitter _)
                        return i;
                    else if (Elements[i] is HitVoiceSymbolEol _)
                        return i;
                }
                // With no boundary before, the range starts at the head of the list.
                return 0;
            }

            int FindFirstAfterWordSplitter(int start)
            {
                for (var i = start + 1; i < Elements.Count; i++)
                {
                    if (Elements[i] is HitVoiceSymbolWordSplitter _)
                        return i;
                    else if (Elements[i] is HitVoiceSymbolPhraseSplitter _)
                        return i;
                    else if (Elements[i] is HitVoiceSymbolEol _)
                        return i;
                }
                // With no boundary after, the range runs to the last element.
                return Elements.Count - 1;
            }
        }

        /// <summary>
        /// Leaves at most one accent in the range. Example: moras a, b, c with b accented; toggling
        /// c clears b and sets c, and toggling c again leaves no accent.
        /// </summary>
        private void ToggleAccentInRange(HitVoiceSymbolMora keep, HitVoiceSymbolMora[] list)
        {
            foreach (var ms in list)
            {
                if (ms == keep)
                {
                    ms.HasAccent = !ms.HasAccent;
                }
                else
                {
                    ms.HasAccent = false;
                }
            }
        }

        /// <summary>
        /// Derives High from the first accented mora. With no accent, every mora but the first is
        /// high; accent on the first means only the first is high; accent at index k &gt; 0 makes
        /// indexes 1 to k high. Example: four moras accented at 2 give F, T, T, F.
        /// </summary>
        private void SetPositionInRange(HitVoiceSymbolMora[] list)
        {
            var index = Array.FindIndex(list, x => x.HasAccent);

            for (var i = 0; i < list.Length; i++)
            {
                if (index < 0)
                {
                    list[i].High = i != 0;
                }
                else if (index == 0)
                {
                    list[i].High = i == 0;
                }
                else
                {
                    list[i].High = i >= 1 && i <= index;
                }
            }
        }

        /// <summary>
        /// Keeps only the first accented mora in the range and clears any later ones. Example:
        /// flags F, T, F, T become F, T, F, F. Needed when a deletion merges two ranges that each
        /// had an accent.
        /// </summary>
        private void FicAccent(HitVoiceSymbolMora[] accent)
        {
            var selected = true;

            foreach (var ms in accent)
            {
                if (ms.HasAccent)
                {
                    ms.HasAccent = selected;
                    selected = false;
                }
            }
        }
    }
}
