/*
 * A map that keeps its Pins collection in step with a bindable pin source, a selected pin and a
 * bindable visible region. Before ItemsSource changes, the old source's change handler is detached
 * and the map is cleared back to just the selected pin. After it changes, each pin of the new
 * source is added, and a handler is attached if the source raises collection events. Setting
 * ExVisibleRegion to a non-null span moves the map there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SOLRANEX.Forms.Controls.Maps
{
    public class ExMap : Map
    {
        // ReSharper disable once ExplicitCallerInfoArgument
        public static readonly BindableProperty ExVisibleRegionProperty = BindableProperty.Create(
            nameof(ExVisibleRegion),
            typeof (MapSpan),
            typeof (ExMap),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // A null region leaves the map where it is.
                if (newValue != null)
                {
                    (bindable as ExMap)?.MoveToRegion(newValue as MapSpan);
                }
            });

        public MapSpan ExVisibleRegion
        {
            get { return (MapSpan) GetValue(ExVisibleRegionProperty); }
            set { SetValue(ExVisibleRegionProperty, value); }
        }

        // ReSharper disable once ExplicitCallerInfoArgument
        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(
            nameof(SelectedPin),
            typeof (Pin),
            typeof (ExMap),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) => { (bindable as ExMap).SetPin(oldValue as Pin, newValue as Pin); }
            );

        public Pin SelectedPin
        {
            get { return (Pin) GetValue(SelectedPinProperty); }
            set { SetValue(SelectedPinProperty, value); }
        }

        // ReSharper disable once ExplicitCallerInfoArgument
        public static BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof (IEnumerable<Pin>),
                typeof (ExMap),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => { (bindable as ExMap)?.ItemsSourceChanged(); },
                propertyChanging: (bindable, oldValue, newValue) => { (bindable as ExMap)?.ItemsSourceChanging(); });

        public IEnumerable<Pin> ItemsSource
        {
            get { return (IEnumerable<Pin>) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public void AddPin(Pin newPin)
        {
            Pins.Add(newPin);
        }

        /// <summary>
        /// The old pin is removed only while it is on the map and not one of the ItemsSource pins,
        /// and the new pin is added once; a null pin only clears the selection.
        /// </summary>
        public void SetPin(Pin oldPin, Pin newPin)
        {
            // The old selection stays when it belongs to the current source, so unselecting a
            // source pin does not remove it. Contains on ItemsSource is the LINQ extension, so a
            // plain sequence is enumerated to answer it.
            if (Pins.Contains(oldPin) && (ItemsSource == null || !ItemsSource.Contains(oldPin)))
            {
                Pins.Remove(oldPin);
            }

            // Pins already on the map are not added again, so selecting a pin that is already
            // shown adds nothing.
            if (newPin != null && !Pins.Contains(newPin))
            {
                Pins.Add(newPin);
            }
        }

        public void ItemsSourceChanged()
        {
            if (ItemsSource == null)
            {
                return;
            }

            // Pins are appended here; clearing happened in ItemsSourceChanging, which runs before
            // the value is replaced.
            foreach (var pin in ItemsSource)
            {
                Pins.Add(pin);
            }

            // Only sources that raise collection events get live updates. Any other source is
            // copied once.
            if (ItemsSource is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged) ItemsSource).CollectionChanged += ExMap_CollectionChanged;
            }
        }

        private void ItemsSourceChanging()
        {
            if (ItemsSource == null)
            {
                return;
            }

            // Detached before the source is replaced, so the old collection no longer feeds this
            // map.
            if (ItemsSource is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged) ItemsSource).CollectionChanged -= ExMap_CollectionChanged;
            }

            // Clears every pin, then restores the selected pin so that the selection survives a
            // change of source.
            Pins.Clear();

            if (SelectedPin != null)
            {
                Pins.Add(SelectedPin);
            }
        }

        private void ExMap_CollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Only additions are mirrored. Removed, replaced or reset items in the source leave
            // Pins as they are. Each new item is cast to Pin.
            if (e.NewItems != null)
            {
                lock (Pins)
                {
                    foreach (var item in e.NewItems)
                    {
                        Pins.Add((Pin) item);
                    }
                }
            }
        }
    }
}
