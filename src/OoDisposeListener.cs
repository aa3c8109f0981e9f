/*
 * Relays a UNO disposing notification from any instance to the static OnDisposed event, so
 * subscribers share one event across all listeners.
 */
using unoidl.com.sun.star.lang;
using uno;
using uno.util;

namespace MinoTia.DocumentManagement.OpenOffice
{
  public class OoDisposeListener : XEventListener
  {

    public delegate void Disposed();
    public static event Disposed OnDisposed;


    #region XEventListener Members

    public void disposing(EventObject Source)
    {
      Disposed handler = OnDisposed;
      if (handler != null)
        handler();
    }

    #endregion
  }
}
