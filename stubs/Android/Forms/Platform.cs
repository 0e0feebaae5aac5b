// Stand-in for Xamarin.Forms.Platform.Android (Xamarin.Forms.Platform.Android.dll): the Forms activity that
// loads the Application and enables its pages for dialogs as a page renderer would, and the renderer base
// classes 002 derives from, each keeping a native control in step with its element. A label's renderer
// attaches the label's platform effects to its native view; a list's header and footer views get the list
// as parent.
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android.FastRenderers;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(LabelRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Replaces Forms' Android renderers with thin views: loading the application marks its pages
    /// platform-enabled so page dialogs are sent, and each renderer copies only text from its
    /// element into a native field, without layout or drawing.
    /// </summary>
    public class FormsAppCompatActivity : AppCompatActivity
    {
        public void SetStatusBarColor(AColor color) { }

        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            application.DescendantAdded += (sender, e) => EnablePage(e.Element);
            application.ModalPushed += (sender, e) => EnablePage(e.Modal);
            EnablePage(application.MainPage);
            foreach (var element in application.Descendants())
                EnablePage(element);
        }

        private static void EnablePage(Element element)
        {
            if (element is Page page)
                page.IsPlatformEnabled = true;
        }
    }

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

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        AView View { get; }

        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            // Returns null when no renderer is registered, where Xamarin.Forms falls back to a
            // default renderer.
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            renderer?.SetElement(element);
            return renderer;
        }
    }

    internal static class RendererElement
    {
        public static void Set<TElement>(TElement element, ref TElement current, PropertyChangedEventHandler propertyChanged, Action<ElementChangedEventArgs<TElement>> elementChanged) where TElement : Element
        {
            var old = current;
            if (old != null)
                old.PropertyChanged -= propertyChanged;
            current = element;
            if (element != null)
                element.PropertyChanged += propertyChanged;
            elementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        private TElement element;

        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element => element;

        public AView View => this;

        public void SetElement(VisualElement newElement)
        {
            RendererElement.Set((TElement)newElement, ref element, OnElementPropertyChanged, OnElementChanged);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer() : this(Forms.Context)
        {
        }

        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public abstract class InputViewRenderer<TInputView, TControl> : ViewRenderer<TInputView, TControl> where TInputView : InputView where TControl : AView
    {
        protected InputViewRenderer() { }

        protected InputViewRenderer(Context context) : base(context) { }

        protected abstract EditText EditText { get; }

        protected abstract TControl CreateNativeControl();

        protected override void OnElementChanged(ElementChangedEventArgs<TInputView> e)
        {
            if (Control == null)
                SetNativeControl(CreateNativeControl());
            if (e.NewElement != null)
                EditText.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Setting Text moves the selection to the end, so it is reassigned only when the text
            // differs; null element text matches the empty string the field keeps.
            if (e.PropertyName == InputView.TextProperty.PropertyName && EditText.Text != (Element.Text ?? ""))
                EditText.Text = Element.Text;
        }
    }

    public abstract class EditorRendererBase<TControl> : InputViewRenderer<Editor, TControl> where TControl : AView
    {
        protected EditorRendererBase() { }

        protected EditorRendererBase(Context context) : base(context) { }
    }

    public abstract class EntryRendererBase<TControl> : InputViewRenderer<Entry, TControl> where TControl : AView
    {
        protected EntryRendererBase() { }

        protected EntryRendererBase(Context context) : base(context) { }
    }

    public class FormsAppCompatEditText : AppCompatEditText
    {
        public FormsAppCompatEditText(Context context) : base(context) { }
    }

    public class EditorAppCompatRenderer : EditorRendererBase<FormsAppCompatEditText>
    {
        public EditorAppCompatRenderer() { }

        public EditorAppCompatRenderer(Context context) : base(context) { }

        protected override EditText EditText => Control;

        protected override FormsAppCompatEditText CreateNativeControl() => new FormsAppCompatEditText(Context);
    }

    public class EntryAppCompatRenderer : EntryRendererBase<FormsAppCompatEditText>
    {
        public EntryAppCompatRenderer() { }

        public EntryAppCompatRenderer(Context context) : base(context) { }

        protected override EditText EditText => Control;

        protected override FormsAppCompatEditText CreateNativeControl() => new FormsAppCompatEditText(Context);
    }

    public class SearchBarAppCompatRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarAppCompatRenderer() { }

        public SearchBarAppCompatRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            if (Control == null)
                SetNativeControl(new SearchView(Context));
            if (e.NewElement != null)
                Control.SetQuery(e.NewElement.Text, false);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SearchBar.TextProperty.PropertyName)
                Control.SetQuery(Element.Text, false);
        }
    }

    public class CollectionViewRenderer : RecyclerView, IVisualElementRenderer
    {
        private ItemsView element;

        public CollectionViewRenderer(Context context) : base(context)
        {
        }

        public VisualElement Element => element;

        public AView View => this;

        public void SetElement(VisualElement newElement)
        {
            // Only header and footer views are attached, as logical children of the list; no
            // adapter or item views are created, unlike the Xamarin.Forms renderer.
            if (newElement is StructuredItemsView list)
            {
                foreach (var headerOrFooter in new[] { list.Header, list.Footer })
                {
                    if (headerOrFooter is View view && view.Parent != list)
                        list.AddLogicalChild(view);
                }
            }
            // Property changes of the element are ignored here.
            RendererElement.Set((ItemsView)newElement, ref element, (sender, e) => { }, OnElementChanged);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<ItemsView> elementChangedEvent)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
    public class LabelRenderer : TextView, IVisualElementRenderer, IEffectControlProvider
    {
        public LabelRenderer() : this(Forms.Context) { }

        public LabelRenderer(Context context) : base(context) { }

        protected TextView Control => this;

        protected Label Element { get; private set; }

        public AView View => this;

        public void SetElement(VisualElement newElement)
        {
            var old = Element;
            if (old != null)
                old.EffectControlProvider = null;
            Element = (Label)newElement;
            // Text is copied once here; later changes to the label's text are not followed, unlike
            // the Xamarin.Forms label renderer.
            Text = Element?.Text;
            OnElementChanged(new ElementChangedEventArgs<Label>(old, Element));
            if (Element != null)
                Element.EffectControlProvider = this;
        }

        void IEffectControlProvider.RegisterEffect(Effect effect) => (effect as PlatformEffect)?.SetControl(Control);

        protected virtual void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
        }
    }
}
