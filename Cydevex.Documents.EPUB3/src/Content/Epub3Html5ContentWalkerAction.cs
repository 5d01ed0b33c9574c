/*
 * Turns an HTML content document into reading text by serving as the per-node callback of a tree
 * walker over AngleSharp nodes. OnEnter sorts each node into element, text node or other. Elements
 * go by exact local name to one handler each, which may register the element's id or write a
 * break, and which returns the child nodes the walk should continue with. OnLeave dispatches on
 * the same names to handlers that may close a block. The class has no fields: every effect goes
 * through the Epub3Html5ContentWalkerState passed in, which also supplies the ruby mode, so one
 * instance can serve any number of states.
 */
using AngleSharp.Dom;
using Cydevex.Extensions.TreeWalker;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.EPUB3.Content
{
	/// <summary>
	/// Maps each HTML element to what it adds to the reading text. On enter, every listed element
	/// records its id and, except script and style, returns its children; br and hr also write a break. On leave, block-level
	/// elements write a block end after their content. Inline elements, table rows and cells, form
	/// controls, and most embedded elements write nothing on leave, so text in adjacent inline
	/// elements runs together with no separator. Ruby is the only element whose children are
	/// filtered, by Epub3RubyMode.
	/// </summary>
	public sealed class Epub3Html5ContentWalkerAction : IWalkerAction<INode, Epub3Html5ContentWalkerState>
	{
		/// <summary>@inheritdoc /></summary>
		public IEnumerable<INode> OnEnter(INode target, Epub3Html5ContentWalkerState state)
		{
			// The element test comes first. IText and other non-element nodes fail it and go to
			// OnEnterNode, so text is never dispatched by name.
			if (target is IElement ele)
			{
				// Whatever this returns is handed back to the walker unchanged. An empty sequence
				// means the element's subtree is not entered, which is how script and style are
				// kept out of the text.
				return OnEnterElement(ele, state);
			}
			else
			{
				// Text nodes are written here and yield no children. Every other non-element node
				// yields nothing, including a document or fragment node, so if the walker hands an
				// IDocument to OnEnter, nothing beneath it is reached.
				return OnEnterNode(target, state);
			}
		}

		/// <summary>@inheritdoc /></summary>
		public void OnLeave(INode target, Epub3Html5ContentWalkerState state)
		{
			// Leave is split the same way as enter. Only elements can have a leave effect, because
			// every non-element node goes to an empty handler.
			if (target is IElement ele)
			{
				// Only the element's own name is looked at here, not how its children were
				// filtered on enter, so a ruby or script still goes through its own leave handler.
				OnLeaveElement(ele, state);
			}
			else
			{
				// Text nodes end up here too. Nothing is written after a text node, so any
				// separation between text runs comes only from element handlers.
				OnLeaveDefaultNode(target, state);
			}
		}

		/// <summary>
		/// The match is an ordinary case-sensitive string comparison on LocalName. An element whose
		/// name reaches this code as "P" or "Div" misses its case and falls to OnDefaultElement,
		/// which walks children but neither records an id nor, on leave, ends a block. Each name
		/// here must also be listed in OnLeaveElement if it needs a leave effect; nothing ties the
		/// two switches together.
		/// </summary>
		private IEnumerable<INode> OnEnterElement(IElement element, Epub3Html5ContentWalkerState state)
			=> element.LocalName switch
			{
				"a" => OnA(element, state),
				"abbr" => OnAbbr(element, state),
				"address" => OnAddress(element, state),
				"area" => OnArea(element, state),
				"article" => OnArticle(element, state),
				"aside" => OnAside(element, state),
				"audio" => OnAudio(element, state),
				"b" => OnB(element, state),
				"base" => OnBase(element, state),
				"bdo" => OnBdo(element, state),
				"blockquote" => OnBlockquote(element, state),
				"body" => OnBody(element, state),
				"br" => OnBr(element, state),
				"button" => OnButton(element, state),
				"canvas" => OnCanvas(element, state),
				"caption" => OnCaption(element, state),
				"cite" => OnCite(element, state),
				"code" => OnCode(element, state),
				"col" => OnCol(element, state),
				"colgroup" => OnColgroup(element, state),
				"command" => OnCommand(element, state),
				"datalist" => OnDatalist(element, state),
				"dd" => OnDd(element, state),
				"del" => OnDel(element, state),
				"details" => OnDetails(element, state),
				"dfn" => OnDfn(element, state),
				"div" => OnDiv(element, state),
				"dl" => OnDl(element, state),
				"dt" => OnDt(element, state),
				"em" => OnEm(element, state),
				"embed" => OnEmbed(element, state),
				"fieldset" => OnFieldset(element, state),
				"figcaption" => OnFigcaption(element, state),
				"figure" => OnFigure(element, state),
				"footer" => OnFooter(element, state),
				"form" => OnForm(element, state),
				"h1" => OnH1(element, state),
				"h2" => OnH2(element, state),
				"h3" => OnH3(element, state),
				"h4" => OnH4(element, state),
				"h5" => OnH5(element, state),
				"h6" => OnH6(element, state),
				"head" => OnHead(element, state),
				"header" => OnHeader(element, state),
				"hgroup" => OnHgroup(element, state),
				"hr" => OnHr(element, state),
				"html" => OnHtml(element, state),
				"i" => OnI(element, state),
				"iframe" => OnIframe(element, state),
				"img" => OnImg(element, state),
				"input" => OnInput(element, state),
				"ins" => OnIns(element, state),
				"kbd" => OnKbd(element, state),
				"keygen" => OnKeygen(element, state),
				"label" => OnLabel(element, state),
				"legend" => OnLegend(element, state),
				"li" => OnLi(element, state),
				"link" => OnLink(element, state),
				"map" => OnMap(element, state),
				"main" => OnMain(element, state),
				"mark" => OnMark(element, state),
				"menu" => OnMenu(element, state),
				"meta" => OnMeta(element, state),
				"meter" => OnMeter(element, state),
				"nav" => OnNav(element, state),
				"noscript" => OnNoscript(element, state),
				"object" => OnObject(element, state),
				"ol" => OnOl(element, state),
				"optgroup" => OnOptgroup(element, state),
				"option" => OnOption(element, state),
				"output" => OnOutput(element, state),
				"p" => OnP(element, state),
				"param" => OnParam(element, state),
				"pre" => OnPre(element, state),
				"progress" => OnProgress(element, state),
				"q" => OnQ(element, state),
				"rp" => OnRp(element, state),
				"rt" => OnRt(element, state),
				"ruby" => OnRuby(element, state),
				"s" => OnS(element, state),
				"samp" => OnSamp(element, state),
				"script" => OnScript(element, state),
				"section" => OnSection(element, state),
				"select" => OnSelect(element, state),
				"small" => OnSmall(element, state),
				"source" => OnSource(element, state),
				"span" => OnSpan(element, state),
				"strong" => OnStrong(element, state),
				"style" => OnStyle(element, state),
				"sub" => OnSub(element, state),
				"summary" => OnSummary(element, state),
				"sup" => OnSup(element, state),
				"table" => OnTable(element, state),
				"tbody" => OnTbody(element, state),
				"td" => OnTd(element, state),
				"textarea" => OnTextarea(element, state),
				"tfoot" => OnTfoot(element, state),
				"th" => OnTh(element, state),
				"thead" => OnThead(element, state),
				"time" => OnTime(element, state),
				"title" => OnTitle(element, state),
				"tr" => OnTr(element, state),
				"ul" => OnUl(element, state),
				"var" => OnVar(element, state),
				"video" => OnVideo(element, state),
				"wbr" => OnWbr(element, state),
				_ => OnDefaultElement(element, state),
			};

		/// <summary>
		/// IText is matched by type, so any node implementing it is written as text. Comment nodes
		/// are not IText in AngleSharp and fall to the empty default.
		/// </summary>
		private IEnumerable<INode> OnEnterNode(INode node, Epub3Html5ContentWalkerState state)
				=> node switch
				{
					IText tn => OnTextNode(tn, state),
					_ => OnDefaultNode(node, state),
				};

		/// <summary>
		/// Mirrors the name list in OnEnterElement. A name present in one switch but missing from
		/// the other gets the default on that side: no id on enter, no block end on leave.
		/// </summary>
		private void OnLeaveElement(IElement element, Epub3Html5ContentWalkerState state)
		{
			// Example: <p>a</p><p>b</p> reaches OnLeaveP twice, giving a, block end, b, block end.
			// The same text in two span elements gives ab with nothing written between.
			switch (element.LocalName)
			{
				case "a":
					OnLeaveA(element, state);
					break;
				case "abbr":
					OnLeaveAbbr(element, state);
					break;
				case "address":
					OnLeaveAddress(element, state);
					break;
				case "area":
					OnLeaveArea(element, state);
					break;
				case "article":
					OnLeaveArticle(element, state);
					break;
				case "aside":
					OnLeaveAside(element, state);
					break;
				case "audio":
					OnLeaveAudio(element, state);
					break;
				case "b":
					OnLeaveB(element, state);
					break;
				case "base":
					OnLeaveBase(element, state);
					break;
				case "bdo":
					OnLeaveBdo(element, state);
					break;
				case "blockquote":
					OnLeaveBlockquote(element, state);
					break;
				case "body":
					OnLeaveBody(element, state);
					break;
				// br wrote its break on enter, so its leave handler is empty and the break is not
				// repeated.
				case "br":
					OnLeaveBr(element, state);
					break;
				case "button":
					OnLeaveButton(element, state);
					break;
				case "canvas":
					OnLeaveCanvas(element, state);
					break;
				case "caption":
					OnLeaveCaption(element, state);
					break;
				case "cite":
					OnLeaveCite(element, state);
					break;
				case "code":
					OnLeaveCode(element, state);
					break;
				case "col":
					OnLeaveCol(element, state);
					break;
				case "colgroup":
					OnLeaveColgroup(element, state);
					break;
				case "command":
					OnLeaveCommand(element, state);
					break;
				case "datalist":
					OnLeaveDatalist(element, state);
					break;
				case "dd":
					OnLeaveDd(element, state);
					break;
				case "del":
					OnLeaveDel(element, state);
					break;
				case "details":
					OnLeaveDetails(element, state);
					break;
				case "dfn":
					OnLeaveDfn(element, state);
					break;
				case "div":
					OnLeaveDiv(element, state);
					break;
				case "dl":
					OnLeaveDl(element, state);
					break;
				case "dt":
					OnLeaveDt(element, state);
					break;
				case "em":
					OnLeaveEm(element, state);
					break;
				case "embed":
					OnLeaveEmbed(element, state);
					break;
				case "fieldset":
					OnLeaveFieldset(element, state);
					break;
				case "figcaption":
					OnLeaveFigcaption(element, state);
					break;
				case "figure":
					OnLeaveFigure(element, state);
					break;
				case "footer":
					OnLeaveFooter(element, state);
					break;
				case "form":
					OnLeaveForm(element, state);
					break;
				case "h1":
					OnLeaveH1(element, state);
					break;
				case "h2":
					OnLeaveH2(element, state);
					break;
				case "h3":
					OnLeaveH3(element, state);
					break;
				case "h4":
					OnLeaveH4(element, state);
					break;
				case "h5":
					OnLeaveH5(element, state);
					break;
				case "h6":
					OnLeaveH6(element, state);
					break;
				case "head":
					OnLeaveHead(element, state);
					break;
				case "header":
					OnLeaveHeader(element, state);
					break;
				case "hgroup":
					OnLeaveHgroup(element, state);
					break;
				// hr is the one element with effects on both sides. A lone <hr/> yields a break on
				// enter, then a block end from this case.
				case "hr":
					OnLeaveHr(element, state);
					break;
				case "html":
					OnLeaveHtml(element, state);
					break;
				case "i":
					OnLeaveI(element, state);
					break;
				case "iframe":
					OnLeaveIframe(element, state);
					break;
				case "img":
					OnLeaveImg(element, state);
					break;
				case "input":
					OnLeaveInput(element, state);
					break;
				case "ins":
					OnLeaveIns(element, state);
					break;
				case "kbd":
					OnLeaveKbd(element, state);
					break;
				case "keygen":
					OnLeaveKeygen(element, state);
					break;
				case "label":
					OnLeaveLabel(element, state);
					break;
				case "legend":
					OnLeaveLegend(element, state);
					break;
				case "li":
					OnLeaveLi(element, state);
					break;
				case "link":
					OnLeaveLink(element, state);
					break;
				case "map":
					OnLeaveMap(element, state);
					break;
				case "main":
					OnLeaveMain(element, state);
					break;
				case "mark":
					OnLeaveMark(element, state);
					break;
				case "menu":
					OnLeaveMenu(element, state);
					break;
				case "meta":
					OnLeaveMeta(element, state);
					break;
				case "meter":
					OnLeaveMeter(element, state);
					break;
				case "nav":
					OnLeaveNav(element, state);
					break;
				case "noscript":
					OnLeaveNoscript(element, state);
					break;
				case "object":
					OnLeaveObject(element, state);
					break;
				case "ol":
					OnLeaveOl(element, state);
					break;
				case "optgroup":
					OnLeaveOptgroup(element, state);
					break;
				case "option":
					OnLeaveOption(element, state);
					break;
				case "output":
					OnLeaveOutput(element, state);
					break;
				case "p":
					OnLeaveP(element, state);
					break;
				case "param":
					OnLeaveParam(element, state);
					break;
				case "pre":
					OnLeavePre(element, state);
					break;
				case "progress":
					OnLeaveProgress(element, state);
					break;
				case "q":
					OnLeaveQ(element, state);
					break;
				case "rp":
					OnLeaveRp(element, state);
					break;
				case "rt":
					OnLeaveRt(element, state);
					break;
				// Leaving ruby writes nothing whatever the ruby mode, so ruby output runs straight
				// into the surrounding sentence.
				case "ruby":
					OnLeaveRuby(element, state);
					break;
				case "s":
					OnLeaveS(element, state);
					break;
				case "samp":
					OnLeaveSamp(element, state);
					break;
				// If the walker calls OnLeave for script or style, both handlers are empty.
				// Returning no children on enter is the only thing that keeps their text out.
				case "script":
					OnLeaveScript(element, state);
					break;
				case "section":
					OnLeaveSection(element, state);
					break;
				case "select":
					OnLeaveSelect(element, state);
					break;
				case "small":
					OnLeaveSmall(element, state);
					break;
				case "source":
					OnLeaveSource(element, state);
					break;
				case "span":
					OnLeaveSpan(element, state);
					break;
				case "strong":
					OnLeaveStrong(element, state);
					break;
				case "style":
					OnLeaveStyle(element, state);
					break;
				case "sub":
					OnLeaveSub(element, state);
					break;
				case "summary":
					OnLeaveSummary(element, state);
					break;
				case "sup":
					OnLeaveSup(element, state);
					break;
				case "table":
					OnLeaveTable(element, state);
					break;
				case "tbody":
					OnLeaveTbody(element, state);
					break;
				case "td":
					OnLeaveTd(element, state);
					break;
				case "textarea":
					OnLeaveTextarea(element, state);
					break;
				case "tfoot":
					OnLeaveTfoot(element, state);
					break;
				case "th":
					OnLeaveTh(element, state);
					break;
				case "thead":
					OnLeaveThead(element, state);
					break;
				case "time":
					OnLeaveTime(element, state);
					break;
				case "title":
					OnLeaveTitle(element, state);
					break;
				case "tr":
					OnLeaveTr(element, state);
					break;
				case "ul":
					OnLeaveUl(element, state);
					break;
				case "var":
					OnLeaveVar(element, state);
					break;
				case "video":
					OnLeaveVideo(element, state);
					break;
				case "wbr":
					OnLeaveWbr(element, state);
					break;
				// Unlisted names such as svg, math, u or template end up here and write nothing,
				// even when they hold block-like content.
				default:
					OnLeaveDefaultElement(element, state);
					break;
			}
		}

		/// <summary>
		/// Unlisted elements are transparent: their children are walked in document order, but
		/// their id is never passed to NewId, so a link target on, say, an svg or u element is not
		/// registered.
		/// </summary>
		private IEnumerable<INode> OnDefaultElement(IElement element, Epub3Html5ContentWalkerState state)
			=> element.ChildNodes;
		
		/// <summary>
		/// Receives the whole IText node rather than its string, so any whitespace handling belongs
		/// to the state. Text has no children, so the empty sequence ends this branch.
		/// </summary>
		private IEnumerable<INode> OnTextNode(IText text, Epub3Html5ContentWalkerState state)
		{
			state.WriteTextNode(text);
			return Enumerable.Empty<INode>();
		}

		/// <summary>
		/// Comments, doctype and processing-instruction nodes, and any document or fragment node,
		/// add nothing and hide their subtree.
		/// </summary>
		private IEnumerable<INode> OnDefaultNode(INode node, Epub3Html5ContentWalkerState state)
			=> Enumerable.Empty<INode>();

		/// <summary>
		/// Pattern shared by the listed handlers: register the id, then return ChildNodes so the
		/// walk continues into the element. Because this happens on enter, NewId for an element is
		/// always called before any of its own text reaches WriteTextNode. The href attribute is
		/// never read; a link adds only its text nodes.
		/// </summary>
		private IEnumerable<INode> OnA(IElement element, Epub3Html5ContentWalkerState state)
		{
			// The { } pattern filters out only null. An id attribute that is present but blank is
			// still a non-null string and is passed to NewId.
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnAbbr(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnAddress(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// alt and href are attributes, which ChildNodes does not include, so area adds nothing
		/// beyond its id.
		/// </summary>
		private IEnumerable<INode> OnArea(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnArticle(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnAside(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Fallback content inside audio is walked and written as text. Its source children add
		/// only their ids.
		/// </summary>
		private IEnumerable<INode> OnAudio(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnB(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnBase(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnBdo(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnBlockquote(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// body is walked like any container. It neither writes anything nor ends a block, so the
		/// first text inside body follows directly after whatever head added.
		/// </summary>
		private IEnumerable<INode> OnBody(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// The break is written on enter, after the id, so text before and after the br falls on
		/// either side of it: a&lt;br/&gt;b gives a, break, b.
		/// </summary>
		private IEnumerable<INode> OnBr(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			state.WriteBreak();
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnButton(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Fallback content in canvas is walked as text. Unlike img, embed, iframe and object,
		/// canvas ends a block on leave.
		/// </summary>
		private IEnumerable<INode> OnCanvas(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Caption text is written, but caption writes nothing on leave, so it runs into the first
		/// cell's text unless whitespace nodes sit between them.
		/// </summary>
		private IEnumerable<INode> OnCaption(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnCite(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnCode(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnCol(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnColgroup(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnCommand(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnDatalist(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnDd(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Deleted text is not dropped. del, ins and s all return their children, so both the old
		/// and the new wording end up in the reading text.
		/// </summary>
		private IEnumerable<INode> OnDel(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Everything inside details is walked whether the disclosure is open or closed; its open
		/// attribute is not read.
		/// </summary>
		private IEnumerable<INode> OnDetails(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnDfn(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnDiv(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnDl(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnDt(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnEm(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// embed's src is not followed. The handler records the id and walks whatever child nodes
		/// the element has.
		/// </summary>
		private IEnumerable<INode> OnEmbed(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnFieldset(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnFigcaption(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnFigure(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnFooter(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnForm(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Headings register their id before their text is written. Each of h1 to h6 ends a block
		/// on leave.
		/// </summary>
		private IEnumerable<INode> OnH1(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnH2(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnH3(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnH4(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnH5(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnH6(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// head is entered like body, so its children are walked too. Text inside title reaches
		/// WriteTextNode, while meta, link and base add at most their ids.
		/// </summary>
		private IEnumerable<INode> OnHead(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnHeader(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnHgroup(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// hr writes a break here and a block end in OnLeaveHr. It is the only element that does
		/// both.
		/// </summary>
		private IEnumerable<INode> OnHr(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			state.WriteBreak();
			return element.ChildNodes;
		}

		/// <summary>
		/// html is a plain container. If the walk starts here, head and body are both entered, in
		/// document order.
		/// </summary>
		private IEnumerable<INode> OnHtml(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnI(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// The document named by an iframe's src is not loaded or walked. Only child nodes inside
		/// the iframe element itself are walked.
		/// </summary>
		private IEnumerable<INode> OnIframe(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Alt text is an attribute and is not in ChildNodes, so an image adds only its id and
		/// never a text substitute.
		/// </summary>
		private IEnumerable<INode> OnImg(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// The value attribute of an input is not read; only the id is recorded.
		/// </summary>
		private IEnumerable<INode> OnInput(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnIns(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnKbd(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnKeygen(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnLabel(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnLegend(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// No list marker or number is written for li. It adds only its text and, on leave, a block
		/// end.
		/// </summary>
		private IEnumerable<INode> OnLi(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnLink(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnMap(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnMain(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnMark(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnMenu(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnMeta(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Only text nested inside meter is written, not its value, min or max attributes.
		/// </summary>
		private IEnumerable<INode> OnMeter(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnNav(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnNoscript(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Fallback content between object tags is walked and written. Its param children add only
		/// ids.
		/// </summary>
		private IEnumerable<INode> OnObject(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// The start and type attributes of ol are not read, and no numbering is produced.
		/// </summary>
		private IEnumerable<INode> OnOl(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnOptgroup(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnOption(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnOutput(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Handles p exactly like any other listed element on enter. Its separation from the next
		/// block comes entirely from OnLeaveP.
		/// </summary>
		private IEnumerable<INode> OnP(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnParam(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// pre gets no special treatment on enter and differs from p in no way here. Its text nodes
		/// go to WriteTextNode like any others.
		/// </summary>
		private IEnumerable<INode> OnPre(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnProgress(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// No quotation marks are added for q; only its text nodes are written, so
		/// &lt;q&gt;yes&lt;/q&gt; gives just yes.
		/// </summary>
		private IEnumerable<INode> OnQ(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Reached for rp only when OnRuby does not filter it out, which is in Reading mode or any
		/// mode other than Word, or when rp sits outside a ruby. Its text is then written.
		/// </summary>
		private IEnumerable<INode> OnRp(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Only OnRuby filters by mode, so an rt that is not a direct child of ruby is walked and
		/// written in every mode.
		/// </summary>
		private IEnumerable<INode> OnRt(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Only direct children are filtered. Annotations one level down, such as an rt inside an
		/// rtc (an unlisted element), are kept even in Word mode. Reading removes only bare text
		/// nodes, so base text wrapped in an element such as rb or span survives in both modes.
		/// Whitespace text nodes between annotations are dropped in Reading mode.
		/// </summary>
		private IEnumerable<INode> OnRuby(IElement element, Epub3Html5ContentWalkerState state)
		{
			// The id is registered before any filtering, so a ruby's id reaches NewId in every
			// mode.
			if (element.Id is { } id)
				state.NewId(id);
			// Trace with <ruby>base<rp>(</rp><rt>read</rt><rp>)</rp></ruby>. Word removes the rt
			// and rp elements and leaves the text node, giving base. Reading removes the bare text
			// node and keeps rp and rt, giving (read). Any other mode keeps all children, giving
			// base(read). The mode is read when OnRuby runs, but the Where predicates run only as
			// the walker enumerates the result.
			return state.Epub3RubyMode switch
			{
				Epub3RubyMode.Word => element.ChildNodes.Where(x => !(x is IElement e && e.LocalName == "rt")).Where(x => !(x is IElement e && e.LocalName == "rp")),
				Epub3RubyMode.Reading => element.ChildNodes.Where(x => !(x is IText)),
				_ => element.ChildNodes,
			};
		}

		private IEnumerable<INode> OnS(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnSamp(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// The id is still registered, but the empty result keeps the script's text node from
		/// reaching WriteTextNode.
		/// </summary>
		private IEnumerable<INode> OnScript(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return Enumerable.Empty<INode>();
		}

		private IEnumerable<INode> OnSection(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// All option and optgroup children are walked, selected or not, so the text of every
		/// option is written.
		/// </summary>
		private IEnumerable<INode> OnSelect(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnSmall(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnSource(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// The typical inline container: id on enter, nothing on leave.
		/// </summary>
		private IEnumerable<INode> OnSpan(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnStrong(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Works like script: the CSS text inside style is skipped by returning no children.
		/// </summary>
		private IEnumerable<INode> OnStyle(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return Enumerable.Empty<INode>();
		}

		private IEnumerable<INode> OnSub(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnSummary(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnSup(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Cells add no separator.
		/// &lt;tr&gt;&lt;td&gt;a&lt;/td&gt;&lt;td&gt;b&lt;/td&gt;&lt;/tr&gt;&lt;tr&gt;&lt;td&gt;c&lt;/td&gt;&lt;/tr&gt;
		/// yields abc, apart from any whitespace text nodes between the tags, and then a single
		/// block end when the table is left.
		/// </summary>
		private IEnumerable<INode> OnTable(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnTbody(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnTd(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// The initial text of a textarea is a child text node, so it is written like body text.
		/// </summary>
		private IEnumerable<INode> OnTextarea(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnTfoot(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Header cells are handled exactly like td on both enter and leave.
		/// </summary>
		private IEnumerable<INode> OnTh(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnThead(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// The datetime attribute is not read; only the visible text of time is written.
		/// </summary>
		private IEnumerable<INode> OnTime(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Title text is written and is not followed by a block end, since neither title nor head
		/// closes one.
		/// </summary>
		private IEnumerable<INode> OnTitle(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnTr(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnUl(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		private IEnumerable<INode> OnVar(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Fallback content is walked as for audio, but video, unlike audio, ends a block on leave.
		/// </summary>
		private IEnumerable<INode> OnVideo(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// wbr writes nothing, so a word split with wbr is joined back: long&lt;wbr/&gt;word gives
		/// longword.
		/// </summary>
		private IEnumerable<INode> OnWbr(IElement element, Epub3Html5ContentWalkerState state)
		{
			if (element.Id is { } id)
				state.NewId(id);
			return element.ChildNodes;
		}

		/// <summary>
		/// Leaving an unlisted element writes nothing, so text inside an unknown block-level
		/// element runs into whatever follows it.
		/// </summary>
		private void OnLeaveDefaultElement(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Reached for text, comment and every other non-element node. Leaving them never writes
		/// anything.
		/// </summary>
		private void OnLeaveDefaultNode(INode element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// An a element writes nothing here, so a note reference such as word&lt;a&gt;1&lt;/a&gt;
		/// becomes word1.
		/// </summary>
		private void OnLeaveA(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveAbbr(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveAddress(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveArea(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveArticle(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveAside(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveAudio(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveB(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveBase(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveBdo(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// A blockquote holding p elements writes two block ends in a row at its close: one from
		/// the last p, then one from the blockquote.
		/// </summary>
		private void OnLeaveBlockquote(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		/// <summary>
		/// body and html end no block. The final block end comes from the last block element inside
		/// body, so loose text after it is left without one.
		/// </summary>
		private void OnLeaveBody(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Empty because br wrote its break on enter.
		/// </summary>
		private void OnLeaveBr(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveButton(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveCanvas(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveCaption(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveCite(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveCode(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveCol(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveColgroup(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveCommand(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveDatalist(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// In a definition list dt, dd and dl each end a block, so
		/// &lt;dl&gt;&lt;dt&gt;t&lt;/dt&gt;&lt;dd&gt;d&lt;/dd&gt;&lt;/dl&gt; gives t, block end, d,
		/// block end, block end.
		/// </summary>
		private void OnLeaveDd(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveDel(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// details writes nothing and neither does summary, so the summary text runs into the
		/// disclosed content unless that content starts with a block element.
		/// </summary>
		private void OnLeaveDetails(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveDfn(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Nested divs each end a block: &lt;div&gt;&lt;div&gt;x&lt;/div&gt;&lt;/div&gt; gives x
		/// followed by two block ends.
		/// </summary>
		private void OnLeaveDiv(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveDl(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveDt(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveEm(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveEmbed(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveFieldset(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveFigcaption(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveFigure(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveFooter(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveForm(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveH1(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveH2(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveH3(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveH4(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveH5(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveH6(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		/// <summary>
		/// No block end after head, so title text is followed directly by the first text in body.
		/// </summary>
		private void OnLeaveHead(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveHeader(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		/// <summary>
		/// hgroup itself ends no block; each heading inside it ends its own.
		/// </summary>
		private void OnLeaveHgroup(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Completes the pair for hr: a break on enter, then this block end.
		/// </summary>
		private void OnLeaveHr(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveHtml(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveI(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveIframe(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveImg(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveInput(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveIns(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveKbd(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveKeygen(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveLabel(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveLegend(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// An li and its ul or ol both end blocks:
		/// &lt;ul&gt;&lt;li&gt;a&lt;/li&gt;&lt;li&gt;b&lt;/li&gt;&lt;/ul&gt; gives a, block end, b,
		/// block end, block end.
		/// </summary>
		private void OnLeaveLi(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveLink(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveMap(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveMain(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveMark(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// menu ends no block, although ul and ol do. Its li children still end theirs.
		/// </summary>
		private void OnLeaveMenu(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveMeta(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveMeter(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveNav(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		/// <summary>
		/// noscript content was walked on enter and is closed as a block here.
		/// </summary>
		private void OnLeaveNoscript(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		/// <summary>
		/// Fallback content in object is not closed as a block, unlike in canvas.
		/// </summary>
		private void OnLeaveObject(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveOl(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveOptgroup(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Options write nothing, so the option texts of a select join: options one and two give
		/// onetwo, apart from whitespace nodes.
		/// </summary>
		private void OnLeaveOption(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveOutput(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Text in consecutive p elements is separated only by this call.
		/// </summary>
		private void OnLeaveP(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveParam(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeavePre(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveProgress(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveQ(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveRp(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveRt(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Nothing is written here in any mode, so x&lt;ruby&gt;...&lt;/ruby&gt;y in Word mode
		/// gives x, the base text and y with no separator.
		/// </summary>
		private void OnLeaveRuby(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveS(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveSamp(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Empty; script and style are handled entirely on enter.
		/// </summary>
		private void OnLeaveScript(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveSection(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveSelect(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveSmall(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveSource(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveSpan(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveStrong(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveStyle(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveSub(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveSummary(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveSup(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// This is the only block end for a table's rows, since tr, td, th, thead and tbody write
		/// nothing.
		/// </summary>
		private void OnLeaveTable(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveTbody(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveTd(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveTextarea(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// tfoot ends a block but thead and tbody do not, so footer rows are set off from what
		/// follows while header rows run into the first body row.
		/// </summary>
		private void OnLeaveTfoot(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveTh(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveThead(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveTime(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveTitle(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// Rows write no separator, so the last cell of one row joins the first cell of the next.
		/// </summary>
		private void OnLeaveTr(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		private void OnLeaveUl(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		private void OnLeaveVar(IElement element, Epub3Html5ContentWalkerState state)
		{
		}

		/// <summary>
		/// video ends a block; audio does not.
		/// </summary>
		private void OnLeaveVideo(IElement element, Epub3Html5ContentWalkerState state)
		{
			state.WriteBlockEnd();
		}

		/// <summary>
		/// Empty, so wbr adds nothing on either side.
		/// </summary>
		private void OnLeaveWbr(IElement element, Epub3Html5ContentWalkerState state)
		{
		}
	}
}
