// Stand-in for the office suite's UNO API (uno, uno.util, unoidl.com.sun.star.*): only the types
// and members that the viewer calls. The suite behind them is the plain stand-in in Desktop.cs.

namespace uno
{
  public struct Any
  {
    public Any(object value) { Value = value; }
    public object Value { get; }
  }
}

namespace uno.util
{
  public static class Bootstrap
  {
    /// <summary>
    /// No office starts here: the in-process ServiceManager is returned, whereas the real bootstrap
    /// starts or finds an office process and returns a context connected to it.
    /// </summary>
    public static unoidl.com.sun.star.uno.XComponentContext bootstrap()
    {
      return new ServiceManager();
    }
  }
}

namespace unoidl.com.sun.star.uno
{
  public interface XComponentContext
  {
    lang.XMultiComponentFactory getServiceManager();
  }
}

namespace unoidl.com.sun.star.lang
{
  public class EventObject
  {
    public object Source;
    public EventObject(object source) { Source = source; }
  }

  public interface XEventListener
  {
    void disposing(EventObject Source);
  }

  public interface XComponent
  {
    void addEventListener(XEventListener xListener);
    void removeEventListener(XEventListener aListener);
  }

  public interface XMultiComponentFactory
  {
    object createInstanceWithContext(string aServiceSpecifier, uno.XComponentContext Context);
  }
}

namespace unoidl.com.sun.star.beans
{
  public class PropertyValue
  {
    public string Name;
    public global::uno.Any Value;
  }

  public interface XPropertySet
  {
    global::uno.Any getPropertyValue(string PropertyName);
    void setPropertyValue(string aPropertyName, global::uno.Any aValue);
  }
}

namespace unoidl.com.sun.star.frame
{
  public interface XComponentLoader
  {
    lang.XComponent loadComponentFromURL(string URL, string TargetFrameName, int SearchFlags, beans.PropertyValue[] Arguments);
  }

  public interface XStorable
  {
    void store();
    void storeToURL(string aURL, beans.PropertyValue[] aArgs);
  }
}

namespace unoidl.com.sun.star.util
{
  public interface XCloseable
  {
    void close(bool DeliverOwnership);
  }

  public interface XRefreshable
  {
    void refresh();
  }
}

namespace unoidl.com.sun.star.view
{
  public interface XPrintable
  {
    void print(beans.PropertyValue[] xOptions);
  }
}

namespace unoidl.com.sun.star.container
{
  public interface XEnumeration
  {
    bool hasMoreElements();
    global::uno.Any nextElement();
  }

  public interface XEnumerationAccess
  {
    XEnumeration createEnumeration();
  }
}

namespace unoidl.com.sun.star.text
{
  public interface XTextFieldsSupplier
  {
    container.XEnumerationAccess getTextFields();
  }

  public interface XDependentTextField
  {
    beans.XPropertySet getTextFieldMaster();
  }
}
