// Stand-in for the office suite itself, which isn't rebuilt here: a desktop that loads a document
// as UTF-8 text in which each ${...} is a text field, stores it as text or as a small HTML page,
// prints it to standard output (a stand-in printer) and shows it in a plain window.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.container;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.text;
using unoidl.com.sun.star.uno;
using unoidl.com.sun.star.util;
using unoidl.com.sun.star.view;

namespace uno.util
{
  internal class ServiceManager : XComponentContext, XMultiComponentFactory
  {
    public XMultiComponentFactory getServiceManager()
    {
      return this;
    }

    public object createInstanceWithContext(string aServiceSpecifier, XComponentContext Context)
    {
      return aServiceSpecifier == "com.sun.star.frame.Desktop" ? new Desktop() : null;
    }
  }
}

namespace unoidl.com.sun.star.frame
{
  public class Desktop : XComponentLoader
  {
    /// <summary>
    /// The target frame and search flags are ignored and any file is read as text, whereas the
    /// office suite picks an import filter for the file's format and opens it in the frame those
    /// two name.
    /// </summary>
    public XComponent loadComponentFromURL(string URL, string TargetFrameName, int SearchFlags, PropertyValue[] Arguments)
    {
      TextDocument document = new TextDocument(ToPath(URL));
      if (!true.Equals(Argument(Arguments, "Hidden")))
        document.Show(true.Equals(Argument(Arguments, "ReadOnly")));
      return document;
    }

    internal static string ToPath(string url)
    {
      // Only the prefix is cut off, so percent-escapes stay in the path; the office suite decodes
      // file URLs.
      return url.Substring("file:///".Length);
    }

    internal static object Argument(PropertyValue[] arguments, string name)
    {
      foreach (PropertyValue argument in arguments)
        if (argument.Name == name)
          return argument.Value.Value;
      return null;
    }
  }
}

namespace unoidl.com.sun.star.text
{
  internal class TextDocument : XComponent, XCloseable, XStorable, XPrintable, XTextFieldsSupplier
  {
    internal static readonly Regex FieldPattern = new Regex(@"\$\{[^}]*\}");

    private readonly string _path;
    private readonly List<XEventListener> _listeners = new List<XEventListener>();
    internal string Text;

    public TextDocument(string path)
    {
      _path = path;
      Text = File.ReadAllText(path);
    }

    public void addEventListener(XEventListener xListener)
    {
      _listeners.Add(xListener);
    }

    public void removeEventListener(XEventListener aListener)
    {
      _listeners.Remove(aListener);
    }

    public void close(bool DeliverOwnership)
    {
      // DeliverOwnership is ignored and nothing can veto, unlike the office suite, where a close
      // listener can veto the close.
      Dispose();
    }

    private void Dispose()
    {
      foreach (XEventListener listener in _listeners.ToArray())
        listener.disposing(new EventObject(this));
    }

    public void store()
    {
      File.WriteAllText(_path, Text);
    }

    public void storeToURL(string aURL, PropertyValue[] aArgs)
    {
      bool html = "HTML (StarWriter)".Equals(Desktop.Argument(aArgs, "FilterName"));
      File.WriteAllText(Desktop.ToPath(aURL), html ? "<html><body><pre>" + WebUtility.HtmlEncode(Text) + "</pre></body></html>" : Text);
    }

    public void print(PropertyValue[] xOptions)
    {
      short copies = (short)Desktop.Argument(xOptions, "CopyCount");
      for (int i = 0; i < copies; i++)
        System.Console.WriteLine(Text);
    }

    public XEnumerationAccess getTextFields()
    {
      return new TextFields(this);
    }

    /// <summary>
    /// Opens the document in a window; closing it stores the edited text, unless read-only, and
    /// disposes the document.
    /// </summary>
    internal void Show(bool readOnly)
    {
      Form form = new Form { Text = Path.GetFileName(_path) };
      TextBox box = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, ReadOnly = readOnly, Text = Text };
      form.Controls.Add(box);
      form.FormClosed += delegate
      {
        if (!readOnly && box.Text != Text)
        {
          Text = box.Text;
          store();
        }
        Dispose();
      };
      form.Show();
    }
  }

  /// <summary>
  /// The document's fields, in the order they stand; refresh puts each field's Content in its place.
  /// </summary>
  internal class TextFields : XEnumerationAccess, XEnumeration, XRefreshable
  {
    private readonly TextDocument _document;
    private readonly List<TextField> _fields = new List<TextField>();
    private int _next;

    public TextFields(TextDocument document)
    {
      _document = document;
      foreach (Match match in TextDocument.FieldPattern.Matches(document.Text))
        _fields.Add(new TextField(match.Value));
    }

    public XEnumeration createEnumeration()
    {
      _next = 0;
      return this;
    }

    public bool hasMoreElements()
    {
      return _next < _fields.Count;
    }

    public global::uno.Any nextElement()
    {
      return new global::uno.Any(_fields[_next++]);
    }

    public void refresh()
    {
      int i = 0;
      _document.Text = TextDocument.FieldPattern.Replace(_document.Text, match => _fields[i++].Content ?? match.Value);
    }
  }

  internal class PropertySet : XPropertySet
  {
    protected readonly Dictionary<string, object> Values = new Dictionary<string, object>();

    public global::uno.Any getPropertyValue(string PropertyName)
    {
      return new global::uno.Any(Values[PropertyName]);
    }

    public void setPropertyValue(string aPropertyName, global::uno.Any aValue)
    {
      Values[aPropertyName] = aValue.Value;
    }
  }

  internal class TextField : PropertySet, XDependentTextField
  {
    private readonly PropertySet _master = new PropertySet();

    public TextField(string name)
    {
      _master.setPropertyValue("Name", new global::uno.Any(name));
    }

    internal string Content
    {
      get { return Values.ContainsKey("Content") ? (string)Values["Content"] : null; }
    }

    public XPropertySet getTextFieldMaster()
    {
      return _master;
    }
  }
}
