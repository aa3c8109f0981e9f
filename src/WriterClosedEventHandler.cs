/*
 * The handler signature for WriterClosed, which receives the sender and the document bytes.
 */
namespace MinoTia.DocumentManagement.OpenOffice
{
    internal delegate void WriterClosedEventHandler(object sender, WriterClosedEventArgs e);
}
