/*
 * Checks ObservableObject.SetProperty through three setters on one Probe: a change raises one
 * PropertyChanged, under the given name when one is passed, and runs the action once, while
 * setting the same value again does neither.
 */
using System.Collections.Generic;
using SOLRANEX.Core.Models;
using Xunit;

namespace SOLRANEX.Tests.Core
{
    public class ObservableObjectTests
    {
        private class Probe : ObservableObject
        {
            private string _Plain;
            private string _Named;
            private string _WithAction;
            /// <summary>
            /// Counts how many times the setters' actions ran.
            /// </summary>
            public int Runs;

            public string Plain { get => _Plain; set => SetProperty(ref _Plain, value); }
            /// <summary>
            /// Raises PropertyChanged under "Other" instead of the property's own name, then runs
            /// its action.
            /// </summary>
            public string Named { get => _Named; set => SetProperty(ref _Named, value, "Other", () => Runs++); }
            public string WithAction { get => _WithAction; set => SetProperty(ref _WithAction, value, () => Runs++); }
        }

        [Theory]
        [InlineData("Plain", "Plain", 0)]
        [InlineData("Named", "Other", 1)]
        [InlineData("WithAction", "WithAction", 1)]
        public void SetProperty_NotifiesAndRunsTheAction_OnlyWhenTheValueChanges(string property, string notified, int runs)
        {
            var probe = new Probe();
            var names = new List<string>();
            probe.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            // Reflection lets one theory drive each of the three setters by name.
            var info = typeof(Probe).GetProperty(property);

            info.SetValue(probe, "a");
            // The second, equal set must add no notice and no run, so one of each is expected in
            // total.
            info.SetValue(probe, "a");

            Assert.Equal(new[] { notified }, names);
            Assert.Equal(runs, probe.Runs);
            Assert.Equal("a", info.GetValue(probe));
        }
    }
}
