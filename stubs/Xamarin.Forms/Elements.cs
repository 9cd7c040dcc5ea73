// Stand-in for Xamarin.Forms (not served here): the object model of the views that InfoGeoApp's pages use.
// Only the members the project calls; layout and look are left to no renderer (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public class Binding
    {
        public string Path { get; set; }
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class BindableObject
    {
        readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
        object bindingContext;

        public object BindingContext
        {
            get { return bindingContext ?? (this as Element)?.Parent?.BindingContext; }
            // Bindings are read only when the context is set, on SetBinding or on ApplyBindings;
            // unlike Xamarin.Forms, the context's PropertyChanged is never watched, so later view
            // model changes reach the view only on another ApplyBindings.
            set { bindingContext = value; ApplyBindings(); }
        }

        public void SetBinding(string property, Binding binding)
        {
            bindings[property] = binding;
            ApplyBindings();
        }

        // Reads each bound property from the context; a path the context lacks does nothing.
        public void ApplyBindings()
        {
            var context = BindingContext;
            foreach (var binding in bindings)
            {
                var source = context?.GetType().GetProperty(binding.Value.Path);
                if (source == null)
                    continue;
                var value = source.GetValue(context);
                var target = GetType().GetProperty(binding.Key);
                if (binding.Value.StringFormat != null)
                    value = string.Format(binding.Value.StringFormat, value);
                else if (target.PropertyType == typeof(string))
                    value = value?.ToString();
                target.SetValue(this, value);
            }
            if (this is Element element)
                foreach (var child in element.LogicalChildren.ToList())
                    child.ApplyBindings();
        }

        protected void SendToSource(string property, object value, bool twoWayByDefault)
        {
            if (bindings.TryGetValue(property, out var binding)
                && (binding.Mode == BindingMode.TwoWay || twoWayByDefault && binding.Mode == BindingMode.Default))
            {
                var context = BindingContext;
                var source = context?.GetType().GetProperty(binding.Path);
                if (source != null && source.CanWrite)
                    source.SetValue(context, value);
            }
        }
    }

    public class Element : BindableObject
    {
        public Element Parent { get; set; }
        public string StyleId { get; set; }
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();
    }

    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    /// <summary>
    /// Unlike Xamarin.Forms, where Color holds RGBA values, this Color keeps only the text it was
    /// made from, and default(Color) has a null Name.
    /// </summary>
    public struct Color
    {
        public Color(string name) { Name = name; }
        public string Name { get; }
        public static Color FromHex(string hex) => new Color(hex);
        public override string ToString() => Name;
    }

    public class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public Color BackgroundColor { get; set; }
        public double HeightRequest { get; set; }
        /// <summary>
        /// Always reports success here, whereas Xamarin.Forms returns whether the element actually
        /// got focus.
        /// </summary>
        public bool Focus() => true;
    }

    public class View : VisualElement { }

    [ContentProperty("Children")]
    public class Layout : View
    {
        public Layout() { Children = new ElementCollection<View>(this); }
        public IList<View> Children { get; }
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout
    {
        public StackOrientation Orientation { get; set; }
    }

    public class Grid : Layout { }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public View Content
        {
            get { return Children.FirstOrDefault(); }
            set { Children.Clear(); Children.Add(value); }
        }
    }

    public class ScrollView : ContentView { }

    public class BoxView : View { }

    public class Span
    {
        public string Text { get; set; }
    }

    [ContentProperty("Spans")]
    public class FormattedString
    {
        public IList<Span> Spans { get; } = new List<Span>();
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    public class Label : View
    {
        public string Text { get; set; }
        public FormattedString FormattedText { get; set; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class InputView : View
    {
        string text;
        public string Placeholder { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get { return text; }
            set
            {
                if (text == value)
                    return;
                var old = text;
                text = value;
                SendToSource(nameof(Text), value, true);
                TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
            }
        }
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
    }

    public class SearchBar : InputView { }

    public class Editor : InputView { }

    public class Button : View
    {
        public string Text { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = stream };
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public ImageSource IconImageSource { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;
        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }
        public object CreateContent() => loadTemplate();
    }

    [ContentProperty("View")]
    public class ViewCell : Element
    {
        View view;
        public View View
        {
            get { return view; }
            set { view = value; view.Parent = this; }
        }
        public override IEnumerable<Element> LogicalChildren => new[] { View };
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }

    public class ListView : View
    {
        IEnumerable itemsSource;
        object selectedItem;
        public DataTemplate ItemTemplate { get; set; }
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set { itemsSource = value; selectedItem = null; }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                    return;
                selectedItem = value;
                // Passing false means a Default-mode binding never writes back here, while in
                // Xamarin.Forms SelectedItem defaults to OneWayToSource and so would.
                SendToSource(nameof(SelectedItem), value, false);
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action execute;
        public Command(Action execute) { this.execute = execute; }
        /// <summary>
        /// Unlike the Xamarin.Forms Command, there is no can-execute predicate: CanExecute is
        /// always true and CanExecuteChanged subscriptions are dropped.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute();
    }
}
