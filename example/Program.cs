// The example host: it does the document-management host's part for one job of the viewer, and
// no more. It hands the viewer a template, a document and a context, and shows what comes back.
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using MinoTia.DocumentManagement.OpenOffice;
using MinoTia.Plugins;

static class Program
{
  [STAThread]
  static int Main(string[] args)
  {
    OoDocumentViewer viewer = new OoDocumentViewer();
    // Each job reads its further arguments by position, so a missing one throws
    // IndexOutOfRangeException. With no arguments the empty string falls through to the usage line
    // and exit code 2.
    switch (args.Length > 0 ? args[0] : "")
    {
      case "new":
        DMContext context;
        // The context file must hold an XML-serialized DMContext. The template's Id is the path
        // given, its Name the bare file name and its Data the whole file.
        using (StreamReader reader = new StreamReader(args[2]))
          context = (DMContext)new XmlSerializer(typeof(DMContext)).Deserialize(reader);
        viewer.Initialize(new Template { Id = args[1], Name = Path.GetFileName(args[1]), Data = File.ReadAllBytes(args[1]) }, null, context);
        WaitForDiscard(viewer, args[3]);
        viewer.New();
        break;
      case "open":
        IFile file = Document(args[1]);
        // Only open asks CanHandleFile first and ends with exit code 1 for a file the viewer
        // refuses; the other jobs pass any file on.
        if (!viewer.CanHandleFile(file))
        {
          Console.WriteLine("No viewer handles " + args[1] + ".");
          return 1;
        }
        viewer.Initialize(null, file, new DMContext());
        WaitForDiscard(viewer, args[2]);
        viewer.Open();
        break;
      case "printpreview":
        viewer.Initialize(null, Document(args[1]), new DMContext());
        // With a null output a print preview never writes a file back, even if ViewerDiscarded
        // reports a change.
        WaitForDiscard(viewer, null);
        viewer.ShowPrintPreview();
        break;
      case "preview":
        viewer.Initialize(null, Document(args[1]), new DMContext());
        // Preview subscribes to no discard event: Application.Run(form) returns when this form is
        // closed, and the job then exits with 0.
        Control preview = viewer.Preview.Control;
        preview.Dock = DockStyle.Fill;
        Form form = new Form { Text = viewer.DisplayName, Icon = viewer.Icon };
        form.Controls.Add(preview);
        Console.WriteLine("Previewing " + args[1] + " in a " + preview.GetType().Name + ".");
        Application.Run(form);
        return 0;
      case "print":
        viewer.Initialize(null, Document(args[1]), new DMContext());
        // A COPIES that is not a whole number makes int.Parse throw FormatException.
        viewer.Print(int.Parse(args[2]));
        Console.WriteLine("Printed " + args[1] + ".");
        return 0;
      default:
        Console.WriteLine("usage: Example.exe new TEMPLATE CONTEXT.xml OUT | open DOC OUT | printpreview DOC | preview DOC | print DOC COPIES");
        return 2;
    }
    // The windows that the viewer opens run on the host's message loop.
    Application.Run();
    // Application.Run() without a form returns only on Application.Exit or ExitThread; the discard
    // handler ends the process with Environment.Exit(0) instead.
    return 0;
  }

  static IFile Document(string path)
  {
    return DocumentManagementUtility.CreateFile(new DMContext(), Path.GetFileName(path), null, null, File.ReadAllBytes(path));
  }

  static void WaitForDiscard(OoDocumentViewer viewer, string output)
  {
    viewer.ViewerDiscarded += (sender, e) =>
    {
      IFile file = viewer.GetFile();
      Console.WriteLine((e.DocumentChanged ? "Changed: " : "Unchanged: ") + file.Name + ", class " + file.ClassCode + ".");
      if (e.DocumentChanged && output != null)
      {
        File.WriteAllBytes(output, file.Data);
        Console.WriteLine("Written to " + output + ".");
      }
      Environment.Exit(0);
    };
  }
}
