/*
 * Carries the bytes of a closed Writer document, as read back by the wrapper, to WriterClosed
 * subscribers.
 */
using System;

namespace MinoTia.DocumentManagement.OpenOffice
{
    internal class WriterClosedEventArgs : EventArgs
    {
        private byte [] _document;
        public WriterClosedEventArgs(byte [] document)
        {
            _document = document;
        }

        public byte [] Document
        {
            get
            { return _document; }
        }
    }
}
