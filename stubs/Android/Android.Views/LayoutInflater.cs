// Part of the plain stand-in for Android, which can't be had here: builds views from the layout XML files of the
// app's Resources/ folder (and the framework's own layouts). Each element names its view as Android does: a short
// name for Android's widgets (TextView, LinearLayout ...), the Java class name for AndroidX, Material and Flexbox
// widgets, and the .NET type name for the app's own views, which need a (Context) or (Context, IAttributeSet)
// constructor. The inflater applies android:id, text, hint, checked, enabled, visibility and src.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        /// <summary>
        /// The .NET namespaces of the Java packages whose widgets layouts name.
        /// </summary>
        private static readonly Dictionary<string, string> Packages = new Dictionary<string, string>
        {
            ["androidx.appcompat.widget"] = "AndroidX.AppCompat.Widget",
            ["androidx.cardview.widget"] = "AndroidX.CardView.Widget",
            ["androidx.constraintlayout.widget"] = "AndroidX.ConstraintLayout.Widget",
            ["androidx.core.widget"] = "AndroidX.Core.Widget",
            ["androidx.recyclerview.widget"] = "AndroidX.RecyclerView.Widget",
            ["com.google.android.flexbox"] = "Android.Flexbox",
            ["com.google.android.material.floatingactionbutton"] = "Google.Android.Material.FloatingActionButton",
            ["com.google.android.material.progressindicator"] = "Google.Android.Material.ProgressIndicator",
            ["com.google.android.material.textfield"] = "Google.Android.Material.TextField",
        };

        private LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>
        /// Builds the layout's views; with attachToRoot, adds them to root and returns root, otherwise returns
        /// the new view, which has no parent.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = CreateView(ResourceTable.LoadXml(resource));
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }

            return view;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        private View CreateView(XElement element)
        {
            var view = Construct(element.Name.LocalName);
            Apply(view, element);
            foreach (var child in element.Elements())
            {
                var group = view as ViewGroup
                    ?? throw new InflateException(element.Name.LocalName + " is not a view group");
                group.AddView(CreateView(child));
            }

            return view;
        }

        private View Construct(string name)
        {
            var dot = name.LastIndexOf('.');
            var fullNames = dot < 0
                ? new[] { "Android.Widget." + name, "Android.Views." + name }
                : new[] { Packages.TryGetValue(name.Substring(0, dot), out var ns) ? ns + name.Substring(dot) : name };
            var type = fullNames
                .SelectMany(fullName => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)))
                .FirstOrDefault(t => t != null && typeof(View).IsAssignableFrom(t))
                ?? throw new InflateException("Error inflating class " + name + ": no such view type");

            var withContext = type.GetConstructor(new[] { typeof(Context) });
            if (withContext != null)
            {
                return (View)withContext.Invoke(new object[] { Context });
            }

            var withAttributes = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })
                ?? throw new InflateException("Error inflating class " + name
                                              + ": no (Context) or (Context, IAttributeSet) constructor");
            return (View)withAttributes.Invoke(new object[] { Context, null });
        }

        private static void Apply(View view, XElement element)
        {
            foreach (var attribute in element.Attributes().Where(a => a.Name.Namespace == ResourceTable.AndroidNs))
            {
                var value = attribute.Value;
                switch (attribute.Name.LocalName)
                {
                    case "id":
                        view.Id = ResourceTable.IdOf(value);
                        break;
                    case "text" when view is TextView textView:
                        textView.Text = ResourceTable.Text(value);
                        break;
                    case "hint" when view is TextView textView:
                        textView.Hint = ResourceTable.Text(value);
                        break;
                    case "hint" when view is Google.Android.Material.TextField.TextInputLayout textInputLayout:
                        textInputLayout.Hint = ResourceTable.Text(value);
                        break;
                    case "checked" when view is CompoundButton compoundButton:
                        compoundButton.Checked = bool.Parse(value);
                        break;
                    case "enabled":
                        view.Enabled = bool.Parse(value);
                        break;
                    case "visibility":
                        view.Visibility = value == "gone" ? ViewStates.Gone
                            : value == "invisible" ? ViewStates.Invisible
                            : ViewStates.Visible;
                        break;
                    case "src" when view is ImageView imageView:
                        imageView.SetImageDrawable(ResourceTable.DrawableOf(value));
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Thrown when a layout cannot be built.
    /// </summary>
    public class InflateException : Java.Lang.Exception
    {
        public InflateException(string message) : base(message)
        {
        }
    }
}
