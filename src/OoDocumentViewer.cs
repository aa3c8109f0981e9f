/*
 * Lets the document management host create, edit, preview and print Word .doc documents through an
 * OpenOfficeWrapper. Initialize must come first, since the other members read the template, file
 * and context it stores. Each operation writes the stored or template bytes to a fresh file named
 * by a new GUID and points the shared wrapper at it. New and Open leave the writer open for
 * editing. When the writer closes, the edited bytes flow back into the document and the host
 * learns of it through ViewerDiscarded.
 */
using System;
using MinoTia.Plugins;
using System.Windows.Forms;
using System.Drawing;
using MinoTia.Library.EISClient.Entities;

using MinoTia.DocumentManagement.OpenOffice.Properties;
using System.IO;

namespace MinoTia.DocumentManagement.OpenOffice
{
  public class OoDocumentViewer : IDocumentViewer, IPlugin
  {
    private const string FORMAT = "WORD";
    private const string MIME = "application/msword";
    private const string EXTENSION = ".doc";

    private string _filterPattern = "*.doc";
    private ITemplate _template;
    private IFile _document;
    private DMContext _context;

    private OpenOfficeWrapper _wrapper = new OpenOfficeWrapper();
    private WebBrowser _browser = new WebBrowser();

    #region IDocumentViewer Members

    public bool AllowAttach
    {
      get { return true; }
    }

    public bool AllowNew
    {
      get { return true; }
    }

    public bool CanHandleFile(IFile file)
    {
      // Either test is enough: a file with format code "WORD", or a name ending in ".doc" in any
      // case, such as "Letter.DOC", which is lowered to "letter.doc".
      if (file.FormatCode == FORMAT)
        return true;

      if (file.Name.ToLower().EndsWith(EXTENSION))
        return true;

      return false;
    }

    public bool CanHandleFile(string fileName, byte[] data)
    {
      // Files given only as a name and bytes are never claimed by this viewer.
      return false;
    }

    public IFile Clone(IFile file, string newName)
    {
      return CreateFile(file.Data, newName);
    }

    public IFile CreateFile(byte[] data, string name)
    {
      IFile file = DocumentManagementUtility.CreateFile(_context, name, FORMAT, MIME, data);
      // With a template, the file records the template's id and takes its name when no name was
      // given. The class and type codes below are the same for every file made here.
      if (_template != null)
      {
        file.TemplateId = _template.Id;
        if (string.IsNullOrEmpty(file.Name))
          file.Name = _template.Name;
      }
      file.ClassCode = "CORRESPONDENCE";
      file.Properties["typeCode"] = new MinoTia.HL7.ITS.CV("11488-4", "2.16.840.1.113883.6.1", "LOINC", null, "Consultation Note", null);      
      return file;
    }

    public string DisplayName
    {
      get { return Resources.OOoDocumentString; }
    }

    public string FilterPattern
    {
      get { return _filterPattern; }
      set { _filterPattern = value; }
    }

    public IFile GetFile()
    {
      return _document;
    }

    public Icon GetIcon(IFile file)
    {
      return Resources.WordFile;
    }

    public Icon Icon
    {
      get { return Resources.WordFile; }
    }

    public void Initialize(ITemplate template, IFile file, DMContext data)
    {
      this._template = template;
      this._document = file;
      _context = data;
    }

    public void New()
    {
      DocumentData data = new DocumentData();

      // With an encounter, every group is filled, including the encounter date; department and
      // facility are filled only when present. RecordTarget and Attender are wrapped without a
      // null check, so the context must hold both.
      if (_context.Encounter != null)
      {
        data.SetEncounter(new EncounterWrapper(_context.Encounter));

        data.SetPatient(new PatientWrapper(_context.RecordTarget));

        data.SetAttender(new DoctorWrapper(_context.Attender));

        if (_context.HealthcareFacility != null)
          data.SetDepartment(new CompanyWrapper(_context.HealthcareFacility));

        if (_context.RootOrganization != null)
          data.SetHealthcareFacility(new CompanyWrapper(_context.RootOrganization));

        data.SetAdmissionDate(_context.AdmissionDate);
        data.SetDischargeDate(_context.DischargeDate);
        data.SetObservationNoteNumber(_context.ObservationNoteNumber);
      }
      else
      {
        // Without an encounter, a person record is filled as above but without the encounter date.
        // An organization or place returns before any file is made or opened. Any other type goes
        // on with an all-empty schema.
        switch (_context.RecordTarget.EntityTypeIdentifier)
        {
          case "HL7-RIM-V3-Person":
            data.SetPatient(new PatientWrapper(_context.RecordTarget));

            data.SetAttender(new DoctorWrapper(_context.Attender));

            if (_context.HealthcareFacility != null)
              data.SetDepartment(new CompanyWrapper(_context.HealthcareFacility));

            if (_context.RootOrganization != null)
              data.SetHealthcareFacility(new CompanyWrapper(_context.RootOrganization));

            data.SetAdmissionDate(_context.AdmissionDate);
            data.SetDischargeDate(_context.DischargeDate);
            data.SetObservationNoteNumber(_context.ObservationNoteNumber);
            break;
          case "HL7-RIM-V3-Organization":
          case "HL7-RIM-V3-Place":
            return;
          default: break;
        }        

      }

      // The order of these steps matters. The template copy is opened with true, filled, and saved
      // to a new temp path that FileName now holds. It is then closed and reopened with false from
      // that filled copy, and only after that is the close handler attached.
      _wrapper.FileName = DocumentManagementUtility.CreateFile(Guid.NewGuid().ToString() + EXTENSION, _template.Data);
      _wrapper.Open(true);      
      _wrapper.UpdateFields(data);
      _wrapper.FileName = Path.GetTempPath() + Guid.NewGuid().ToString() + EXTENSION;
      _wrapper.Save(_wrapper.FileName, false);
      _wrapper.Close();
      _wrapper.Open(false);
      _wrapper.WriterClosed += new WriterClosedEventHandler(_wrapper_WriterClosed);
    }

    public void Open()
    {
      // Open edits a copy of the stored bytes, so the document changes only when the close handler
      // takes in the edited bytes.
      _wrapper.FileName = DocumentManagementUtility.CreateFile(Guid.NewGuid().ToString() + EXTENSION, _document.Data);
      _wrapper.Open(false);
      _wrapper.WriterClosed += new WriterClosedEventHandler(_wrapper_WriterClosed);
    }

    public IPreviewControl Preview
    {
      get
      {
        // Each read writes two new files: a copy of the document and an .htm export saved with
        // true, which the shared browser then shows.
        _wrapper.FileName = DocumentManagementUtility.CreateFile(Guid.NewGuid().ToString() + EXTENSION, _document.Data);
        _wrapper.Open(true);
        string fileName = Path.GetTempPath() + Guid.NewGuid().ToString() + ".htm";
        _wrapper.Save(fileName, true);
        _wrapper.Close();
        _browser.Navigate(fileName);
        return new PreviewControlBase(_browser, null, null);
      }
    }

    public void Print(int copies)
    {
      // Print writes the bytes under a .dot extension and leaves the printing itself to the
      // wrapper.
      _wrapper.FileName = DocumentManagementUtility.CreateFile(Guid.NewGuid().ToString() + ".dot", _document.Data);
      _wrapper.Print(copies);
    }

    private void CreateWrapper(string fileName)
    {
      // Recreates the wrapper only when it is null, then points it at the file and subscribes the
      // close handler, as New and Open do inline.
      if (_wrapper == null)
        _wrapper = new OpenOfficeWrapper();

      _wrapper.FileName = fileName;
      _wrapper.WriterClosed += new WriterClosedEventHandler(_wrapper_WriterClosed);
    }

    public void ShowPrintPreview()
    {
      CreateWrapper(DocumentManagementUtility.CreateFile("", _document.Data));
      _wrapper.ShowPrintPreview();
    }

    public bool Sign()
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public string TemplateFilterPattern
    {
      get { return "*.dot"; }
    }

    public event ViewerDiscardedEventHandler ViewerDiscarded;

    public IDocumentViewerLite CreateNewDocumentViewerLite()
    {
      return null;
    }

    #endregion

    #region IPlugin Members

    public string PluginName
    {
      get { return "OpenOffice"; }
    }

    #endregion

    /// <summary>
    /// When the writer closes, the handler is removed, as each New, Open and print preview
    /// subscribes it anew. The saved bytes are compared with the stored data. The data is
    /// replaced and marked changed only if they differ; a viewer with no document first gets a new
    /// empty file.
    /// </summary>
    private void _wrapper_WriterClosed(object sender, WriterClosedEventArgs e)
    {
      // A new delegate built from the same instance and method compares equal to the one added
      // earlier, so this line removes that handler.
      _wrapper.WriterClosed -= new WriterClosedEventHandler(_wrapper_WriterClosed);
      bool documentChanged = false;

      if (_document == null)
        _document = this.CreateFile(null, "");

      if (!DocumentManagementUtility.CompareArrays(e.Document, _document.Data))
      {
        _document.Data = e.Document;
        documentChanged = true;
      }

      OnViewerDiscarded(new ViewerDiscardedEventArgs(documentChanged));
    }

    protected void OnViewerDiscarded(ViewerDiscardedEventArgs e)
    {
      // The event is raised only when there is a subscriber.
      if (ViewerDiscarded != null)
        ViewerDiscarded(this, e);
    }
  }
}
