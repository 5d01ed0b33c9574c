/*
 * Converts a DTBook document tree, as parsed by AngleSharp, into text output by reacting to a tree
 * walker's enter and leave callbacks and writing through a shared Epub2ContentWalkerState. On
 * enter, an element is routed by its lowercased local name to a per-tag handler. That handler
 * passes the element's id, if it has one, to the state and returns the element's child nodes,
 * which is how the walker is told to descend. Text nodes are written when entered and return no
 * children, and other node kinds are neither written nor descended into. On leave, block-like tags
 * call WriteBlockEnd and inline tags do nothing, so the state holds all output and the class
 * itself keeps no fields.
 */
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;
using Cydevex.Extensions.TreeWalker;
using SNode = AngleSharp.Dom.INode;

namespace Cydevex.Documents.EPUB2.Content
{
    /// <summary>
    /// Has no fields, so one instance can be reused for any number of walks. Everything a walk
    /// produces goes into the Epub2ContentWalkerState passed to each call.
    /// </summary>
    public sealed class Epub2DtBookContentWalkerAction : IWalkerAction<SNode, Epub2ContentWalkerState>
    {
        /// <summary>
        /// The sequence returned here is what the walker visits next under this node. An empty
        /// sequence stops descent, so returning ChildNodes versus Enumerable.Empty decides whether
        /// a subtree's text reaches the output.
        /// </summary>
        public IEnumerable<SNode> OnEnter(SNode target, Epub2ContentWalkerState state)
        {
            // Elements are tested first because an IElement is also an INode. If the order were
            // swapped, every element would fall into the generic node path and no tag handler
            // would run.
            if (target is IElement element)
            {
                return this.OnEnterElement(element, state);
            }
            // Text, comments and any other non-element node kinds go through the node path, which
            // writes text nodes and drops everything else.
            return this.OnEnterNode(target, state);
        }

        /// <summary>
        /// Mirrors OnEnter for the same node. Only elements have leave behaviour here, and the only
        /// effect any leave handler has is a WriteBlockEnd call on the state.
        /// </summary>
        public void OnLeave(SNode target, Epub2ContentWalkerState state)
        {
            if (target is IElement element)
            {
                this.OnLeaveElement(element, state);
                // Returning here keeps an element from also reaching the non-element leave handler
                // after its own tag handler has run.
                return;
            }
            // Non-element nodes have nothing to close. Text is written whole on enter, so this is
            // a no-op.
            this.OnLeaveDefaultNode(target, state);
        }

        /// <summary>
        /// The local name is lowercased before matching, so "Level1" or "LEVEL1" both reach
        /// OnLevel1. A name not listed, such as a foreign namespace element, reaches
        /// OnDefaultElement, which walks its children but does not pass its id to the state.
        /// </summary>
        private IEnumerable<SNode> OnEnterElement(IElement element, Epub2ContentWalkerState state) => element.LocalName.ToLower() switch
        {
            "dtbook" => this.OnDtbook(element, state),
            "head" => this.OnHead(element, state),
            "link" => this.OnLink(element, state),
            "meta" => this.OnMeta(element, state),
            "book" => this.OnBook(element, state),
            "frontmatter" => this.OnFrontmatter(element, state),
            "bodymatter" => this.OnBodymatter(element, state),
            "rearmatter" => this.OnRearmatter(element, state),
            "level" => this.OnLevel(element, state),
            "level1" => this.OnLevel1(element, state),
            "level2" => this.OnLevel2(element, state),
            "level3" => this.OnLevel3(element, state),
            "level4" => this.OnLevel4(element, state),
            "level5" => this.OnLevel5(element, state),
            "level6" => this.OnLevel6(element, state),
            "br" => this.OnBr(element, state),
            "line" => this.OnLine(element, state),
            "linenum" => this.OnLinenum(element, state),
            "address" => this.OnAddress(element, state),
            "div" => this.OnDiv(element, state),
            "title" => this.OnTitle(element, state),
            "author" => this.OnAuthor(element, state),
            "prodnote" => this.OnProdnote(element, state),
            "sidebar" => this.OnSidebar(element, state),
            "note" => this.OnNote(element, state),
            "annotation" => this.OnAnnotation(element, state),
            "epigraph" => this.OnEpigraph(element, state),
            "byline" => this.OnByline(element, state),
            "dateline" => this.OnDateline(element, state),
            "linegroup" => this.OnLinegroup(element, state),
            "poem" => this.OnPoem(element, state),
            "a" => this.OnA(element, state),
            "em" => this.OnEm(element, state),
            "strong" => this.OnStrong(element, state),
            "dfn" => this.OnDfn(element, state),
            "kbd" => this.OnKbd(element, state),
            "code" => this.OnCode(element, state),
            "samp" => this.OnSamp(element, state),
            "cite" => this.OnCite(element, state),
            "abbr" => this.OnAbbr(element, state),
            "acronym" => this.OnAcronym(element, state),
            "sub" => this.OnSub(element, state),
            "sup" => this.OnSup(element, state),
            "span" => this.OnSpan(element, state),
            "bdo" => this.OnBdo(element, state),
            "sent" => this.OnSent(element, state),
            "w" => this.OnW(element, state),
            "pagenum" => this.OnPagenum(element, state),
            "noteref" => this.OnNoteref(element, state),
            "annoref" => this.OnAnnoref(element, state),
            "q" => this.OnQ(element, state),
            "img" => this.OnImg(element, state),
            "imggroup" => this.OnImggroup(element, state),
            "p" => this.OnP(element, state),
            "doctitle" => this.OnDoctitle(element, state),
            "docauthor" => this.OnDocauthor(element, state),
            "covertitle" => this.OnCovertitle(element, state),
            "h1" => this.OnH1(element, state),
            "h2" => this.OnH2(element, state),
            "h3" => this.OnH3(element, state),
            "h4" => this.OnH4(element, state),
            "h5" => this.OnH5(element, state),
            "h6" => this.OnH6(element, state),
            "bridgehead" => this.OnBridgehead(element, state),
            "hd" => this.OnHd(element, state),
            "blockquote" => this.OnBlockquote(element, state),
            "dl" => this.OnDl(element, state),
            "dt" => this.OnDt(element, state),
            "dd" => this.OnDd(element, state),
            "list" => this.OnList(element, state),
            "li" => this.OnLi(element, state),
            "lic" => this.OnLic(element, state),
            "table" => this.OnTable(element, state),
            "caption" => this.OnCaption(element, state),
            "thead" => this.OnThead(element, state),
            "tfoot" => this.OnTfoot(element, state),
            "tbody" => this.OnTbody(element, state),
            "colgroup" => this.OnColgroup(element, state),
            "col" => this.OnCol(element, state),
            "tr" => this.OnTr(element, state),
            "th" => this.OnTh(element, state),
            "td" => this.OnTd(element, state),
            _ => this.OnDefaultElement(element, state),
        };

        /// <summary>
        /// Splits non-element nodes into text, which produces output, and everything else, such as
        /// comments or processing instructions, which produces nothing.
        /// </summary>
        private IEnumerable<SNode> OnEnterNode(SNode node, Epub2ContentWalkerState state)
        {
            if (node is IText text)
            {
                // Text is handed to the state as the node itself rather than as a string, so the
                // state decides how whitespace and content are written.
                return this.OnTextNode(text, state);
            }
            // Non-text, non-element nodes return no children, and their content never reaches the
            // state.
            return this.OnDefaultNode(node, state);
        }

        /// <summary>
        /// Chooses the closing action for an element by matching its local name exactly as it is
        /// stored, with no lowercasing. The switch covers the same tag list as the enter switch,
        /// and each case calls its own leave method even where that method is empty.
        /// </summary>
        private void OnLeaveElement(IElement element, Epub2ContentWalkerState state)
        {
            switch (element.LocalName)
            {
                // dtbook and book wrap the whole document, and their leave methods are empty. The
                // final block end therefore comes from their inner frontmatter, bodymatter or
                // rearmatter sections.
                case "dtbook": this.OnLeaveDtbook(element, state); break;
                case "head": this.OnLeaveHead(element, state); break;
                case "link": this.OnLeaveLink(element, state); break;
                case "meta": this.OnLeaveMeta(element, state); break;
                case "book": this.OnLeaveBook(element, state); break;
                case "frontmatter": this.OnLeaveFrontmatter(element, state); break;
                case "bodymatter": this.OnLeaveBodymatter(element, state); break;
                case "rearmatter": this.OnLeaveRearmatter(element, state); break;
                // Section elements from level through level6 each end a block on leave. Nested
                // sections such as level1 holding level2 holding p give three WriteBlockEnd calls
                // across their leaves.
                case "level": this.OnLeaveLevel(element, state); break;
                case "level1": this.OnLeaveLevel1(element, state); break;
                case "level2": this.OnLeaveLevel2(element, state); break;
                case "level3": this.OnLeaveLevel3(element, state); break;
                case "level4": this.OnLeaveLevel4(element, state); break;
                case "level5": this.OnLeaveLevel5(element, state); break;
                case "level6": this.OnLeaveLevel6(element, state); break;
                // br has already written its break on enter, so its leave case does nothing.
                case "br": this.OnLeaveBr(element, state); break;
                case "line": this.OnLeaveLine(element, state); break;
                case "linenum": this.OnLeaveLinenum(element, state); break;
                case "address": this.OnLeaveAddress(element, state); break;
                case "div": this.OnLeaveDiv(element, state); break;
                case "title": this.OnLeaveTitle(element, state); break;
                case "author": this.OnLeaveAuthor(element, state); break;
                case "prodnote": this.OnLeaveProdnote(element, state); break;
                case "sidebar": this.OnLeaveSidebar(element, state); break;
                case "note": this.OnLeaveNote(element, state); break;
                case "annotation": this.OnLeaveAnnotation(element, state); break;
                case "epigraph": this.OnLeaveEpigraph(element, state); break;
                case "byline": this.OnLeaveByline(element, state); break;
                case "dateline": this.OnLeaveDateline(element, state); break;
                case "linegroup": this.OnLeaveLinegroup(element, state); break;
                case "poem": this.OnLeavePoem(element, state); break;
                // Inline phrase tags from a through w end no block, so their text runs on inside
                // the surrounding block.
                case "a": this.OnLeaveA(element, state); break;
                case "em": this.OnLeaveEm(element, state); break;
                case "strong": this.OnLeaveStrong(element, state); break;
                case "dfn": this.OnLeaveDfn(element, state); break;
                case "kbd": this.OnLeaveKbd(element, state); break;
                case "code": this.OnLeaveCode(element, state); break;
                case "samp": this.OnLeaveSamp(element, state); break;
                case "cite": this.OnLeaveCite(element, state); break;
                case "abbr": this.OnLeaveAbbr(element, state); break;
                case "acronym": this.OnLeaveAcronym(element, state); break;
                case "sub": this.OnLeaveSub(element, state); break;
                case "sup": this.OnLeaveSup(element, state); break;
                case "span": this.OnLeaveSpan(element, state); break;
                case "bdo": this.OnLeaveBdo(element, state); break;
                case "sent": this.OnLeaveSent(element, state); break;
                case "w": this.OnLeaveW(element, state); break;
                case "pagenum": this.OnLeavePagenum(element, state); break;
                case "noteref": this.OnLeaveNoteref(element, state); break;
                case "annoref": this.OnLeaveAnnoref(element, state); break;
                case "q": this.OnLeaveQ(element, state); break;
                case "img": this.OnLeaveImg(element, state); break;
                case "imggroup": this.OnLeaveImggroup(element, state); break;
                case "p": this.OnLeaveP(element, state); break;
                case "doctitle": this.OnLeaveDoctitle(element, state); break;
                case "docauthor": this.OnLeaveDocauthor(element, state); break;
                case "covertitle": this.OnLeaveCovertitle(element, state); break;
                case "h1": this.OnLeaveH1(element, state); break;
                case "h2": this.OnLeaveH2(element, state); break;
                case "h3": this.OnLeaveH3(element, state); break;
                case "h4": this.OnLeaveH4(element, state); break;
                case "h5": this.OnLeaveH5(element, state); break;
                case "h6": this.OnLeaveH6(element, state); break;
                case "bridgehead": this.OnLeaveBridgehead(element, state); break;
                case "hd": this.OnLeaveHd(element, state); break;
                case "blockquote": this.OnLeaveBlockquote(element, state); break;
                case "dl": this.OnLeaveDl(element, state); break;
                case "dt": this.OnLeaveDt(element, state); break;
                case "dd": this.OnLeaveDd(element, state); break;
                case "list": this.OnLeaveList(element, state); break;
                case "li": this.OnLeaveLi(element, state); break;
                case "lic": this.OnLeaveLic(element, state); break;
                // Of the table family, table, thead, tbody, tfoot, tr, th and td end blocks.
                // caption, colgroup and col do not, so caption text joins whatever block follows
                // it.
                case "table": this.OnLeaveTable(element, state); break;
                case "caption": this.OnLeaveCaption(element, state); break;
                case "thead": this.OnLeaveThead(element, state); break;
                case "tfoot": this.OnLeaveTfoot(element, state); break;
                case "tbody": this.OnLeaveTbody(element, state); break;
                case "colgroup": this.OnLeaveColgroup(element, state); break;
                case "col": this.OnLeaveCol(element, state); break;
                case "tr": this.OnLeaveTr(element, state); break;
                case "th": this.OnLeaveTh(element, state); break;
                case "td": this.OnLeaveTd(element, state); break;
                // Elements with no matching case close with no output, which fits OnDefaultElement
                // on the enter side, since that handler also adds nothing of its own.
                default: this.OnLeaveDefaultElement(element, state); break;
            };
        }

        /// <summary>
        /// An unknown element is transparent: its children are walked and their text written in
        /// place. It gets no id registration and no block end, so its text flows into the enclosing
        /// block.
        /// </summary>
        private IEnumerable<SNode> OnDefaultElement(IElement element, Epub2ContentWalkerState state) => element.ChildNodes;
        /// <summary>
        /// Text is written at the moment the walker enters the text node. Any id registered by an
        /// ancestor's enter handler has therefore already reached the state before this text is
        /// written.
        /// </summary>
        private IEnumerable<SNode> OnTextNode(IText text, Epub2ContentWalkerState state)
        {
            state.WriteTextNode(text);
            // Text nodes have no children, so an empty sequence makes clear that descent ends
            // here.
            return Enumerable.Empty<SNode>();
        }
        /// <summary>
        /// Drops comments and any other non-text, non-element node. Returning no children also
        /// means nothing under such a node is visited.
        /// </summary>
        private IEnumerable<SNode> OnDefaultNode(SNode node, Epub2ContentWalkerState state) => Enumerable.Empty<SNode>();

        /// <summary>
        /// Every tag handler from here on follows the same shape. It registers the id first, so the
        /// state sees the id before any of the element's text, then returns all child nodes to
        /// walk. For an anchor, only the id attribute is read, and no href or other attribute is
        /// used.
        /// </summary>
        private IEnumerable<SNode> OnA(IElement element, Epub2ContentWalkerState state)
        {
            // The type pattern matches only when Id is a non-null string. Elements without an id
            // attribute skip the NewId call and are still descended into.
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Inline tag, because its leave method is empty. The abbreviation text is written as
        /// ordinary running text.
        /// </summary>
        private IEnumerable<SNode> OnAbbr(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Handled the same as abbr: the id is registered, children are walked, and no block end
        /// follows.
        /// </summary>
        private IEnumerable<SNode> OnAcronym(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Block tag, because OnLeaveAddress writes a block end after its content, such as lines or
        /// text.
        /// </summary>
        private IEnumerable<SNode> OnAddress(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// bdo is treated as plain inline text. Its direction attribute is not read, so writing
        /// direction is not changed by this class.
        /// </summary>
        private IEnumerable<SNode> OnBdo(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Block tag. Quoted paragraphs inside it end their own blocks, so a blockquote holding two
        /// p elements gives three WriteBlockEnd calls counting its own.
        /// </summary>
        private IEnumerable<SNode> OnBlockquote(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// The only enter handler besides text that writes output itself. The id goes to the state
        /// first and WriteBreak follows, so the id marks the position before the break.
        /// </summary>
        private IEnumerable<SNode> OnBr(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            state.WriteBreak();

            // br normally has no children, but whatever children it has are still walked after the
            // break is written.
            return element.ChildNodes;
        }
        /// <summary>
        /// Caption text is walked, but its leave method is empty, so it gets no block end of its
        /// own. It joins whatever the enclosing table or image group writes next.
        /// </summary>
        private IEnumerable<SNode> OnCaption(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Inline citation. Its text is written with no marker or separator from this class.
        /// </summary>
        private IEnumerable<SNode> OnCite(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Inline code text goes through WriteTextNode like any other text. No formatting
        /// distinguishes it here.
        /// </summary>
        private IEnumerable<SNode> OnCode(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// col normally carries no text. Only its id matters, and its empty leave adds no output.
        /// </summary>
        private IEnumerable<SNode> OnCol(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Like col, colgroup contributes only an id registration, and its child col elements are
        /// walked for their ids.
        /// </summary>
        private IEnumerable<SNode> OnColgroup(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Definition description ends a block on leave, so each dd becomes its own block after the
        /// dt that precedes it.
        /// </summary>
        private IEnumerable<SNode> OnDd(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Inline defining instance. Its text runs into the surrounding sentence.
        /// </summary>
        private IEnumerable<SNode> OnDfn(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Generic block container. Nested divs each end a block, so div inside div gives two
        /// WriteBlockEnd calls.
        /// </summary>
        private IEnumerable<SNode> OnDiv(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// The definition list ends its own block after its dt and dd children have ended theirs.
        /// For dl with one dt and one dd, that is three calls in total.
        /// </summary>
        private IEnumerable<SNode> OnDl(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Definition term ends a block, which separates the term from its description.
        /// </summary>
        private IEnumerable<SNode> OnDt(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Emphasis is inline and leaves no trace beyond its text and its id.
        /// </summary>
        private IEnumerable<SNode> OnEm(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Headings from h1 through h6 end a block on leave. The level number makes no difference
        /// to the output here, and h1 through h6 share identical enter and leave behaviour.
        /// </summary>
        private IEnumerable<SNode> OnH1(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Same as h1. The heading rank is not passed to the state.
        /// </summary>
        private IEnumerable<SNode> OnH2(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Same as h1, with its own block end after the heading text.
        /// </summary>
        private IEnumerable<SNode> OnH3(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Same as h1, registering the id before the heading text.
        /// </summary>
        private IEnumerable<SNode> OnH4(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Same as h1. It walks children and ends a block on leave.
        /// </summary>
        private IEnumerable<SNode> OnH5(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Same as h1, and the last of the numbered headings.
        /// </summary>
        private IEnumerable<SNode> OnH6(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// head is walked like content: any text nodes under it are written to the state. Its leave
        /// is empty, so head text is not set apart by a block end.
        /// </summary>
        private IEnumerable<SNode> OnHead(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Only the id is read from the image. No source or alternative text attribute is used, so
        /// an img with no child text adds nothing beyond the id.
        /// </summary>
        private IEnumerable<SNode> OnImg(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Inline keyboard input text, written as ordinary text.
        /// </summary>
        private IEnumerable<SNode> OnKbd(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// List item ends a block on leave. An li holding a lic gives two calls, one from lic and
        /// one from li.
        /// </summary>
        private IEnumerable<SNode> OnLi(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// link elements normally have no text. They are still descended into, and their id, if
        /// any, is registered.
        /// </summary>
        private IEnumerable<SNode> OnLink(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Like link, meta adds only an id. Its content attribute is not read here.
        /// </summary>
        private IEnumerable<SNode> OnMeta(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Paragraph ends a block on leave. A p with a br inside gives a break from the br and one
        /// block end from the p.
        /// </summary>
        private IEnumerable<SNode> OnP(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Inline quotation. No quote marks are added by this class, so only the text inside it is
        /// written.
        /// </summary>
        private IEnumerable<SNode> OnQ(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Inline sample output text, written as ordinary text.
        /// </summary>
        private IEnumerable<SNode> OnSamp(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Generic inline container. Its text joins the surrounding block.
        /// </summary>
        private IEnumerable<SNode> OnSpan(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Strong emphasis is inline and adds no output of its own.
        /// </summary>
        private IEnumerable<SNode> OnStrong(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Subscript text is written inline with no marker, so "H" "2" "O" comes out as the same
        /// letters in sequence.
        /// </summary>
        private IEnumerable<SNode> OnSub(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Superscript is handled like sub: the text is written inline with no marker.
        /// </summary>
        private IEnumerable<SNode> OnSup(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Table ends a block on leave. A cell inside a row inside a tbody inside a table gives
        /// four WriteBlockEnd calls across those leaves, one per element. Whether repeated calls
        /// add extra spacing depends on the state.
        /// </summary>
        private IEnumerable<SNode> OnTable(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Row group that ends a block. thead, tbody and tfoot behave the same.
        /// </summary>
        private IEnumerable<SNode> OnTbody(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Each data cell ends a block, so cells in one row are separated by block ends rather than
        /// written side by side.
        /// </summary>
        private IEnumerable<SNode> OnTd(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Table footer row group, which ends a block like tbody.
        /// </summary>
        private IEnumerable<SNode> OnTfoot(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Header cell, handled exactly like td, with a block end after its text.
        /// </summary>
        private IEnumerable<SNode> OnTh(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Table header row group, which ends a block like tbody.
        /// </summary>
        private IEnumerable<SNode> OnThead(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// title is inline here: its text is written but no block end follows it.
        /// </summary>
        private IEnumerable<SNode> OnTitle(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// A row ends a block after its cells. A row of two cells therefore gives three calls in
        /// total.
        /// </summary>
        private IEnumerable<SNode> OnTr(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Root element. Its id is registered before anything else in the document, and its leave
        /// adds nothing.
        /// </summary>
        private IEnumerable<SNode> OnDtbook(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// book wraps the matter sections. It adds only an id, because the sections supply the
        /// block ends.
        /// </summary>
        private IEnumerable<SNode> OnBook(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Front matter ends a block on leave, after whatever blocks its own children ended.
        /// </summary>
        private IEnumerable<SNode> OnFrontmatter(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Body matter ends a block on leave, like front matter.
        /// </summary>
        private IEnumerable<SNode> OnBodymatter(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Rear matter ends a block on leave, like front matter.
        /// </summary>
        private IEnumerable<SNode> OnRearmatter(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Unnumbered section, treated exactly like level1 through level6.
        /// </summary>
        private IEnumerable<SNode> OnLevel(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Section level 1 ends a block on leave. The numeric depth is not passed to the state.
        /// </summary>
        private IEnumerable<SNode> OnLevel1(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Section level 2, with the same behaviour as level1.
        /// </summary>
        private IEnumerable<SNode> OnLevel2(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Section level 3, with the same behaviour as level1.
        /// </summary>
        private IEnumerable<SNode> OnLevel3(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Section level 4, with the same behaviour as level1.
        /// </summary>
        private IEnumerable<SNode> OnLevel4(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Section level 5, with the same behaviour as level1.
        /// </summary>
        private IEnumerable<SNode> OnLevel5(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Section level 6, with the same behaviour as level1.
        /// </summary>
        private IEnumerable<SNode> OnLevel6(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// A verse line does not end a block. Consecutive line elements get no separator from this
        /// class, unless a br inside them writes a break.
        /// </summary>
        private IEnumerable<SNode> OnLine(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Line number text is written inline, directly next to the line text around it.
        /// </summary>
        private IEnumerable<SNode> OnLinenum(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// author ends a block on leave, unlike docauthor's inline neighbours, so an author name
        /// stands as its own block.
        /// </summary>
        private IEnumerable<SNode> OnAuthor(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// A producer's note ends a block. Its text is written like any other content and is not
        /// skipped.
        /// </summary>
        private IEnumerable<SNode> OnProdnote(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Sidebar content is written in document order at its position and then closed with a
        /// block end.
        /// </summary>
        private IEnumerable<SNode> OnSidebar(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Note bodies are written where they appear in the tree, not where a noteref points. Each
        /// note then ends a block.
        /// </summary>
        private IEnumerable<SNode> OnNote(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Annotation is handled like note: it is written in place and ends a block.
        /// </summary>
        private IEnumerable<SNode> OnAnnotation(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Epigraph ends a block on leave, after any blocks inside it.
        /// </summary>
        private IEnumerable<SNode> OnEpigraph(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Byline ends a block on leave.
        /// </summary>
        private IEnumerable<SNode> OnByline(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Dateline ends a block on leave.
        /// </summary>
        private IEnumerable<SNode> OnDateline(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Line group ends one block after all its line children. Lines inside it are not separated
        /// here except by br.
        /// </summary>
        private IEnumerable<SNode> OnLinegroup(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Poem ends a block after its line groups, so a poem with two linegroups gives three block
        /// ends.
        /// </summary>
        private IEnumerable<SNode> OnPoem(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Sentence markup is inline, and consecutive sentences run on within their block.
        /// </summary>
        private IEnumerable<SNode> OnSent(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Word markup is inline. Adjacent w elements get no space added by this class, so spacing
        /// depends on the text nodes between them.
        /// </summary>
        private IEnumerable<SNode> OnW(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Page number text is written into the running text at its position, with no block end to
        /// set it apart.
        /// </summary>
        private IEnumerable<SNode> OnPagenum(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Note reference text is written inline. The note it points to is not looked up or moved.
        /// </summary>
        private IEnumerable<SNode> OnNoteref(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Annotation reference is inline, like noteref.
        /// </summary>
        private IEnumerable<SNode> OnAnnoref(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Image group does not end a block, although its caption and images are walked for text
        /// and ids.
        /// </summary>
        private IEnumerable<SNode> OnImggroup(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Document title ends a block on leave, so it stands apart from the docauthor that may
        /// follow.
        /// </summary>
        private IEnumerable<SNode> OnDoctitle(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Document author ends a block on leave.
        /// </summary>
        private IEnumerable<SNode> OnDocauthor(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Cover title ends a block on leave.
        /// </summary>
        private IEnumerable<SNode> OnCovertitle(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Bridgehead is handled like a heading and ends a block.
        /// </summary>
        private IEnumerable<SNode> OnBridgehead(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// Heading element hd ends a block, like h1 through h6.
        /// </summary>
        private IEnumerable<SNode> OnHd(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// A list ends one block after its items have each ended theirs.
        /// </summary>
        private IEnumerable<SNode> OnList(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }
        /// <summary>
        /// List item component ends a block. Inside an li this gives a block end before the li's
        /// own.
        /// </summary>
        private IEnumerable<SNode> OnLic(IElement element, Epub2ContentWalkerState state)
        {
            if (element.Id is string id)
            {
                state.NewId(id);
            }

            return element.ChildNodes;
        }

        /// <summary>
        /// The leave methods below fall into two groups: empty bodies, where the tag closes
        /// silently, and one-line calls to WriteBlockEnd. Changing a tag from one group to the
        /// other is how its text is joined to or separated from the next content.
        /// </summary>
        private void OnLeaveDefaultElement(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Matches OnDefaultNode on the enter side: non-element nodes close with no output.
        /// </summary>
        private void OnLeaveDefaultNode(SNode element, Epub2ContentWalkerState state) { }

        /// <summary>
        /// Anchors close silently, so link text runs on into the following text.
        /// </summary>
        private void OnLeaveA(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveAbbr(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveAcronym(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Address closes its block so that following content starts separately.
        /// </summary>
        private void OnLeaveAddress(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveBdo(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Blockquote closes its own block after the blocks of its paragraphs.
        /// </summary>
        private void OnLeaveBlockquote(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// br's only output happens on enter, in OnBr.
        /// </summary>
        private void OnLeaveBr(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Caption closes silently, leaving separation to the next table part or image group
        /// content.
        /// </summary>
        private void OnLeaveCaption(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveCite(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveCode(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveCol(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveColgroup(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// dd closes a block, which separates each description from the next term.
        /// </summary>
        private void OnLeaveDd(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveDfn(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// div closes a block even when it holds only inline text.
        /// </summary>
        private void OnLeaveDiv(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// dl closes after its terms and descriptions, adding one more block end.
        /// </summary>
        private void OnLeaveDl(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// dt closes a block, which separates the term from its dd.
        /// </summary>
        private void OnLeaveDt(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveEm(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Each heading rank closes with one block end, so the six lines below behave the same.
        /// </summary>
        private void OnLeaveH1(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveH2(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveH3(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveH4(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveH5(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveH6(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// head closes silently, so any text written under it is followed directly by the book
        /// content.
        /// </summary>
        private void OnLeaveHead(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveImg(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveKbd(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// li closes a block per item, keeping items apart.
        /// </summary>
        private void OnLeaveLi(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveLink(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveMeta(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Paragraph closes a block, the most common source of block ends in body text.
        /// </summary>
        private void OnLeaveP(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveQ(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveSamp(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveSpan(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveStrong(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveSub(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveSup(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Table closes a block after its rows and row groups have closed theirs.
        /// </summary>
        private void OnLeaveTable(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveTbody(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// Cells, rows and row groups each close a block, so table content is written as a run of
        /// separate blocks.
        /// </summary>
        private void OnLeaveTd(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveTfoot(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveTh(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveThead(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// title closes silently, so it differs from doctitle and covertitle, which close blocks.
        /// </summary>
        private void OnLeaveTitle(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveTr(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// The document root and book close silently, adding nothing after the last section's block
        /// end.
        /// </summary>
        private void OnLeaveDtbook(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveBook(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Each matter section closes one block after its contents.
        /// </summary>
        private void OnLeaveFrontmatter(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveBodymatter(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveRearmatter(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// Each section element closes one block, so a nested depth of n sections adds n block ends
        /// across their leaves.
        /// </summary>
        private void OnLeaveLevel(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveLevel1(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveLevel2(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveLevel3(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveLevel4(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveLevel5(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveLevel6(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// Line and line number close silently, leaving separation to linegroup, poem or br.
        /// </summary>
        private void OnLeaveLine(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveLinenum(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Author closes a block, unlike the inline tags around it.
        /// </summary>
        private void OnLeaveAuthor(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// Notes, sidebars and other asides each close a block after their content.
        /// </summary>
        private void OnLeaveProdnote(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveSidebar(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveNote(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveAnnotation(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveEpigraph(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveByline(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveDateline(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// Line group and poem close blocks, which are the only separators verse gets on leave.
        /// </summary>
        private void OnLeaveLinegroup(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeavePoem(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// Sentence, word, page number and reference tags close silently as inline text.
        /// </summary>
        private void OnLeaveSent(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveW(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeavePagenum(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveNoteref(IElement element, Epub2ContentWalkerState state) { }
        private void OnLeaveAnnoref(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Image group closes silently, so its caption text joins whatever follows the group.
        /// </summary>
        private void OnLeaveImggroup(IElement element, Epub2ContentWalkerState state) { }
        /// <summary>
        /// Title-page tags each close a block.
        /// </summary>
        private void OnLeaveDoctitle(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveDocauthor(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveCovertitle(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// Bridgehead and hd close a block like numbered headings.
        /// </summary>
        private void OnLeaveBridgehead(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveHd(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        /// <summary>
        /// List and list item component each close a block, so list content ends with one block end
        /// per nesting element.
        /// </summary>
        private void OnLeaveList(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
        private void OnLeaveLic(IElement element, Epub2ContentWalkerState state) => state.WriteBlockEnd();
    }
}
