/*
 * Turns an HTML string into Xamarin.Forms views. Setting Text or assigning Config calls _Render,
 * which parses the HTML with HtmlAgilityPack and hands the node tree to _AddBlocks. That method
 * sends block elements to _CreateLabel, _CreateList or _CreateTable and gathers inline runs
 * through _AddSpans. All builders read the current Config for colours, and the finished stack
 * replaces Content, discarding the previous views.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Models.RichText;
using Xamarin.Forms;

namespace SOLRANEX.Forms.Templates.ContentViews.RichTextViews
{
    /// <summary>
    /// Shows simple HTML as native views: h1-h3 and p as labels (b and span inline), ul/ol as
    /// stacks of marked rows and table as a grid. Other elements show their content. The views are
    /// rebuilt whenever Text or Config changes.
    /// </summary>
    public class RichTextView : ContentView
    {
        #region Private Fields

        /// <summary>
        /// Shared by all instances; it matches any run of whitespace so _AddSpans can collapse it
        /// to one space, as HTML does.
        /// </summary>
        private static readonly Regex _Whitespace = new Regex(@"\s+");

        /// <summary>
        /// Starts as an all-default config so a render before Config is assigned still has colours
        /// to read.
        /// </summary>
        private RichTextConfig _Config = new RichTextConfig();

        #endregion


        #region Properties

        /// <summary>
        /// The change callback re-renders on every new value; null or empty text gives an empty
        /// stack.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RichTextView),
            propertyChanged: (bindable, oldValue, newValue) => ((RichTextView)bindable)._Render());

        /// <summary>
        /// The HTML to show.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The colours; never null.
        /// </summary>
        public RichTextConfig Config
        {
            get { return _Config; }
            set
            {
                // Only assigning Config re-renders. Changing a colour on the current config object
                // leaves the shown views unchanged until the next render.
                _Config = value ?? new RichTextConfig();
                _Render();
            }
        }

        #endregion


        #region Methods

        private void _Render()
        {
            var layout = new StackLayout { Spacing = 10 };
            if (!string.IsNullOrWhiteSpace(Text))
            {
                var document = new HtmlDocument();
                // The parsed top-level nodes become the document node's children. html and body,
                // when present, are walked through by the default case below.
                document.LoadHtml(Text);
                _AddBlocks(layout, document.DocumentNode);
            }
            Content = layout;
        }

        /// <summary>
        /// Adds a view for each block child of the node. Loose inline content between blocks is
        /// gathered into paragraphs.
        /// </summary>
        private void _AddBlocks(StackLayout layout, HtmlNode node)
        {
            // Gathers consecutive inline nodes, so "Hi <b>you</b>" becomes one label with two
            // spans rather than two labels.
            FormattedString loose = null;
            foreach (var child in node.ChildNodes)
            {
                var name = child.Name.ToLowerInvariant();
                if (_IsInline(child))
                {
                    loose = loose ?? new FormattedString();
                    _AddSpans(loose, child, false);
                    continue;
                }

                // Flushing before each block keeps source order: "a<p>b</p>c" gives a label a, a
                // paragraph b, then a label c.
                _AddLoose(layout, ref loose);
                switch (name)
                {
                    case "h1":
                        layout.Children.Add(_CreateLabel(LabelType.Heading1, child));
                        break;
                    case "h2":
                        layout.Children.Add(_CreateLabel(LabelType.Heading2, child));
                        break;
                    case "h3":
                        layout.Children.Add(_CreateLabel(LabelType.Heading3, child));
                        break;
                    case "p":
                        layout.Children.Add(_CreateLabel(LabelType.Paragraph, child));
                        break;
                    case "ul":
                        layout.Children.Add(_CreateList(ListType.UnOrdered, child));
                        break;
                    case "ol":
                        layout.Children.Add(_CreateList(ListType.Ordered, child));
                        break;
                    case "table":
                        layout.Children.Add(_CreateTable(child));
                        break;
                    // These nodes are dropped together with all their content.
                    case "#comment":
                    case "script":
                    case "style":
                    case "head":
                        break;
                    // Any other element, such as div or body, is unwrapped. Its children go into
                    // the same layout, and its own loose run is flushed at the end of the
                    // recursive call.
                    default:
                        _AddBlocks(layout, child);
                        break;
                }
            }
            _AddLoose(layout, ref loose);
        }

        private void _AddLoose(StackLayout layout, ref FormattedString loose)
        {
            // Runs holding only whitespace or line breaks, such as the newlines between block
            // tags, are dropped instead of becoming empty labels.
            if (loose != null && loose.Spans.Any(s => !string.IsNullOrWhiteSpace(s.Text)))
            {
                var label = _CreateLabel(LabelType.Text, null);
                label.FormattedText = loose;
                layout.Children.Add(label);
            }
            // Clears the caller's variable through ref, so the next inline node starts a new run.
            loose = null;
        }

        private static bool _IsInline(HtmlNode node)
        {
            // Only these names count as inline. Of them, _AddSpans styles only b and strong; i,
            // em, a and span pass their text on unstyled.
            switch (node.Name.ToLowerInvariant())
            {
                case "#text":
                case "b":
                case "strong":
                case "span":
                case "i":
                case "em":
                case "a":
                case "br":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A label of the given kind holding the node's inline content.
        /// </summary>
        private ExLabel _CreateLabel(LabelType type, HtmlNode node)
        {
            var label = new ExLabel();
            // The three heading levels map to the Large, Medium and Small named sizes in bold.
            // Paragraph and Text share the default body colour.
            switch (type)
            {
                case LabelType.Heading1:
                    label.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                    label.FontAttributes = FontAttributes.Bold;
                    label.TextColor = Config.Header1Color;
                    break;
                case LabelType.Heading2:
                    label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    label.FontAttributes = FontAttributes.Bold;
                    label.TextColor = Config.Header2Color;
                    break;
                case LabelType.Heading3:
                    label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    label.FontAttributes = FontAttributes.Bold;
                    label.TextColor = Config.Header3Color;
                    break;
                default:
                    label.TextColor = Config.BodyColor;
                    break;
            }

            // A null node gives an empty label, used for list markers and loose runs whose text
            // the caller sets.
            if (node != null)
            {
                var text = new FormattedString();
                // isContainer is true only for this top node. When the node is an li, the nested
                // calls skip its ul/ol children, which _CreateList draws separately.
                _AddSpans(text, node, false, true);
                label.FormattedText = text;
            }
            return label;
        }

        /// <summary>
        /// Adds the node's text as spans; b and strong make their content bold. A nested list is
        /// left to the caller.
        /// </summary>
        private void _AddSpans(FormattedString text, HtmlNode node, bool bold, bool isContainer = false)
        {
            var name = node.Name.ToLowerInvariant();
            if (name == "#text")
            {
                // Entities are decoded and each whitespace run collapsed, so "a \n  b" becomes "a
                // b". A lone space is kept, so words in neighbouring inline tags stay apart.
                var value = _Whitespace.Replace(HtmlEntity.DeEntitize(node.InnerText), " ");
                if (value.Length > 0)
                    text.Spans.Add(new Span { Text = value, FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None });
                return;
            }
            if (name == "br")
            {
                text.Spans.Add(new Span { Text = Environment.NewLine });
                return;
            }
            if (!isContainer && (name == "ul" || name == "ol"))
                return;

            // Once a b or strong is met, bold passes down to every descendant.
            bold = bold || name == "b" || name == "strong";
            foreach (var child in node.ChildNodes)
            {
                _AddSpans(text, child, bold);
            }
        }

        /// <summary>
        /// A stack of rows, each a marker and the item's text; a list inside an item follows it,
        /// indented.
        /// </summary>
        private StackLayout _CreateList(ListType type, HtmlNode node)
        {
            var style = _GetListStyle(type, node);
            var list = new StackLayout { Spacing = 4 };
            var index = 0;
            // Only li children count, so any other child neither shows nor advances the numbering.
            foreach (var item in node.ChildNodes.Where(n => n.Name.ToLowerInvariant() == "li"))
            {
                var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 6 };
                // index counts this list's items alone; a nested list, built by the recursive
                // call, starts again at its first marker.
                var marker = _GetMarker(style, index++);
                if (marker != null)
                {
                    var markerLabel = _CreateLabel(LabelType.Text, null);
                    markerLabel.Text = marker;
                    row.Children.Add(markerLabel);
                }
                var itemLabel = _CreateLabel(LabelType.Text, item);
                itemLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                row.Children.Add(itemLabel);
                list.Children.Add(row);

                // Nested lists are placed after the item's row, 20 units to the right, and can
                // nest further by recursion.
                foreach (var nested in item.ChildNodes.Where(n => n.Name.ToLowerInvariant() == "ul" || n.Name.ToLowerInvariant() == "ol"))
                {
                    var nestedList = _CreateList(nested.Name.ToLowerInvariant() == "ol" ? ListType.Ordered : ListType.UnOrdered, nested);
                    nestedList.Margin = new Thickness(20, 0, 0, 0);
                    list.Children.Add(nestedList);
                }
            }
            return list;
        }

        /// <summary>
        /// ol is numbered unless type="a"/"A" asks for letters; ul is hyphenated; a list-style of
        /// none drops the markers.
        /// </summary>
        private static ListStyle _GetListStyle(ListType type, HtmlNode node)
        {
            // Spaces are stripped and case lowered before the substring checks. "List-Style-Type:
            // Lower-Alpha" becomes "list-style-type:lower-alpha" and so matches "alpha".
            var css = node.GetAttributeValue("style", string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
            // The none check runs first, so it applies to ul as well as ol; a ul otherwise always
            // gets hyphens.
            if (css.Contains("list-style:none") || css.Contains("list-style-type:none"))
                return ListStyle.None;
            if (type == ListType.UnOrdered)
                return ListStyle.Hyphen;
            var kind = node.GetAttributeValue("type", "1");
            // "a" and "A" give the same lowercase letters, since _GetMarker always counts from
            // 'a'.
            return kind == "a" || kind == "A" || css.Contains("alpha") ? ListStyle.Alphabet : ListStyle.Numeric;
        }

        /// <summary>
        /// The marker of the item at index: "1.", "a." (then "aa." after "z."), "-" or none.
        /// </summary>
        private static string _GetMarker(ListStyle style, int index)
        {
            switch (style)
            {
                case ListStyle.Numeric:
                    return (index + 1) + ".";
                case ListStyle.Alphabet:
                    // The letter cycles every 26 items, and each cycle repeats it once more: index
                    // 0 gives "a.", 25 gives "z.", 26 gives "aa.", 27 gives "bb.", 52 gives
                    // "aaa.".
                    return new string((char)('a' + index % 26), index / 26 + 1) + ".";
                case ListStyle.Hyphen:
                    return "-";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads the table's rows (thead, tbody, tfoot or bare tr) into RichTextTableData, placing
        /// each cell in the first free column of its row with its colspan and rowspan, and lays the
        /// cells out in a grid of equal columns.
        /// </summary>
        private Grid _CreateTable(HtmlNode node)
        {
            var data = new RichTextTableData();
            // Holds each (column, row) slot already claimed, including slots that rowspans of
            // earlier rows reach down into.
            var occupied = new System.Collections.Generic.HashSet<Tuple<int, int>>();
            // Row numbers run across all sections in document order, so a tfoot written before
            // tbody is also placed before it.
            var rowIndex = 0;
            foreach (var section in node.ChildNodes.Where(n => n.NodeType == HtmlNodeType.Element))
            {
                var sectionName = section.Name.ToLowerInvariant();
                // A bare tr is a one-row section of its own; any other element contributes only
                // the tr children it directly holds.
                var rows = sectionName == "tr" ? new[] { section } : section.ChildNodes.Where(n => n.Name.ToLowerInvariant() == "tr").ToArray();
                foreach (var row in rows)
                {
                    var column = 0;
                    foreach (var cell in row.ChildNodes.Where(n => n.Name.ToLowerInvariant() == "td" || n.Name.ToLowerInvariant() == "th"))
                    {
                        // For example, if row 0 is <td rowspan=2>A</td><td>B</td>, A claims (0,0)
                        // and (0,1). In row 1 the first cell skips column 0 and lands in column 1.
                        while (occupied.Contains(Tuple.Create(column, rowIndex)))
                            column++;
                        // Spans of 0 or less count as 1.
                        var spanX = Math.Max(1, cell.GetAttributeValue("colspan", 1));
                        var spanY = Math.Max(1, cell.GetAttributeValue("rowspan", 1));
                        for (var x = 0; x < spanX; x++)
                            for (var y = 0; y < spanY; y++)
                                occupied.Add(Tuple.Create(column + x, rowIndex + y));

                        // Every cell of a thead is a header, as is any th. Header colour and bold
                        // replace the body style that _CreateLabel set.
                        var isHeader = sectionName == "thead" || cell.Name.ToLowerInvariant() == "th";
                        var label = _CreateLabel(LabelType.Text, cell);
                        label.TextColor = isHeader ? Config.TableHeaderTextColor : Config.TableBodyTextColor;
                        if (isHeader)
                            label.FontAttributes = FontAttributes.Bold;
                        data.Data.Add(new RichTextTableCell { Content = label, PosX = column, PosY = rowIndex, SpanX = spanX, SpanY = spanY });
                        column += spanX;
                        data.SetColumns(column);
                    }
                    // Rows directly under the table count as body rows, like tbody rows.
                    if (sectionName == "thead")
                        data.THeadRows++;
                    else if (sectionName == "tfoot")
                        data.TFootRows++;
                    else
                        data.TBodyRows++;
                    rowIndex++;
                }
            }

            var grid = new Grid { ColumnSpacing = 6, RowSpacing = 4 };
            // Star columns share the width equally, and auto rows take the height of their
            // content.
            for (var x = 0; x < data.Columns; x++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (var y = 0; y < data.Rows; y++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            foreach (var cell in data.Data)
            {
                grid.Children.Add(cell.Content, cell.PosX, cell.PosY);
                Grid.SetColumnSpan(cell.Content, cell.SpanX);
                Grid.SetRowSpan(cell.Content, cell.SpanY);
            }
            return grid;
        }

        #endregion
    }
}
