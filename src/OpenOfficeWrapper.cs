/*
 * Drives a Writer document through UNO. Each load method bootstraps a context, asks the Desktop
 * service to open _fileName as a file URL in a new frame, and keeps the result in _writer, which
 * the other methods cast to the interface they need. Visible loads add a dispose listener and
 * subscribe DocumentClosing to the listener class's static OnDisposed event. When the document is
 * closed, a one-shot timer waits, GetData reads the file back with retries and deletes it, and
 * WriterClosed hands the bytes to subscribers. Close removes both hooks first, so closing from
 * code raises no WriterClosed.
 */
using System;
using System.IO;
using System.Threading;
using MinoTia.Plugins;

using unoidl.com.sun.star.uno;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.text;
using unoidl.com.sun.star.container;
using unoidl.com.sun.star.util;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.view;

namespace MinoTia.DocumentManagement.OpenOffice
{
    internal class OpenOfficeWrapper
    {
        /// <summary>
        /// Number of attempts GetData makes to open the file, one second apart, so it can wait
        /// about 100 seconds.
        /// </summary>
        private const int MAX_RETRIES = 100;

        private string _fileName;
        /// <summary>
        /// The loaded document component; each call to New, Open or ShowPrintPreview replaces it.
        /// </summary>
        private unoidl.com.sun.star.lang.XComponent _writer;

        public event WriterClosedEventHandler WriterClosed; 
        public string FileName
        {
            get
            { return _fileName; }
            set
            { _fileName = value; }
        }

        /// <summary>
        /// Added by WireEvent; Close and DocumentClosing remove this same instance from _writer.
        /// </summary>
        private OoDisposeListener _listener;

        public void Close()
        {
            // A new delegate still unsubscribes, since delegates compare equal by target and
            // method; unhooking before closing keeps the dispose from starting the read-back and
            // delete.
            OoDisposeListener.OnDisposed -= new OoDisposeListener.Disposed(DocumentClosing);
            _writer.removeEventListener(_listener);
            XCloseable closeable = (XCloseable)_writer;
            closeable.close(true);
        }

        public void New()
        {
            XComponentLoader loader = CreateLoader();
            PropertyValue[] loadProps = new PropertyValue[0];

            _writer = loader.loadComponentFromURL("file:///" + _fileName.Replace('\\', '/'), "_blank", 0, loadProps);

            WireEvent();
        }

        public void Open(bool hidden)
        {
            XComponentLoader loader = CreateLoader();
            PropertyValue[] loadProps = new PropertyValue[0];

            // Hidden loads, as used by Print, are not wired, so closing them raises no
            // WriterClosed.
            if (hidden)
            {
                loadProps = new PropertyValue[1];
                loadProps[0] = new PropertyValue();
                loadProps[0].Name = "Hidden";
                loadProps[0].Value = new uno.Any(true);
            }
            _writer = loader.loadComponentFromURL("file:///" + _fileName.Replace('\\', '/'), "_blank", 0, loadProps);
            if (!hidden)
            {
                WireEvent();
            }
        }

        public void Show()
        {
        }

        public void ShowPrintPreview()
        {
            XComponentLoader loader = CreateLoader();
            PropertyValue[] loadProps = new PropertyValue[1];
            loadProps[0] = new PropertyValue();
            // ReadOnly stops the preview from being edited, but the window is still wired, so
            // closing it still reads back and deletes the file.
            loadProps[0].Name = "ReadOnly";
            loadProps[0].Value = new uno.Any(true);
            
            _writer = loader.loadComponentFromURL("file:///" + _fileName.Replace('\\', '/'), "_blank", 0, loadProps);
            WireEvent();
        }

        public void Print(int copies)
        {
            Open(true);
            // Counts below one become one, so 0 or -3 print a single copy.
            copies = copies < 1 ? 1 : copies;
            XPrintable xprintable = (XPrintable)_writer;
            PropertyValue[] printProps = new PropertyValue[1];
            printProps[0] = new PropertyValue();
            printProps[0].Name = "CopyCount";
            printProps[0].Value = new uno.Any((short)copies);
            xprintable.print(printProps);
        }

        public void UpdateFields(DocumentData data)
        {
            XTextFieldsSupplier xtextfieldssupplier = (XTextFieldsSupplier)_writer;
            XEnumerationAccess fieldsAccess = xtextfieldssupplier.getTextFields();
            XEnumeration fieldsEnum = fieldsAccess.createEnumeration();
            while (fieldsEnum.hasMoreElements())
            {
                uno.Any fieldAny = fieldsEnum.nextElement();
                // Only fields with a master are merge fields; others, such as a page number, are skipped.
                XDependentTextField xDependentTextField = fieldAny.Value as XDependentTextField;
                if (xDependentTextField == null)
                    continue;
                XPropertySet xmasterpropertyset = xDependentTextField.getTextFieldMaster();
                string fieldName = (string)xmasterpropertyset.getPropertyValue("Name").Value; 
                XPropertySet xpropertyset = (XPropertySet)xDependentTextField;
                // Only fields whose master name maps to a non-null value get new Content; the rest
                // keep their current text.
                if (data.Data[fieldName] != null)
                {
                    xpropertyset.setPropertyValue("Content", new uno.Any(data.Data[fieldName]));
                }
            }
            // Refreshing the field collection makes the document display the new contents.
            XRefreshable refreshable = (XRefreshable)fieldsAccess;
            refreshable.refresh();
        }

        public void Save(string fileName, bool asHtml)
        {
            XStorable storable = (XStorable)_writer;
            // With no target name, the document is stored back to the location it was loaded from.
            if (string.IsNullOrEmpty(fileName))
            {
                storable.store();
            }
            else
            {
                PropertyValue[] storeProps = new PropertyValue[2];
                storeProps[0] = new PropertyValue();
                storeProps[0].Name = "FilterName";
                storeProps[0].Value = new uno.Any(asHtml ? "HTML (StarWriter)" : "MS Word 97");
                storeProps[1] = new PropertyValue();
                storeProps[1].Name = "Overwrite";
                storeProps[1].Value = new uno.Any(true);
                // storeToURL writes a copy with the chosen filter, overwriting any existing file,
                // while the document stays bound to its original location.
                storable.storeToURL("file:///" + fileName.Replace('\\', '/'), storeProps);
            }
        }

        private XComponentLoader CreateLoader()
        {
            XComponentContext context = uno.util.Bootstrap.bootstrap();
            XMultiComponentFactory factory = context.getServiceManager();
            object desktop = factory.createInstanceWithContext("com.sun.star.frame.Desktop", context);
            return (XComponentLoader)desktop;
        }

        private void WireEvent()
        {
            OoDisposeListener.OnDisposed += new OoDisposeListener.Disposed(DocumentClosing);
            _listener = new OoDisposeListener();
            _writer.addEventListener(_listener);
        }

        private void DocumentClosing()
        {
            OoDisposeListener.OnDisposed -= new OoDisposeListener.Disposed(DocumentClosing);
            _writer.removeEventListener(_listener);
            // The one-shot 500 ms timer lets the dispose callback return before the file is read;
            // timer_Elapsed then runs on a thread-pool thread, and WriterClosed is raised there.
            System.Timers.Timer timer = new System.Timers.Timer(500);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
            timer.AutoReset = false;
            timer.Start();
        }

        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            OnWriterClosed(new WriterClosedEventArgs(GetData()));
        }

        private byte[] GetData()
        {
       
            FileStream fileStream = null;
            Exception ex = null;
            // Each failed open, such as while the office still holds the file, is stored and
            // retried after a one-second sleep; the first success breaks out.
            for(int i=0;i<MAX_RETRIES;i++)
            {
                try
                {
                    fileStream = File.OpenRead(_fileName);
                }
                catch (Exception exception)
                {
                    ex = exception;
                    Thread.Sleep(1000);
                    continue;
                }
                break;
            }

            // If every attempt failed, the last caught exception is thrown and no event is raised.
            if (fileStream == null)
                throw ex;

            byte[] data = new byte[fileStream.Length];
            fileStream.Read(data, 0, (int)fileStream.Length);
            fileStream.Close();
            // The file is deleted once read, so _fileName no longer exists when WriterClosed
            // fires.
            DocumentManagementUtility.DeleteTempFile(_fileName);
            return data;
        }

        protected void OnWriterClosed(WriterClosedEventArgs e)
        {
            if (WriterClosed != null)
                WriterClosed(this, e);
        }
    }
}
