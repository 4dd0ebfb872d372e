// Stand-in for Xamarin.Forms.Platform.Android (needs Xamarin.Android, not usable here): the renderer base classes
// the app's renderers derive from, and Platform.GetRenderer.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// A renderer: the native side of one Xamarin.Forms element.
    /// </summary>
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);

        Size MinimumSizeInPixels();
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _Renderers =
            new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>
        /// The renderer the platform made for the element, or null.
        /// </summary>
        public static IVisualElementRenderer GetRenderer(VisualElement bindable)
        {
            // Renderers live in a weak table that only SetRenderer fills, so an element gives null
            // unless that call was made for it; Xamarin.Forms keeps the renderer in an attached
            // bindable property of the element instead.
            return bindable != null && _Renderers.TryGetValue(bindable, out var renderer) ? renderer : null;
        }

        internal static void SetRenderer(VisualElement bindable, IVisualElementRenderer renderer)
        {
            _Renderers.Remove(bindable);
            if (renderer != null)
            {
                _Renderers.Add(bindable, renderer);
            }
        }
    }

    /// <summary>
    /// Hands the element to the renderer (OnElementChanged) and its property changes
    /// (OnElementPropertyChanged).
    /// </summary>
    public abstract class VisualElementRenderer<TElement> : global::Android.Views.View, IVisualElementRenderer
        where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element
        {
            get { return Element; }
        }

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= _OnElementPropertyChanged;
            }

            Element = element;
            if (element != null)
            {
                element.PropertyChanged += _OnElementPropertyChanged;
            }

            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            SetElement((TElement)element);
        }

        Size IVisualElementRenderer.MinimumSizeInPixels()
        {
            return MinimumSize();
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual Size MinimumSize()
        {
            return new Size();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= _OnElementPropertyChanged;
            }

            base.Dispose(disposing);
        }

        private void _OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnElementPropertyChanged(sender, e);
        }
    }

    /// <summary>
    /// A renderer with a native control (Control), made by the subclass with CreateNativeControl
    /// and set with SetNativeControl.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        [Obsolete("ViewRenderer() is obsolete; use ViewRenderer(Context)")]
        protected ViewRenderer() : base(Forms.Context)
        {
        }

        public TNativeView Control { get; private set; }

        protected bool AutoPackage { get; set; } = true;

        protected virtual TNativeView CreateNativeControl()
        {
            return default(TNativeView);
        }

        /// <summary>
        /// Only stores the control; in Xamarin.Forms this also adds it as a child of the renderer,
        /// which there is a view group rather than the plain View it extends here.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Control?.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// An Entry as an EditText that follows the Entry's Text.
    /// </summary>
    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl()
        {
            return new EditText(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                SetNativeControl(CreateNativeControl());
            }

            // Text flows only from the Entry to the EditText; unlike the Xamarin.Forms renderer,
            // typing is not written back to Entry.Text, and no other Entry property, such as the
            // placeholder, is applied.
            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && e.PropertyName == Entry.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
        }
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this Context self, double dp)
        {
            return (float)Math.Round(dp * self.Resources.DisplayMetrics.Density);
        }
    }
}
