/*
 * Tests the Forms templates and controls: an AField subclass, SOLRANEXEntryCell, ExViewCell's tap
 * flash, RichTextView's HTML rendering, and the colour extensions. TextField puts an Entry under
 * AField's label and forwards the typed text into Value, so the base class's change hook can be
 * seen. The RichTextView tests turn the generated view tree back into text with _Rows and _Texts:
 * one string per list row, and one per label or horizontal line.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Cells;
using SOLRANEX.Forms.Extensions;
using SOLRANEX.Forms.Templates.ContentViews.RichTextViews;
using SOLRANEX.Forms.Templates.Inputs.Fields;
using SOLRANEX.Forms.Templates.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SOLRANEX.Tests.Forms
{
    /// <summary>
    /// A caller's field: an entry under the label, its text as the value.
    /// </summary>
    public class TextField : AField<string>
    {
        public TextField(string id) : base(id)
        {
            _Entry = new Entry();
            // Typing sets Value, and the bindable property then calls OnValuePropertyChanged.
            _Entry.TextChanged += (sender, e) => Value = e.NewTextValue;
            // The base layout already holds the label, so the entry becomes child 1.
            _Layout.Children.Add(_Entry);
        }

        public readonly Entry _Entry;
        public List<string> Changes { get; } = new List<string>();

        public override string Value
        {
            // Value is backed by ValueProperty, so a change goes through the bindable property and
            // reaches OnValuePropertyChanged.
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Id => _ID;

        protected override void OnValuePropertyChanged(string oldValue, string newValue)
        {
            Changes.Add(oldValue + "->" + newValue);
        }
    }

    public class TemplatesTests
    {
        public TemplatesTests()
        {
            TestPlatform.Init();
        }

        [Fact]
        public void AField_LaysOutItsLabelAndReportsValueChangesToTheSubclass()
        {
            var field = new TextField("email") { Text = "Email", Orientation = StackOrientation.Horizontal, TextColor = Color.Red };
            var layout = (StackLayout)field.Content;
            var label = (Label)layout.Children[0];

            field._Entry.Text = "a@b.c";

            Assert.Equal("email", field.Id);
            Assert.Equal("Email", label.Text);
            Assert.Equal(Color.Red, label.TextColor);
            Assert.Equal(StackOrientation.Horizontal, layout.Orientation);
            Assert.Same(field._Entry, layout.Children[1]);
            // Setting the entry text once gives exactly one change.
            Assert.Equal(new[] { "->a@b.c" }, field.Changes);

            // As markup or a binding sets it.
            field.SetValue(AField<string>.TextProperty, "Mail");
            // The label follows TextProperty even when it is set directly, without the CLR setter.
            Assert.Equal("Mail", label.Text);
        }

        [Fact]
        public void SOLRANEXEntryCell_TypedTextReachesEntryTextAndOutlivesOtherChanges()
        {
            var cell = new SOLRANEXEntryCell { Text = "Name" };
            // Single throws if the cell's layout holds no Entry or more than one.
            var entry = ((StackLayout)cell.View).Children.OfType<Entry>().Single();

            entry.Text = "bob";
            // A later property change must not reset the typed text.
            cell.EntryTextColor = Color.Red;

            Assert.Equal("bob", cell.EntryText);
            // GetValue() returns the same typed text as EntryText.
            Assert.Equal("bob", cell.GetValue());
        }

        /// <summary>
        /// The flash is the view's "OnTap" colour animation; its frames come from the platform's
        /// ticker, so the test checks that the tap starts it.
        /// </summary>
        [Theory]
        [InlineData("Red", true)]
        [InlineData("Transparent", false)]
        public void ExViewCell_FlashesItsColourWhenTapped(string colour, bool flashes)
        {
            // ColorTypeConverter turns the theory's colour name into a Color.
            var color = (Color)new ColorTypeConverter().ConvertFromInvariantString(colour);
            var rows = new ObservableCollection<string> { "row" };
            var list = new ListView
            {
                ItemsSource = rows,
                ItemTemplate = new DataTemplate(() => new ExViewCell { View = new ContentView(), BackgroundColor = color })
            };
            // On screen the platform shows the rows (their cells appear), and the rows added later.
            new FormsAppCompatActivity().LoadApplication(new Application { MainPage = new ContentPage { Content = list } });
            // A row added after loading gets a templated cell as well, so the loop covers both
            // kinds.
            rows.Add("added row");
            // A colour set before the View, as markup may do, reaches the View too.
            Assert.Equal(color, new ExViewCell { BackgroundColor = color, View = new ContentView() }.View.BackgroundColor);

            for (var index = 0; index < rows.Count; index++)
            {
                var cell = (ExViewCell)list.TemplatedItems[index];
                // This simulates a tap on the row at this index.
                list.NotifyRowTapped(index, cell);

                // The tap starts a flash, but the background colour reads back as the set colour.
                Assert.Equal(color, cell.View.BackgroundColor);
                // A transparent cell is expected not to start the "OnTap" animation.
                Assert.Equal(flashes, cell.View.AnimationIsRunning("OnTap"));
                // Cancelling stops the animation from running on after this row is checked.
                cell.View.CancelTapAnimation();
            }
        }

        [Fact]
        public void RichTextView_RendersHeadingsParagraphsListsAndATable()
        {
            var view = new RichTextView
            {
                Config = new RichTextConfig { Header1Color = Color.Red, BodyColor = Color.Black, TableHeaderTextColor = Color.Blue }
            };
            // &amp; must be decoded to a plain &, and <b> should split the paragraph into spans.
            view.Text = "<h1>Rules</h1><p>Play <b>daily</b> &amp; win</p>" +
                        "<ul><li>one</li><li>two</li></ul><ol type=\"a\"><li>x</li><li>y</li></ol>" +
                        "<table><thead><tr><th>Prize</th><th>Odds</th></tr></thead>" +
                        "<tbody><tr><td colspan=\"2\">All</td></tr><tr><td>$5</td><td>1:10</td></tr></tbody></table>";
            // One child per block, in order: heading, paragraph, unordered list, lettered list,
            // table.
            var blocks = ((StackLayout)view.Content).Children;

            var heading = (ExLabel)blocks[0];
            Assert.Equal("Rules", heading.FormattedText.ToString());
            Assert.Equal(FontAttributes.Bold, heading.FontAttributes);
            Assert.Equal(Color.Red, heading.TextColor);

            var paragraph = (ExLabel)blocks[1];
            // The bold word becomes its own span, between the plain text on each side.
            Assert.Equal(new[] { "Play ", "daily", " & win" }, paragraph.FormattedText.Spans.Select(s => s.Text));
            Assert.Equal(FontAttributes.Bold, paragraph.FormattedText.Spans[1].FontAttributes);
            Assert.Equal(Color.Black, paragraph.TextColor);

            Assert.Equal(new[] { "- one", "- two" }, _Rows(blocks[2]));
            // type="a" numbers the items with letters instead of digits.
            Assert.Equal(new[] { "a. x", "b. y" }, _Rows(blocks[3]));

            var table = (Grid)blocks[4];
            Assert.Equal(2, table.ColumnDefinitions.Count);
            // There are three rows: the header row plus the two body rows.
            Assert.Equal(3, table.RowDefinitions.Count);
            var cells = table.Children.Cast<ExLabel>().ToList();
            Assert.Equal(new[] { "Prize", "Odds", "All", "$5", "1:10" }, cells.Select(c => c.FormattedText.ToString()));
            Assert.Equal(Color.Blue, cells[0].TextColor);
            // colspan="2" spans both columns, so that row holds a single cell.
            Assert.Equal(2, Grid.GetColumnSpan(cells[2]));
            // "1:10" sits in column 1 of row 2, because the header row is row 0.
            Assert.Equal(new[] { 1, 2 }, new[] { Grid.GetColumn(cells[4]), Grid.GetRow(cells[4]) });
        }

        [Theory]
        [InlineData("<ol><li>a</li><li>b</li></ol>", "1. a|2. b")]
        [InlineData("<ul style=\"list-style-type: none\"><li>a</li></ul>", "a")]
        [InlineData("<ul><li>a<ul><li>b</li></ul></li></ul>", "- a|- b")]
        [InlineData("loose <b>text</b><h2>T</h2>", "loose text|T")]
        [InlineData("", "")]
        public void RichTextView_ListStylesNestingAndLooseText(string html, string expected)
        {
            var view = new RichTextView { Text = html };

            // The generated blocks are joined with "|" so each case fits one string.
            Assert.Equal(expected, string.Join("|", _Texts((View)view.Content)));
        }

        [Theory]
        [InlineData(1, 0.5, 0, "#ff7f00", "RGB(255,127,0)")]
        [InlineData(0, 0, 0, "#000000", "RGB(0,0,0)")]
        [InlineData(0.2, 1, 0.4, "#33ff66", "RGB(51,255,102)")]
        public void ColorExtensions_WriteTheColourAsHexAndRgb(double r, double g, double b, string hex, string rgb)
        {
            var color = new Color(r, g, b, 0.3);

            Assert.Equal(hex, color.HexConverter());
            Assert.Equal(rgb, color.RGBConverter());
        }

        private static IEnumerable<string> _Rows(View list)
        {
            // Each row is a StackLayout of labels (marker and text), joined by a space; a label
            // with no Text falls back to its formatted text.
            return ((StackLayout)list).Children.Cast<StackLayout>()
                .Select(row => string.Join(" ", row.Children.Cast<Label>().Select(l => l.Text ?? l.FormattedText.ToString())));
        }

        private static IEnumerable<string> _Texts(View view)
        {
            // A label yields one string: its Text, or else its formatted text.
            if (view is Label label)
            {
                var text = label.Text ?? label.FormattedText?.ToString();
                return new[] { text };
            }
            // A horizontal stack is one line, such as a list row, so its pieces join into one
            // string.
            if (view is StackLayout stack && stack.Orientation == StackOrientation.Horizontal)
                return new[] { string.Join(" ", stack.Children.SelectMany(_Texts)) };
            // Any other layout is walked child by child, in order.
            if (view is Layout<View> layout)
                return layout.Children.SelectMany(_Texts);
            // Other views add no text.
            return Enumerable.Empty<string>();
        }
    }
}
