/*
 * Turns a parsed chapter document into a stream of text, line breaks, block ends and anchor
 * positions by answering a tree walker's enter and leave calls for each node. OnEnter splits nodes
 * into elements and other nodes, and sends each element to a per-tag handler chosen by its
 * lowercased tag name. Most handlers record the element's id through the state and return the
 * children; a few skip their content or filter it. OnLeave runs the matching per-tag leave handler
 * after that content, and only block-level tags write a block end there. The class keeps no fields
 * of its own, so every write goes to the one state object passed into both calls, and output order
 * follows the walker's visiting order.
 */
using AngleSharp.Dom;
using Cydevex.Extensions.TreeWalker;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.EPUB2.Content
{
    /// <summary>
    /// Walker action for older chapter markup. On enter it records the element's id as an anchor
    /// and returns the children to visit next. On leave, block-level elements end the current
    /// block. The walker and the state do the actual writing and traversal.
    /// </summary>
    public sealed class Epub2LegacyHtmlContentWalkerAction : IWalkerAction<INode, Epub2ContentWalkerState>
    {
        #region Methods -

        /// <summary>
        /// Returns the nodes to descend into. An empty sequence stops descent below the target,
        /// which is how text and other leaf nodes end a branch.
        /// </summary>
        public IEnumerable<INode> OnEnter(INode target, Epub2ContentWalkerState state)
        {
            // The type test picks the dispatch path: elements go to the per-tag switch, while
            // text, comments and any other node kind go to OnEnterNode, where only text produces
            // output.
            if (target is IElement element)
                return
                    OnEnterElement(
                        element
                        , state
                    );
            else
                return
                    OnEnterNode(
                        target
                        , state
                    );
        }

        /// <summary>
        /// Runs after all children returned by OnEnter have been visited, so a block end written
        /// here follows the element's whole content.
        /// </summary>
        public void OnLeave(INode target, Epub2ContentWalkerState state)
        {
            // Leaving mirrors entering: an element reaches the per-tag leave switch, and any other
            // node reaches a handler that writes nothing, so a text node's output is complete once
            // OnTextNode has run.
            if (target is IElement element)
                OnLeaveElement(
                    element,
                    state
                );
            else
                OnLeaveDefaultNode(
                    target
                    , state
                );
        }

        /// <summary>
        /// Each case returns whatever its handler returns, so the sequence given back to the walker
        /// decides which part of the subtree is visited at all; an empty sequence here hides the
        /// element's whole content from the output.
        /// </summary>
        private IEnumerable<INode> OnEnterElement(IElement element, Epub2ContentWalkerState state)
        {
            // Tag names are lowercased before matching, so upper-case or mixed-case tags in the
            // source reach the same handlers as lower-case ones.
            switch (element.LocalName.ToLower())
            {
                case "a": return OnA(element, state);
                case "abbr": return OnAbbr(element, state);
                case "acronym": return OnAcronym(element, state);
                case "address": return OnAddress(element, state);
                case "applet": return OnApplet(element, state);
                case "area": return OnArea(element, state);
                case "b": return OnB(element, state);
                case "base": return OnBase(element, state);
                case "basefont": return OnBasefont(element, state);
                case "bdo": return OnBdo(element, state);
                case "big": return OnBig(element, state);
                case "blockquote": return OnBlockquote(element, state);
                case "body": return OnBody(element, state);
                // br and hr are the only cases here whose enter handlers write output of their
                // own; every other element case writes at most an anchor on enter.
                case "br": return OnBr(element, state);
                case "button": return OnButton(element, state);
                case "caption": return OnCaption(element, state);
                case "center": return OnCenter(element, state);
                case "cite": return OnCite(element, state);
                case "code": return OnCode(element, state);
                case "col": return OnCol(element, state);
                case "colgroup": return OnColgroup(element, state);
                case "dd": return OnDd(element, state);
                case "del": return OnDel(element, state);
                case "dfn": return OnDfn(element, state);
                case "dir": return OnDir(element, state);
                case "div": return OnDiv(element, state);
                case "dl": return OnDl(element, state);
                case "dt": return OnDt(element, state);
                case "em": return OnEm(element, state);
                case "fieldset": return OnFieldset(element, state);
                case "font": return OnFont(element, state);
                case "form": return OnForm(element, state);
                case "frame": return OnFrame(element, state);
                case "frameset": return OnFrameset(element, state);
                case "h1": return OnH1(element, state);
                case "h2": return OnH2(element, state);
                case "h3": return OnH3(element, state);
                case "h4": return OnH4(element, state);
                case "h5": return OnH5(element, state);
                case "h6": return OnH6(element, state);
                // head, script and style are the only cases whose handlers return no children, so
                // no text beneath them ever reaches the output.
                case "head": return OnHead(element, state);
                case "hr": return OnHr(element, state);
                case "html": return OnHtml(element, state);
                case "i": return OnI(element, state);
                case "iframe": return OnIframe(element, state);
                case "img": return OnImg(element, state);
                case "input": return OnInput(element, state);
                case "ins": return OnIns(element, state);
                case "isindex": return OnIsindex(element, state);
                case "kbd": return OnKbd(element, state);
                case "label": return OnLabel(element, state);
                case "legend": return OnLegend(element, state);
                case "li": return OnLi(element, state);
                case "link": return OnLink(element, state);
                case "map": return OnMap(element, state);
                case "menu": return OnMenu(element, state);
                case "meta": return OnMeta(element, state);
                case "noframes": return OnNoframes(element, state);
                case "noscript": return OnNoscript(element, state);
                case "object": return OnObject(element, state);
                case "ol": return OnOl(element, state);
                case "optgroup": return OnOptgroup(element, state);
                case "option": return OnOption(element, state);
                case "p": return OnP(element, state);
                case "param": return OnParam(element, state);
                case "pre": return OnPre(element, state);
                case "q": return OnQ(element, state);
                case "s": return OnS(element, state);
                case "rb": return OnRb(element, state);
                case "rbc": return OnRbc(element, state);
                case "rp": return OnRp(element, state);
                case "rt": return OnRt(element, state);
                case "rtc": return OnRtc(element, state);
                // ruby is the only case whose returned children depend on the state, through its
                // RubyMode setting.
                case "ruby": return OnRuby(element, state);
                case "samp": return OnSamp(element, state);
                case "script": return OnScript(element, state);
                case "select": return OnSelect(element, state);
                case "small": return OnSmall(element, state);
                case "span": return OnSpan(element, state);
                case "strike": return OnStrike(element, state);
                case "strong": return OnStrong(element, state);
                case "style": return OnStyle(element, state);
                case "sub": return OnSub(element, state);
                case "sup": return OnSup(element, state);
                case "table": return OnTable(element, state);
                case "tbody": return OnTbody(element, state);
                case "td": return OnTd(element, state);
                case "textarea": return OnTextarea(element, state);
                case "tfoot": return OnTfoot(element, state);
                case "th": return OnTh(element, state);
                case "thead": return OnThead(element, state);
                case "title": return OnTitle(element, state);
                case "tr": return OnTr(element, state);
                case "tt": return OnTt(element, state);
                case "u": return OnU(element, state);
                case "ul": return OnUl(element, state);
                case "var": return OnVar(element, state);
                // An unrecognised tag is still descended into, so its text is kept. Its id is not
                // recorded as an anchor.
                default: return OnDefaultElement(element, state);
            }
        }

        /// <summary>
        /// A comment between two paragraphs goes down the non-text branch, so it writes nothing and
        /// neither splits nor joins the blocks around it.
        /// </summary>
        private IEnumerable<INode> OnEnterNode(INode node, Epub2ContentWalkerState state)
        {
            // Only text nodes produce output. Every other non-element node is skipped, along with
            // anything beneath it.
            if (node is IText text)
                return OnTextNode(text, state);
            else
                return OnDefaultNode(node, state);
        }

        private void OnLeaveElement(IElement element, Epub2ContentWalkerState state)
        {
            // Uses the same lowercasing as OnEnterElement. Each tag must map to the same case in
            // both switches, or enter and leave handling would drift apart.
            switch (element.LocalName.ToLower())
            {
                case "a": OnLeaveA(element, state); return;
                case "abbr": OnLeaveAbbr(element, state); return;
                case "acronym": OnLeaveAcronym(element, state); return;
                case "address": OnLeaveAddress(element, state); return;
                case "applet": OnLeaveApplet(element, state); return;
                case "area": OnLeaveArea(element, state); return;
                // Inline tags such as b map to empty leave handlers, so a paragraph containing one
                // bold word is written as one run of text, with no break before or after the bold
                // word.
                case "b": OnLeaveB(element, state); return;
                case "base": OnLeaveBase(element, state); return;
                case "basefont": OnLeaveBasefont(element, state); return;
                case "bdo": OnLeaveBdo(element, state); return;
                case "big": OnLeaveBig(element, state); return;
                case "blockquote": OnLeaveBlockquote(element, state); return;
                case "body": OnLeaveBody(element, state); return;
                case "br": OnLeaveBr(element, state); return;
                case "button": OnLeaveButton(element, state); return;
                case "caption": OnLeaveCaption(element, state); return;
                case "center": OnLeaveCenter(element, state); return;
                case "cite": OnLeaveCite(element, state); return;
                case "code": OnLeaveCode(element, state); return;
                case "col": OnLeaveCol(element, state); return;
                case "colgroup": OnLeaveColgroup(element, state); return;
                case "dd": OnLeaveDd(element, state); return;
                case "del": OnLeaveDel(element, state); return;
                case "dfn": OnLeaveDfn(element, state); return;
                case "dir": OnLeaveDir(element, state); return;
                // div, p, li and the other block tags map to handlers that call WriteBlockEnd;
                // moving a tag out of that set would let its text run on into whatever follows.
                case "div": OnLeaveDiv(element, state); return;
                case "dl": OnLeaveDl(element, state); return;
                case "dt": OnLeaveDt(element, state); return;
                case "em": OnLeaveEm(element, state); return;
                case "fieldset": OnLeaveFieldset(element, state); return;
                case "font": OnLeaveFont(element, state); return;
                case "form": OnLeaveForm(element, state); return;
                case "frame": OnLeaveFrame(element, state); return;
                case "frameset": OnLeaveFrameset(element, state); return;
                case "h1": OnLeaveH1(element, state); return;
                case "h2": OnLeaveH2(element, state); return;
                case "h3": OnLeaveH3(element, state); return;
                case "h4": OnLeaveH4(element, state); return;
                case "h5": OnLeaveH5(element, state); return;
                case "h6": OnLeaveH6(element, state); return;
                case "head": OnLeaveHead(element, state); return;
                case "hr": OnLeaveHr(element, state); return;
                case "html": OnLeaveHtml(element, state); return;
                case "i": OnLeaveI(element, state); return;
                case "iframe": OnLeaveIframe(element, state); return;
                case "img": OnLeaveImg(element, state); return;
                case "input": OnLeaveInput(element, state); return;
                case "ins": OnLeaveIns(element, state); return;
                case "isindex": OnLeaveIsindex(element, state); return;
                case "kbd": OnLeaveKbd(element, state); return;
                case "label": OnLeaveLabel(element, state); return;
                case "legend": OnLeaveLegend(element, state); return;
                case "li": OnLeaveLi(element, state); return;
                case "link": OnLeaveLink(element, state); return;
                case "map": OnLeaveMap(element, state); return;
                case "menu": OnLeaveMenu(element, state); return;
                case "meta": OnLeaveMeta(element, state); return;
                case "noframes": OnLeaveNoframes(element, state); return;
                case "noscript": OnLeaveNoscript(element, state); return;
                case "object": OnLeaveObject(element, state); return;
                case "ol": OnLeaveOl(element, state); return;
                case "optgroup": OnLeaveOptgroup(element, state); return;
                case "option": OnLeaveOption(element, state); return;
                case "p": OnLeaveP(element, state); return;
                case "param": OnLeaveParam(element, state); return;
                case "pre": OnLeavePre(element, state); return;
                case "q": OnLeaveQ(element, state); return;
                case "s": OnLeaveS(element, state); return;
                case "rb": OnLeaveRb(element, state); return;
                case "rbc": OnLeaveRbc(element, state); return;
                case "rp": OnLeaveRp(element, state); return;
                case "rt": OnLeaveRt(element, state); return;
                case "rtc": OnLeaveRtc(element, state); return;
                case "ruby": OnLeaveRuby(element, state); return;
                case "samp": OnLeaveSamp(element, state); return;
                case "script": OnLeaveScript(element, state); return;
                case "select": OnLeaveSelect(element, state); return;
                case "small": OnLeaveSmall(element, state); return;
                case "span": OnLeaveSpan(element, state); return;
                case "strike": OnLeaveStrike(element, state); return;
                case "strong": OnLeaveStrong(element, state); return;
                case "style": OnLeaveStyle(element, state); return;
                case "sub": OnLeaveSub(element, state); return;
                case "sup": OnLeaveSup(element, state); return;
                case "table": OnLeaveTable(element, state); return;
                case "tbody": OnLeaveTbody(element, state); return;
                case "td": OnLeaveTd(element, state); return;
                case "textarea": OnLeaveTextarea(element, state); return;
                case "tfoot": OnLeaveTfoot(element, state); return;
                case "th": OnLeaveTh(element, state); return;
                case "thead": OnLeaveThead(element, state); return;
                case "title": OnLeaveTitle(element, state); return;
                case "tr": OnLeaveTr(element, state); return;
                case "tt": OnLeaveTt(element, state); return;
                case "u": OnLeaveU(element, state); return;
                case "ul": OnLeaveUl(element, state); return;
                case "var": OnLeaveVar(element, state); return;
                // An unrecognised tag ends no block, so its content runs on into the surrounding
                // text.
                default: OnLeaveDefaultElement(element, state); return;
            }
        }

        /// <summary>
        /// Visits the children without recording an anchor and without writing anything of its own.
        /// </summary>
        private IEnumerable<INode> OnDefaultElement(IElement element, Epub2ContentWalkerState state)
        {
            // Because the children are returned unchanged, a tag that is missing from the switch,
            // such as section, adds nothing of its own, and block tags inside it still end their
            // own blocks.
            return element.ChildNodes;
        }

        private IEnumerable<INode> OnTextNode(IText text, Epub2ContentWalkerState state)
        {
            // Text is written as soon as it is met. A text node has no children, so the empty
            // result ends this branch.
            state.WriteTextNode(text);
            return [];
        }

        /// <summary>
        /// Comments and other non-text, non-element nodes write nothing and are not descended into.
        /// </summary>
        private IEnumerable<INode> OnDefaultNode(INode node, Epub2ContentWalkerState state)
        {
            return [];
        }

        /// <summary>
        /// OnA and most of the element handlers below share the same two steps, record the id if
        /// there is one and return every child, and differ only in which leave handler follows.
        /// </summary>
        private IEnumerable<INode> OnA(IElement element, Epub2ContentWalkerState state)
        {
            // The anchor is recorded before any child is visited. This lets an anchor point at the
            // position where the element's content begins. Elements without an id attribute record
            // nothing.
            string id = element.Id;
            // Only a null id is skipped; any other value goes to NewId, and what NewId does with
            // an id it has already seen is up to the state.
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Only child nodes are walked and no attribute but the id is read, so an abbr's title
        /// attribute never reaches the output.
        /// </summary>
        private IEnumerable<INode> OnAbbr(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Handled exactly like abbr: the acronym's leave handler writes nothing, so its text stays
        /// in the sentence around it.
        /// </summary>
        private IEnumerable<INode> OnAcronym(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// An address records its anchor here; the block end comes from OnLeaveAddress once all its
        /// lines have been written.
        /// </summary>
        private IEnumerable<INode> OnAddress(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// All children of an applet are walked, so fallback text placed inside it is written
        /// inline, while param children go to OnParam and add nothing but a possible anchor.
        /// </summary>
        private IEnumerable<INode> OnApplet(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// area is a void element and has no children, so in practice this handler only records an
        /// anchor at the current output position.
        /// </summary>
        private IEnumerable<INode> OnArea(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Styling tags such as b keep their text but lose the styling, because neither this
        /// handler nor OnLeaveB writes any marker.
        /// </summary>
        private IEnumerable<INode> OnB(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// When base sits inside head this handler is never reached, because OnHead returns no
        /// children; it runs only for a base placed elsewhere.
        /// </summary>
        private IEnumerable<INode> OnBase(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// basefont is treated as a plain inline container: anchor, then children, with no output
        /// of its own.
        /// </summary>
        private IEnumerable<INode> OnBasefont(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// The dir attribute of bdo is not read, so its text is written exactly as the text nodes
        /// hold it.
        /// </summary>
        private IEnumerable<INode> OnBdo(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// big only changes size when rendered; here its text passes through unchanged, the same as
        /// small.
        /// </summary>
        private IEnumerable<INode> OnBig(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A blockquote ends one block after its whole content, so a quotation holding two
        /// paragraphs yields the two paragraphs' block ends followed by the quote's own.
        /// </summary>
        private IEnumerable<INode> OnBlockquote(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Returning the children of body is what lets the chapter text be reached; an id on body
        /// is recorded before any of the body's text is written.
        /// </summary>
        private IEnumerable<INode> OnBody(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Trace for text, a br and more text inside one paragraph: the first text, any anchor, one
        /// break, then the second text, with no block end between them.
        /// </summary>
        private IEnumerable<INode> OnBr(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);

            // The break is written after the anchor, so an id on a line break marks the position
            // just before the break.
            state.WriteBreak();
            // A line break normally has no children, so descending into its children adds nothing
            // in the usual case.
            return element.ChildNodes;
        }

        /// <summary>
        /// A button's label text is walked as inline text, and nothing marks it as a control in the
        /// output.
        /// </summary>
        private IEnumerable<INode> OnButton(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A caption's leave handler writes no block end, so in a table with a caption and one
        /// cell, no block end falls between the caption text and the cell text; the first one comes
        /// from leaving that cell.
        /// </summary>
        private IEnumerable<INode> OnCaption(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// center is treated as a block: its content is walked here and OnLeaveCenter ends the
        /// block, while the centring itself is dropped.
        /// </summary>
        private IEnumerable<INode> OnCenter(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// cite is inline; its text is written in place, with no marker around it.
        /// </summary>
        private IEnumerable<INode> OnCite(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Inline code is written like normal text; pre ends a block but code does not, so a code
        /// span stays within its sentence.
        /// </summary>
        private IEnumerable<INode> OnCode(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// col has no children, so this only records an anchor, and leaving it writes nothing.
        /// </summary>
        private IEnumerable<INode> OnCol(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// colgroup holds only col elements in parsed tables, so nothing is written here beyond
        /// possible anchors, and no block end follows.
        /// </summary>
        private IEnumerable<INode> OnColgroup(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A dd records its anchor, walks its description, and ends its own block on leave.
        /// </summary>
        private IEnumerable<INode> OnDd(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Deleted text is kept: del is walked like any inline container, so its text sits in the
        /// output next to any ins text.
        /// </summary>
        private IEnumerable<INode> OnDel(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// dfn is inline; the defined term is written with no marker.
        /// </summary>
        private IEnumerable<INode> OnDfn(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// dir is handled like ul: no bullets are written, and a block end follows on leave.
        /// </summary>
        private IEnumerable<INode> OnDir(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A div ends a block on leave even when its children already did; a div holding one p
        /// writes the p's text, the p's block end, then the div's block end.
        /// </summary>
        private IEnumerable<INode> OnDiv(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A dl records its anchor and walks its dt and dd children, whose leave handlers each end
        /// a block.
        /// </summary>
        private IEnumerable<INode> OnDl(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Trace for a dl holding one dt and one dd: term text, block end, description text, block
        /// end, then the list's block end.
        /// </summary>
        private IEnumerable<INode> OnDt(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// em is inline; emphasis is dropped and its text is kept.
        /// </summary>
        private IEnumerable<INode> OnEm(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// fieldset ends a block on leave but its legend does not, so legend text runs into the
        /// text after it unless a block tag lies between them.
        /// </summary>
        private IEnumerable<INode> OnFieldset(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// font attributes such as face and size are never read; only the id is.
        /// </summary>
        private IEnumerable<INode> OnFont(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A form's controls are walked in order, and the form ends one block on leave.
        /// </summary>
        private IEnumerable<INode> OnForm(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// frame has no children, so only its id can take effect here; nothing in this code reads
        /// its src attribute.
        /// </summary>
        private IEnumerable<INode> OnFrame(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A frameset's children are walked in order; among them only noframes writes a block end.
        /// </summary>
        private IEnumerable<INode> OnFrameset(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Headings write no marker of their level: h1 to h6 are handled like p, each recording its
        /// anchor and ending one block on leave.
        /// </summary>
        private IEnumerable<INode> OnH1(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Same as h1: anchor, children, block end on leave.
        /// </summary>
        private IEnumerable<INode> OnH2(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Same as h1: anchor, children, block end on leave.
        /// </summary>
        private IEnumerable<INode> OnH3(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Same as h1: anchor, children, block end on leave.
        /// </summary>
        private IEnumerable<INode> OnH4(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Same as h1: anchor, children, block end on leave.
        /// </summary>
        private IEnumerable<INode> OnH5(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Same as h1: anchor, children, block end on leave.
        /// </summary>
        private IEnumerable<INode> OnH6(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Returning nothing skips title, meta, link, style and script inside head, so no head text
        /// reaches the output, though an id on head itself is still recorded.
        /// </summary>
        private IEnumerable<INode> OnHead(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return [];
        }

        /// <summary>
        /// Trace for a paragraph, a rule and another paragraph: first text, block end, break,
        /// second text, block end.
        /// </summary>
        private IEnumerable<INode> OnHr(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            // Like a line break, a rule writes a single break on enter. Its leave handler writes
            // nothing, so no block end follows it.
            state.WriteBreak();
            return element.ChildNodes;
        }

        /// <summary>
        /// For an html element, the head child is skipped by OnHead and the body child is walked in
        /// full.
        /// </summary>
        private IEnumerable<INode> OnHtml(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// i is inline; italics are dropped and the text is kept.
        /// </summary>
        private IEnumerable<INode> OnI(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// The src attribute is not read, so only the child nodes of an iframe, if any, can produce
        /// text.
        /// </summary>
        private IEnumerable<INode> OnIframe(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// img has no children and its alt attribute is not read, so an image adds at most an
        /// anchor.
        /// </summary>
        private IEnumerable<INode> OnImg(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// input has no children and its value attribute is not read, so it writes nothing beyond a
        /// possible anchor.
        /// </summary>
        private IEnumerable<INode> OnInput(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Inserted text is walked like any inline text.
        /// </summary>
        private IEnumerable<INode> OnIns(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// isindex ends a block on leave even though its enter writes nothing, so it separates the
        /// text before and after it.
        /// </summary>
        private IEnumerable<INode> OnIsindex(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// kbd is inline; its text is written as is.
        /// </summary>
        private IEnumerable<INode> OnKbd(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A label's text is walked inline; the control it names is not looked up.
        /// </summary>
        private IEnumerable<INode> OnLabel(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A legend records its anchor and walks its text; OnLeaveLegend writes no block end.
        /// </summary>
        private IEnumerable<INode> OnLegend(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// List items write no bullet or number; each item's text is followed by a block end from
        /// OnLeaveLi.
        /// </summary>
        private IEnumerable<INode> OnLi(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// When link sits in head this is never reached; elsewhere it has no children and only
        /// records an anchor.
        /// </summary>
        private IEnumerable<INode> OnLink(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A map's area children are walked, and each can record an anchor, but none writes text.
        /// </summary>
        private IEnumerable<INode> OnMap(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// menu is handled like ul: items are walked and the list ends a block on leave.
        /// </summary>
        private IEnumerable<INode> OnMenu(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// meta inside head is never reached; elsewhere it has no children and only records an
        /// anchor.
        /// </summary>
        private IEnumerable<INode> OnMeta(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// noframes content is walked as normal text and closed with a block end, so the fallback
        /// text for frames is kept.
        /// </summary>
        private IEnumerable<INode> OnNoframes(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// No script is run here, so noscript content is walked and kept as a block, while script
        /// content itself is skipped by OnScript.
        /// </summary>
        private IEnumerable<INode> OnNoscript(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Like applet, object keeps any fallback text among its children, and its param children
        /// write nothing.
        /// </summary>
        private IEnumerable<INode> OnObject(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Numbering is not written; ol and ul take the same path.
        /// </summary>
        private IEnumerable<INode> OnOl(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// optgroup writes nothing itself, and its option children are walked in order.
        /// </summary>
        private IEnumerable<INode> OnOptgroup(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Option text is walked inline with no block end, so a select with options A and B writes
        /// A then B with nothing between them but any whitespace text from the source.
        /// </summary>
        private IEnumerable<INode> OnOption(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A paragraph is handled as the plain block case: anchor on enter, children in order, one
        /// block end on leave.
        /// </summary>
        private IEnumerable<INode> OnP(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// param has no children, so it adds only a possible anchor.
        /// </summary>
        private IEnumerable<INode> OnParam(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// pre adds no whitespace handling of its own; its text nodes reach WriteTextNode exactly
        /// as text in a p would, and the block ends on leave.
        /// </summary>
        private IEnumerable<INode> OnPre(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// No quote marks are written for q, only the quoted text.
        /// </summary>
        private IEnumerable<INode> OnQ(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// s is inline; strike-through is dropped and the text is kept.
        /// </summary>
        private IEnumerable<INode> OnS(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// An rb directly under ruby, or inside an rbc, is reached here in Word mode or the default
        /// mode, but not in Reading mode, where OnRuby drops both.
        /// </summary>
        private IEnumerable<INode> OnRb(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// rbc is kept by OnRuby in Word mode and the default mode; its rb children are then walked
        /// like any inline content.
        /// </summary>
        private IEnumerable<INode> OnRbc(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// rp is reached in Reading mode and the default mode; in Word mode OnRuby drops it, so the
        /// fallback parentheses vanish together with the reading.
        /// </summary>
        private IEnumerable<INode> OnRp(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// rt holds the reading: OnRuby drops it in Word mode and keeps it otherwise, and its leave
        /// handler writes nothing, so the reading stays inline.
        /// </summary>
        private IEnumerable<INode> OnRt(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// rtc is treated like rt: dropped in Word mode, walked in every other mode.
        /// </summary>
        private IEnumerable<INode> OnRtc(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Ruby handling depends on the configured mode. Only the direct children of the ruby
        /// element are filtered. Nested content inside a kept child is walked in full.
        /// </summary>
        private IEnumerable<INode> OnRuby(IElement element, Epub2ContentWalkerState state)
        {
            // The anchor is recorded before any filtering, so an id on ruby is kept in every mode,
            // even when all of its base text is removed.
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            // With a ruby such as a base character followed by an rt holding its reading, Word
            // mode outputs only the base character. Reading mode outputs only the reading. Any
            // other mode outputs both in document order.
            switch (state.RubyMode)
            {
                // The filters are lazy Where calls that run while the walker enumerates the
                // result; each one drops only the named tags, so a span wrapping a reading
                // directly under ruby survives Word mode.
                case Epub2RubyMode.Word:
                    // Word mode drops the annotation elements rt and rtc, and the rp fallback
                    // parentheses, so only base text and rb or rbc content reach the output.
                    return
                        element.ChildNodes
                        .Where(x => !(x is IElement t && t.LocalName == "rtc"))
                        .Where(x => !(x is IElement t && t.LocalName == "rt"))
                        .Where(x => !(x is IElement t && t.LocalName == "rp"))
                    ;
                // Likewise, any element other than rb and rbc survives Reading mode, so a span
                // wrapping base text directly under ruby is still written.
                case Epub2RubyMode.Reading:
                    // Reading mode drops the bare base text nodes directly under ruby and the rb
                    // and rbc base containers. This leaves rt, rtc and rp, so any fallback
                    // parentheses inside rp are written around the reading.
                    return
                        element.ChildNodes
                        .Where(x => !(x is IText t))
                        .Where(x => !(x is IElement t && t.LocalName == "rbc"))
                        .Where(x => !(x is IElement t && t.LocalName == "rb"))
                    ;
                // Modes other than Word and Reading keep every child, base and reading alike.
                default: return element.ChildNodes;
            }
        }

        /// <summary>
        /// samp is inline; its text is written as is.
        /// </summary>
        private IEnumerable<INode> OnSamp(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Script source is never written, since the empty result skips its text child, but an id
        /// on a script still records an anchor.
        /// </summary>
        private IEnumerable<INode> OnScript(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return [];
        }

        /// <summary>
        /// select writes nothing of its own, and its options follow one another with no separator.
        /// </summary>
        private IEnumerable<INode> OnSelect(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// small is inline; size is dropped and the text is kept.
        /// </summary>
        private IEnumerable<INode> OnSmall(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// An id on a span records an anchor in the middle of a block, because span writes no block
        /// end.
        /// </summary>
        private IEnumerable<INode> OnSpan(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// strike is inline; the line-through is dropped and the text is kept.
        /// </summary>
        private IEnumerable<INode> OnStrike(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// strong is inline; emphasis is dropped and the text is kept.
        /// </summary>
        private IEnumerable<INode> OnStrong(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// CSS text inside style is skipped by returning no children, so style elements in the body
        /// do not spill into the output.
        /// </summary>
        private IEnumerable<INode> OnStyle(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return [];
        }

        /// <summary>
        /// Subscript text is written inline with no marker, directly after the text before it.
        /// </summary>
        private IEnumerable<INode> OnSub(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Superscript text, such as a footnote number, is written inline with no marker, directly
        /// after the text before it.
        /// </summary>
        private IEnumerable<INode> OnSup(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Table structure is flattened: the table, its sections, rows and cells all walk their
        /// children, and their block ends come on leave.
        /// </summary>
        private IEnumerable<INode> OnTable(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// tbody records its anchor and walks its rows.
        /// </summary>
        private IEnumerable<INode> OnTbody(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Trace for one row with two cells: first cell text, block end, second cell text, block
        /// end, then the row's block end.
        /// </summary>
        private IEnumerable<INode> OnTd(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// textarea content is kept as inline text, and no block end follows it.
        /// </summary>
        private IEnumerable<INode> OnTextarea(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// tfoot is walked in document order, so footer rows appear wherever they sit in the
        /// source.
        /// </summary>
        private IEnumerable<INode> OnTfoot(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A header cell is handled like td: anchor, text, block end on leave.
        /// </summary>
        private IEnumerable<INode> OnTh(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// thead records its anchor and walks its rows.
        /// </summary>
        private IEnumerable<INode> OnThead(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A title inside head is never reached because OnHead returns nothing; a title elsewhere
        /// has its text written with no block end.
        /// </summary>
        private IEnumerable<INode> OnTitle(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// A row records its anchor, walks its cells, and ends a block on leave.
        /// </summary>
        private IEnumerable<INode> OnTr(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// tt is inline; the monospace style is dropped.
        /// </summary>
        private IEnumerable<INode> OnTt(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// u is inline; the underline is dropped.
        /// </summary>
        private IEnumerable<INode> OnU(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// ul writes no bullets; its items end their own blocks and the list ends one more on
        /// leave.
        /// </summary>
        private IEnumerable<INode> OnUl(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// var is inline; its text is written as is.
        /// </summary>
        private IEnumerable<INode> OnVar(IElement element, Epub2ContentWalkerState state)
        {
            string id = element.Id;
            if (id != null)
                state.NewId(id);
            return element.ChildNodes;
        }

        /// <summary>
        /// Leaving an unrecognised element writes nothing, so it never ends a block.
        /// </summary>
        private void OnLeaveDefaultElement(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// Non-element nodes need no closing output.
        /// </summary>
        private void OnLeaveDefaultNode(INode element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// Leaving a writes nothing, so link text joins the text after it with no break.
        /// </summary>
        private void OnLeaveA(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveAbbr(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveAcronym(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// This handler and the other block-level leave handlers end the block only after all
        /// children are written, so the block's text stays together.
        /// </summary>
        private void OnLeaveAddress(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        /// <summary>
        /// An applet's fallback text runs on into the text after it, since nothing is written here.
        /// </summary>
        private void OnLeaveApplet(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveArea(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveB(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveBase(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveBasefont(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveBdo(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveBig(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveBlockquote(IElement element, Epub2ContentWalkerState state)
        {
            // Nested blockquotes each write their own block end, one per level, as the walker
            // leaves them innermost first.
            state.WriteBlockEnd();
        }

        /// <summary>
        /// Leaving body ends no block, so the last block in the chapter relies on its own element's
        /// leave handler to close it.
        /// </summary>
        private void OnLeaveBody(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// The break for a line break is written on enter, so leaving writes nothing more.
        /// </summary>
        private void OnLeaveBr(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// No block end follows a button, so its label runs on into the surrounding text.
        /// </summary>
        private void OnLeaveButton(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveCaption(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveCenter(IElement element, Epub2ContentWalkerState state)
        {
            // Ends the block opened by the centred content.
            state.WriteBlockEnd();
        }

        private void OnLeaveCite(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveCode(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveCol(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveColgroup(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// Definition terms and descriptions each end their own block, and so does the enclosing
        /// list, so leaving a list may follow a block end written by its last item.
        /// </summary>
        private void OnLeaveDd(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        private void OnLeaveDel(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveDfn(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveDir(IElement element, Epub2ContentWalkerState state)
        {
            // dir, menu, ol and ul all end a block on leave, after the block ends of their items.
            state.WriteBlockEnd();
        }

        private void OnLeaveDiv(IElement element, Epub2ContentWalkerState state)
        {
            // A div always writes a block end here, even when it held no text.
            state.WriteBlockEnd();
        }

        private void OnLeaveDl(IElement element, Epub2ContentWalkerState state)
        {
            // Closes the whole definition list after its last dt or dd has ended its own block.
            state.WriteBlockEnd();
        }

        private void OnLeaveDt(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        private void OnLeaveEm(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveFieldset(IElement element, Epub2ContentWalkerState state)
        {
            // Closes the fieldset after its legend and controls.
            state.WriteBlockEnd();
        }

        private void OnLeaveFont(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveForm(IElement element, Epub2ContentWalkerState state)
        {
            // A form ends a block, while most controls inside it do not.
            state.WriteBlockEnd();
        }

        private void OnLeaveFrame(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveFrameset(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveH1(IElement element, Epub2ContentWalkerState state)
        {
            // Each heading level ends exactly one block; the level is never passed to the state.
            state.WriteBlockEnd();
        }

        private void OnLeaveH2(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        private void OnLeaveH3(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        private void OnLeaveH4(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        private void OnLeaveH5(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        private void OnLeaveH6(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        /// <summary>
        /// Head content was skipped on enter, so there is nothing to close.
        /// </summary>
        private void OnLeaveHead(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveHr(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveHtml(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveI(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveIframe(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveImg(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveInput(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveIns(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveIsindex(IElement element, Epub2ContentWalkerState state)
        {
            // The block end here is the only output an isindex produces.
            state.WriteBlockEnd();
        }

        private void OnLeaveKbd(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveLabel(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// No block end, so legend text runs into the fieldset content after it.
        /// </summary>
        private void OnLeaveLegend(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// Each list item ends a block, and leaving ul or ol then ends a block again. How
        /// back-to-back block ends are collapsed is left to the state.
        /// </summary>
        private void OnLeaveLi(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        private void OnLeaveLink(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveMap(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveMenu(IElement element, Epub2ContentWalkerState state)
        {
            // Same as ul: one block end after the last item's.
            state.WriteBlockEnd();
        }

        private void OnLeaveMeta(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveNoframes(IElement element, Epub2ContentWalkerState state)
        {
            // Closes the fallback block for frames.
            state.WriteBlockEnd();
        }

        private void OnLeaveNoscript(IElement element, Epub2ContentWalkerState state)
        {
            // Closes the block of noscript fallback text.
            state.WriteBlockEnd();
        }

        private void OnLeaveObject(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveOl(IElement element, Epub2ContentWalkerState state)
        {
            // Same as ul: one block end after the last item's.
            state.WriteBlockEnd();
        }

        private void OnLeaveOptgroup(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// No separator after an option, so consecutive options run together.
        /// </summary>
        private void OnLeaveOption(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveP(IElement element, Epub2ContentWalkerState state)
        {
            // WriteBlockEnd is called even for an empty paragraph, so a p with no text still sends
            // a block end to the state.
            state.WriteBlockEnd();
        }

        private void OnLeaveParam(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeavePre(IElement element, Epub2ContentWalkerState state)
        {
            // Ends the preformatted block once all its text is written.
            state.WriteBlockEnd();
        }

        private void OnLeaveQ(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveS(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveRb(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveRbc(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// Nothing to close; any parentheses inside rp were written as ordinary text.
        /// </summary>
        private void OnLeaveRp(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveRt(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveRtc(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// The ruby element itself ends no block, so the kept ruby text flows inline with the
        /// surrounding sentence.
        /// </summary>
        private void OnLeaveRuby(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveSamp(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// Nothing was written for script on enter, so there is nothing to close, even though its
        /// id may have been recorded.
        /// </summary>
        private void OnLeaveScript(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveSelect(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveSmall(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveSpan(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveStrike(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveStrong(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// As with script, nothing was written on enter, so leaving writes nothing.
        /// </summary>
        private void OnLeaveStyle(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveSub(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveSup(IElement element, Epub2ContentWalkerState state)
        {
        }

        /// <summary>
        /// Cells, rows, table sections and the table each end a block. In the output every cell
        /// becomes its own block, with no column layout.
        /// </summary>
        private void OnLeaveTable(IElement element, Epub2ContentWalkerState state)
        {
            state.WriteBlockEnd();
        }

        private void OnLeaveTbody(IElement element, Epub2ContentWalkerState state)
        {
            // A tbody, when present, adds one more block end after the last row's.
            state.WriteBlockEnd();
        }

        private void OnLeaveTd(IElement element, Epub2ContentWalkerState state)
        {
            // Each data cell ends its own block, so cells never share a line.
            state.WriteBlockEnd();
        }

        private void OnLeaveTextarea(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveTfoot(IElement element, Epub2ContentWalkerState state)
        {
            // Adds a block end after the footer rows.
            state.WriteBlockEnd();
        }

        private void OnLeaveTh(IElement element, Epub2ContentWalkerState state)
        {
            // Header cells end a block exactly like data cells.
            state.WriteBlockEnd();
        }

        private void OnLeaveThead(IElement element, Epub2ContentWalkerState state)
        {
            // Adds a block end after the header rows.
            state.WriteBlockEnd();
        }

        /// <summary>
        /// No block end, so a title outside head runs on into the text after it.
        /// </summary>
        private void OnLeaveTitle(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveTr(IElement element, Epub2ContentWalkerState state)
        {
            // A row's block end follows the block end of its last cell.
            state.WriteBlockEnd();
        }

        private void OnLeaveTt(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveU(IElement element, Epub2ContentWalkerState state)
        {
        }

        private void OnLeaveUl(IElement element, Epub2ContentWalkerState state)
        {
            // Closes the list after the last item's own block end.
            state.WriteBlockEnd();
        }

        /// <summary>
        /// var is inline, so nothing is written on leave.
        /// </summary>
        private void OnLeaveVar(IElement element, Epub2ContentWalkerState state)
        {
        }

        #endregion
    }
}
