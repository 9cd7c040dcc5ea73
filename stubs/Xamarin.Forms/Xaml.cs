// Stand-in for Xamarin.Forms' XAML loader (not served here): builds a page's tree from its embedded .xaml file,
// as the InitializeComponent that Xamarin.Forms.targets generates asks it to.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        internal const string X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
            {
                using (var stream = assembly.GetManifestResourceStream(name))
                {
                    var root = XDocument.Load(stream).Root;
                    if ((string)root.Attribute(XName.Get("Class", X)) != callingType.FullName)
                        continue;
                    new XamlLoader(view, assembly).Fill(view, root, false);
                    (view as BindableObject)?.ApplyBindings();
                    return view;
                }
            }
            throw new InvalidOperationException("No XAML for " + callingType.FullName);
        }
    }

    class XamlLoader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly object root;
        readonly Assembly local;

        public XamlLoader(object root, Assembly local)
        {
            this.root = root;
            this.local = local;
        }

        public void Fill(object target, XElement element, bool inTemplate)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.NamespaceName == Extensions.X && attribute.Name.LocalName == "Name")
                {
                    if (target is Element named)
                        named.StyleId = attribute.Value;
                    if (!inTemplate)
                        root.GetType().GetField(attribute.Value, Members)?.SetValue(root, target);
                }
                else if (attribute.Name.Namespace == XNamespace.None)
                    Set(target, attribute.Name.LocalName, attribute.Value);
            }
            foreach (var child in element.Elements().Where(e => e.Name.NamespaceName != Extensions.X))
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>();
                    Add(target, content == null ? null : target.GetType().GetProperty(content.Name), child, Create(child, inTemplate));
                    continue;
                }
                var property = target.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property != null)
                    foreach (var item in child.Elements())
                        Add(target, property, item, Create(item, inTemplate));
            }
        }

        // Sets the property, or adds to it when it holds a list; a dictionary takes the item under its x:Key.
        static void Add(object target, PropertyInfo property, XElement element, object item)
        {
            if (property != null && property.CanWrite && property.PropertyType.IsInstanceOfType(item))
                property.SetValue(target, item);
            else if ((property == null ? target : property.GetValue(target)) is IDictionary dictionary)
                dictionary[(string)element.Attribute(XName.Get("Key", Extensions.X))] = item;
            else
                ((IList)property.GetValue(target)).Add(item);
        }

        object Create(XElement element, bool inTemplate)
        {
            var type = TypeOf(element.Name);
            if (type == typeof(DataTemplate))
            {
                var content = element.Elements().Single();
                return new DataTemplate(() => Create(content, true));
            }
            var arguments = element.Element(XName.Get("Arguments", Extensions.X));
            object created;
            if (arguments != null)
                created = Activator.CreateInstance(type, arguments.Elements().Select(a => Create(a, inTemplate)).ToArray());
            else if (!element.HasElements && element.Value.Trim() != "")
                created = Convert(element.Value.Trim(), type);
            else
                created = Activator.CreateInstance(type);
            Fill(created, element, inTemplate);
            return created;
        }

        Type TypeOf(XName name)
        {
            if (!name.NamespaceName.StartsWith("clr-namespace:"))
                return typeof(Page).Assembly.GetType("Xamarin.Forms." + name.LocalName, true);
            var parts = name.NamespaceName.Substring("clr-namespace:".Length).Split(';');
            var assembly = parts.Length > 1 ? Assembly.Load(parts[1].Substring("assembly=".Length)) : local;
            return assembly.GetType(parts[0] + "." + name.LocalName, true);
        }

        // Event handlers by name, {Binding}, {StaticResource} and plain values; a property the view lacks
        // (layout and look: Margin, FontSize, Grid.Row...) is skipped, as no renderer draws it.
        void Set(object target, string name, string value)
        {
            var handler = target.GetType().GetEvent(name);
            if (handler != null)
            {
                var method = root.GetType().GetMethod(value, Members);
                handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, method));
                return;
            }
            var property = target.GetType().GetProperty(name);
            // Xamarin.Forms throws a XamlParseException for an attribute that names neither an
            // event nor a property of the element.
            if (property == null || !property.CanWrite)
                return;
            // Only these two markup extensions are read; any other, such as {x:Static} or
            // {DynamicResource}, reaches Convert as plain text. A StaticResource key is looked up
            // only in the root page's Resources, not in enclosing elements or the Application as
            // Xamarin.Forms does.
            var markup = Regex.Match(value, @"^\{(Binding|StaticResource)\s*([^,}]*)(.*)\}$");
            if (markup.Success && markup.Groups[1].Value == "Binding")
            {
                var binding = new Binding { Path = markup.Groups[2].Value.Trim() };
                foreach (Match option in Regex.Matches(markup.Groups[3].Value, @"(\w+)=\s*('([^']*)'|[^,]+)"))
                {
                    var text = option.Groups[3].Success ? option.Groups[3].Value : option.Groups[2].Value.Trim();
                    var bindingProperty = typeof(Binding).GetProperty(option.Groups[1].Value);
                    bindingProperty.SetValue(binding, Convert(text, bindingProperty.PropertyType));
                }
                ((BindableObject)target).SetBinding(name, binding);
            }
            else if (markup.Success)
                property.SetValue(target, ((Page)root).Resources[markup.Groups[2].Value.Trim()]);
            else
                property.SetValue(target, Convert(value, property.PropertyType));
        }

        static object Convert(string value, Type type)
        {
            if (type == typeof(Color))
                return new Color(value);
            if (type == typeof(ImageSource))
                return value == "" ? null : ImageSource.FromFile(value);
            if (type.IsEnum)
                return Enum.Parse(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
