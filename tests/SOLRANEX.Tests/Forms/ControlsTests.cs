/*
 * Checks the shared custom controls on the test platform, without renderers: LoadingView's layer
 * over its content, ToggleButtonGroup's single selection, sticky toggle and rebuild from its
 * items, ExMap's pins and region, ExImage's tap command, ExEntry's format mask, and ExListView's
 * empty header, loading spinner and tap command. Each test builds its control in code and drives
 * it through properties or through the Send and Notify calls the platform would make.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SOLRANEX.Forms.Controls;
using SOLRANEX.Forms.Controls.Maps;
using SOLRANEX.Forms.Templates.Inputs.Toggle;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace SOLRANEX.Tests.Forms
{
    public class ControlsTests
    {
        public ControlsTests()
        {
            TestPlatform.Init();
        }

        [Fact]
        public void LoadingView_CoversItsContentWithTheLoadingLayerOnlyWhileLoading()
        {
            var first = new Label();
            var view = new LoadingView(first);
            // LoadingView's content is a grid that holds the user's content, with the loading
            // layer last.
            var grid = (Grid)((ContentView)view).Content;
            var layer = grid.Children.Last();

            Assert.Equal(new View[] { first, layer }, grid.Children);
            Assert.False(layer.IsVisible);

            view.IsLoading = true;
            var second = new Label();
            // Replacing the content swaps it inside the grid while the layer stays last and
            // therefore on top.
            view.Content = second;

            Assert.True(layer.IsVisible);
            Assert.Equal(new View[] { second, layer }, grid.Children);
        }

        [Fact]
        public void ToggleButtonGroup_KeepsOneSelectionAndTheSelectedButtonSticks()
        {
            var group = new ToggleButtonGroup();
            // A second group shows that the items collection is not shared between instances.
            var sound = new ToggleButtonGroup();
            foreach (var item in new[] { "A", "B", "C" })
                group.ItemsSource.Add(item);
            sound.ItemsSource.Add("On");
            sound.ItemsSource.Add("Off");
            var grid = (Grid)group.Content;
            // The grid holds one ToggleButton per item.
            var buttons = grid.Children.Cast<ToggleButton>().ToList();

            // Each group has its own items.
            Assert.Equal(new[] { "A", "B", "C" }, group.ItemsSource);
            Assert.Equal(new[] { "On", "Off" }, sound.ItemsSource);
            Assert.Empty(new ToggleButtonGroup().ItemsSource);

            buttons[0].SendClicked();
            Assert.True(buttons[0].IsToggled);

            buttons[2].SendClicked();
            // Clicking C moves the selection to index 2 and untoggles the other buttons.
            Assert.Equal(2, group.SelectedIndex);
            Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.IsToggled));
            Assert.Equal(group.ActiveBackgroundColor, buttons[2].BackgroundColor);

            // With StickyToggle on, clicking the selected button leaves it toggled.
            buttons[2].SendClicked();
            Assert.True(buttons[2].IsToggled);

            // A selection from code moves the sticky button: the new one ignores clicks, the old one takes them.
            group.SelectedIndex = 1;
            buttons[1].SendClicked();
            Assert.Equal(new[] { false, true, false }, buttons.Select(b => b.IsToggled));
            buttons[2].SendClicked();
            Assert.Equal(2, group.SelectedIndex);
            Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.IsToggled));

            // With sticky toggling off, the selected button untoggles when clicked.
            group.StickyToggle = false;
            buttons[2].SendClicked();
            Assert.False(buttons[2].IsToggled);

            // Cleared, re-filled or rebuilt, the grid keeps one column an item.
            group.ItemsSource.Clear();
            foreach (var item in new[] { "X", "Y", "Z" })
                group.ItemsSource.Add(item);
            // (3, 3) means three column definitions and three buttons, not six, after clearing and
            // refilling the items.
            Assert.Equal((3, 3), (grid.ColumnDefinitions.Count, grid.Children.Count));
            // A forced rebuild gives the same counts.
            group.ItemsSourceChanged();
            Assert.Equal((3, 3), (grid.ColumnDefinitions.Count, grid.Children.Count));

            // A new collection replaces the old one, which the group no longer follows.
            var old = group.ItemsSource;
            group.SetValue(ToggleButtonGroup.ItemsSourceProperty, new ObservableCollection<string> { "N" });
            old.Add("W");
            // One column and one button, for the single item N.
            Assert.Equal((1, 1), (grid.ColumnDefinitions.Count, grid.Children.Count));
        }

        [Fact]
        public void ExMap_ShowsItsSourcePinsAndTheSelectedPin()
        {
            // Every pin has the same position and is told apart by its label.
            Pin P(string label) => new Pin { Label = label, Position = new Position(1, 2) };
            var map = new ExMap();
            var source = new ObservableCollection<Pin> { P("a") };
            map.ItemsSource = source;
            // Adding to the bound ObservableCollection also adds the pin to the map.
            source.Add(P("b"));
            var selected = P("selected");
            // The selected pin is shown after the source pins.
            map.SelectedPin = selected;

            Assert.Equal(new[] { "a", "b", "selected" }, map.Pins.Select(p => p.Label));

            // A plain array as the new source replaces all the source pins, and a new selection
            // replaces the old selected pin.
            map.ItemsSource = new[] { P("c") };
            map.SelectedPin = P("other");

            Assert.Equal(new[] { "c", "other" }, map.Pins.Select(p => p.Label));

            // Selecting a source pin keeps it once; clearing the selection keeps the source pins.
            map.SelectedPin = map.Pins[0];
            map.SelectedPin = null;
            Assert.Equal(new[] { "c" }, map.Pins.Select(p => p.Label));
        }

        [Fact]
        public void ExMap_MovesToTheBoundRegion()
        {
            var map = new ExMap();
            var span = new MapSpan(new Position(42.7, -84.5), 0.1, 0.2);

            // Setting the bindable region moves the map, which then holds the very same span
            // object.
            map.ExVisibleRegion = span;

            Assert.Same(span, map.VisibleRegion);
        }

        [Fact]
        public void ExImage_TapRunsTheCommandWithItsParameter()
        {
            object received = null;
            // The image's single tap recognizer runs Command with the image's CommandParameter,
            // ignoring the null passed to the recognizer's own command.
            var image = new ExImage { CommandParameter = "Music", Command = new Command(p => received = p) };

            ((TapGestureRecognizer)image.GestureRecognizers.Single()).Command.Execute(null);

            Assert.Equal("Music", received);
        }

        /// <summary>
        /// In the mask, # keeps only digits and C keeps letters or digits, other mask characters
        /// are inserted, and input beyond the mask's length is cut off. For example ##-## on 1234
        /// gives 12-34, a dash typed in place stays (12-3), ### on 1a23b4 gives 123, and CCCC on
        /// ab!1cd drops ! to give ab1c.
        /// </summary>
        [Theory]
        [InlineData("###", "1a23b4", "123")]
        [InlineData("##-##", "1234", "12-34")]
        [InlineData("##-##", "12-3", "12-3")]
        [InlineData("CCCC", "ab!1cd", "ab1c")]
        public void ExEntry_AppliesFormatMaskWhileReactingToTextChanges(string mask, string typed, string expected)
        {
            var entry = new ExEntry { FormatMask = mask };
            entry.Text = typed;
            Assert.Equal(expected, entry.Text);

            // With ShouldReactToTextChanges off, the text is left exactly as typed.
            var passive = new ExEntry { FormatMask = mask, ShouldReactToTextChanges = false };
            passive.Text = typed;
            Assert.Equal(typed, passive.Text);
        }

        [Fact]
        public void ExListView_ShowsEmptyContentAndLoadingAndRunsTheTapCommand()
        {
            object tapped = null;
            var items = new ObservableCollection<string>();
            var empty = new Label { Text = "Nothing yet" };
            var list = new ExListView(ListViewCachingStrategy.RetainElement)
            {
                EmptyContent = empty,
                ItemsSource = items,
                LoadingIndicatorColor = Color.Blue,
                ItemTappedCommand = new Command(i => tapped = i)
            };
            // While loading, the list shows its refresh spinner in the LoadingIndicatorColor.
            list.IsLoading = true;

            // An empty items source puts EmptyContent into the header.
            Assert.Same(empty, list.Header);
            Assert.True(list.IsRefreshing);
            Assert.Equal(Color.Blue, list.RefreshControlColor);

            // Once an item exists the header is removed, and a row tap runs ItemTappedCommand with
            // that row's item.
            items.Add("row");
            list.NotifyRowTapped(0, null);

            Assert.Null(list.Header);
            Assert.Equal("row", tapped);
        }
    }
}
