// Stand-in for the document-management host's plug-in API (MinoTia.Plugins). The host program
// isn't in this repository; this holds only what the viewer and the example host use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MinoTia.HL7.ITS.ADT;
using MinoTia.Library.EISClient.Entities;

namespace MinoTia.Plugins
{
  public interface IPlugin
  {
    string PluginName { get; }
  }

  public interface IDocumentViewerLite
  {
  }

  public interface IDocumentViewer
  {
    bool AllowAttach { get; }
    bool AllowNew { get; }
    bool CanHandleFile(IFile file);
    bool CanHandleFile(string fileName, byte[] data);
    IFile Clone(IFile file, string newName);
    IFile CreateFile(byte[] data, string name);
    string DisplayName { get; }
    string FilterPattern { get; set; }
    IFile GetFile();
    Icon GetIcon(IFile file);
    Icon Icon { get; }
    void Initialize(ITemplate template, IFile file, DMContext data);
    void New();
    void Open();
    IPreviewControl Preview { get; }
    void Print(int copies);
    void ShowPrintPreview();
    bool Sign();
    string TemplateFilterPattern { get; }
    event ViewerDiscardedEventHandler ViewerDiscarded;
    IDocumentViewerLite CreateNewDocumentViewerLite();
  }

  public interface ITemplate
  {
    string Id { get; }
    string Name { get; }
    byte[] Data { get; }
  }

  /// <summary>
  /// A template as the host hands it in.
  /// </summary>
  public class Template : ITemplate
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public byte[] Data { get; set; }
  }

  public interface IFile
  {
    string Name { get; set; }
    string FormatCode { get; }
    byte[] Data { get; set; }
    string TemplateId { get; set; }
    string ClassCode { get; set; }
    IDictionary<string, object> Properties { get; }
  }

  /// <summary>
  /// A stored document record.
  /// </summary>
  public class DocumentFile : IFile
  {
    public string Name { get; set; }
    public string FormatCode { get; set; }
    public string MimeType { get; set; }
    public byte[] Data { get; set; }
    public string TemplateId { get; set; }
    public string ClassCode { get; set; }
    public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
  }

  /// <summary>
  /// What the host knows of the patient, the people and the places a document is written for.
  /// </summary>
  public class DMContext
  {
    public Encounter Encounter { get; set; }
    public Entity RecordTarget { get; set; }
    public Entity Attender { get; set; }
    public Entity HealthcareFacility { get; set; }
    public Entity RootOrganization { get; set; }
    public DateTime? AdmissionDate { get; set; }
    public DateTime? DischargeDate { get; set; }
    public string ObservationNoteNumber { get; set; }
  }

  public interface IPreviewControl
  {
    Control Control { get; }
  }

  /// <summary>
  /// Hands the viewer's preview control to the host; the host's toolbar and menu are not part of
  /// this stand-in.
  /// </summary>
  public class PreviewControlBase : IPreviewControl
  {
    public PreviewControlBase(Control control, ToolStrip toolStrip, MenuStrip menuStrip)
    {
      Control = control;
    }

    public Control Control { get; }
  }

  public delegate void ViewerDiscardedEventHandler(object sender, ViewerDiscardedEventArgs e);

  public class ViewerDiscardedEventArgs : EventArgs
  {
    public ViewerDiscardedEventArgs(bool documentChanged)
    {
      DocumentChanged = documentChanged;
    }

    public bool DocumentChanged { get; }
  }

  public static class DocumentManagementUtility
  {
    public static IFile CreateFile(DMContext context, string name, string formatCode, string mimeType, byte[] data)
    {
      return new DocumentFile { Name = name, FormatCode = formatCode, MimeType = mimeType, Data = data };
    }

    /// <summary>
    /// Writes the data to a file of that name in the temp folder, or to a fresh temp file when the
    /// name is empty, and returns its full path.
    /// </summary>
    public static string CreateFile(string name, byte[] data)
    {
      string path = string.IsNullOrEmpty(name) ? Path.GetTempFileName() : Path.Combine(Path.GetTempPath(), name);
      File.WriteAllBytes(path, data);
      return path;
    }

    public static bool CompareArrays(byte[] a, byte[] b)
    {
      if (a == null || b == null)
        return a == b;
      if (a.Length != b.Length)
        return false;
      for (int i = 0; i < a.Length; i++)
        if (a[i] != b[i])
          return false;
      return true;
    }

    public static void DeleteTempFile(string path)
    {
      File.Delete(path);
    }
  }
}
