/*
 * Drives OoDocumentViewer through each host job against the text-only office in Desktop.cs, where
 * a document is UTF-8 text and each ${...} is a field the viewer may fill. Viewer initializes once
 * with a template, and again with a stored document when one is given. New, Open and
 * ShowPrintPreview then leave a window open, which CloseWindow closes so that ViewerDiscarded
 * fires, after which GetFile gives the result. Parallel runs are turned off because the tests
 * share Application.OpenForms, Console.Out and the temp folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using MinoTia.DocumentManagement.OpenOffice;
using MinoTia.HL7.ITS;
using MinoTia.HL7.ITS.ADT;
using MinoTia.Library.EISClient.Entities;
using MinoTia.Plugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ViewerTests
{
  static Entity Person(DateTime? dateOfBirth = null, string type = "HL7-RIM-V3-Person")
  {
    return new Entity { EntityTypeIdentifier = type, GivenName = "Anna", DateOfBirth = dateOfBirth, Address = new Address(), Telecom = new Telecom() };
  }

  static DMContext Context(Entity recordTarget, Encounter encounter = null)
  {
    return new DMContext
    {
      RecordTarget = recordTarget,
      Attender = new Entity { GivenName = "Carl", Address = new Address() },
      HealthcareFacility = new Entity { Name = "Cardiology", Address = new Address() },
      Encounter = encounter,
    };
  }

  /// <summary>
  /// A viewer as the host sets it up: for a new letter from a template, or for a stored document.
  /// </summary>
  static OoDocumentViewer Viewer(DMContext context, string template, string document = null)
  {
    OoDocumentViewer viewer = new OoDocumentViewer();
    viewer.Initialize(new Template { Id = "T1", Name = "letter.dot", Data = Bytes(template) }, null, context);
    if (document != null)
      viewer.Initialize(null, viewer.CreateFile(Bytes(document), "note.doc"), context);
    return viewer;
  }

  /// <summary>
  /// Closes the window that the job opened, after typing the given text when there is one, and
  /// returns what ViewerDiscarded said.
  /// </summary>
  static bool CloseWindow(OoDocumentViewer viewer, string typed = null)
  {
    TaskCompletionSource<bool> discarded = new TaskCompletionSource<bool>();
    viewer.ViewerDiscarded += (sender, e) => discarded.TrySetResult(e.DocumentChanged);
    // The window the job opened is taken to be the last open form, and its first control is the
    // TextBox that the stub's Show adds. Setting Text stands in for typing, and Close runs
    // FormClosed, which stores a changed text and disposes the document.
    Form window = Application.OpenForms[Application.OpenForms.Count - 1];
    if (typed != null)
      window.Controls[0].Text = typed;
    window.Close();
    // This waits up to ten seconds; a job that never raises ViewerDiscarded fails here instead of
    // hanging.
    Assert.True(discarded.Task.Wait(10000), "ViewerDiscarded did not come");
    return discarded.Task.Result;
  }

  static byte[] Bytes(string text)
  {
    return text == null ? null : Encoding.UTF8.GetBytes(text);
  }

  static string Text(IFile file)
  {
    return Encoding.UTF8.GetString(file.Data);
  }

  static string NewLetter(DMContext context, string template)
  {
    OoDocumentViewer viewer = Viewer(context, template);
    viewer.New();
    // A new letter is reported changed even though nothing was typed.
    Assert.True(CloseWindow(viewer));
    return Text(viewer.GetFile());
  }

  [Fact]
  public void PresentsItselfToTheHost()
  {
    OoDocumentViewer viewer = new OoDocumentViewer();
    Assert.Equal("OpenOffice", viewer.PluginName);
    Assert.Equal("OOoDocument.odt", viewer.DisplayName);
    Assert.Equal(16, viewer.Icon.Width);
    Assert.NotNull(viewer.GetIcon(null));
    Assert.Equal("*.doc", viewer.FilterPattern);
    Assert.Equal("*.dot", viewer.TemplateFilterPattern);
    Assert.True(viewer.AllowNew && viewer.AllowAttach);
  }

  [Fact]
  public void HandlesWordFilesByFormatOrName()
  {
    OoDocumentViewer viewer = new OoDocumentViewer();
    Assert.True(viewer.CanHandleFile(new DocumentFile { Name = "scan", FormatCode = "WORD" }));
    Assert.True(viewer.CanHandleFile(new DocumentFile { Name = "LETTER.DOC", FormatCode = "PDF" }));
    Assert.False(viewer.CanHandleFile(new DocumentFile { Name = "letter.pdf", FormatCode = "PDF" }));
  }

  [Fact]
  public void CreatesAndClonesStoredLetters()
  {
    OoDocumentViewer viewer = Viewer(new DMContext(), "");
    DocumentFile file = (DocumentFile)viewer.CreateFile(Bytes("text"), "");
    // The name passed is empty, so the file takes the template's name, letter.dot, and its Id, T1.
    Assert.Equal(new object[] { "letter.dot", "WORD", "application/msword", "T1", "CORRESPONDENCE" }, new object[] { file.Name, file.FormatCode, file.MimeType, file.TemplateId, file.ClassCode });
    CV typeCode = (CV)file.Properties["typeCode"];
    Assert.Equal("11488-4", typeCode.code);
    Assert.Equal("LOINC", typeCode.codeSystemName);
    IFile clone = viewer.Clone(file, "copy.doc");
    Assert.Equal("copy.doc", clone.Name);
    Assert.Equal("text", Text(clone));
  }

  [Fact]
  public void NewFillsTheTemplateAndTakesTheLetterBack()
  {
    DateTime date = new DateTime(2026, 3, 4);
    Encounter encounter = new Encounter { effectiveTime = new IVL_TS { DateStart = date } };
    string letter = NewLetter(Context(Person(), encounter), "Dear ${Name of patient}, ${Name of department} on ${Date of encounter}. ${Reference number of patient}");
    // A field the viewer gives no Content keeps its ${...} text, because the stub's refresh puts
    // match.Value back in its place.
    Assert.Equal("Dear Anna, Cardiology on " + string.Format("{0:d}", date) + ". ${Reference number of patient}", letter);
  }

  /// <summary>
  /// Age counts whole calendar years: a day before the 100th birthday is 99, and a date of birth
  /// after today still gives a letter.
  /// </summary>
  [Theory]
  [InlineData(-40, -183, "40")]
  [InlineData(-100, 1, "99")]
  [InlineData(0, 1, "-1")]
  public void NewWithoutEncounterFillsThePatientAndAgeInWholeYears(int years, int days, string age)
  {
    // Worked case: years -40 and days -183 give a birth date about forty and a half years back,
    // and the age is 40.
    DMContext context = Context(Person(DateTime.Today.AddYears(years).AddDays(days)));
    Assert.Equal("Anna, " + age, NewLetter(context, "${Name of patient}, ${Age of patient}"));
  }

  [Fact]
  public void NewLeavesMissingDatesNoteAndPostalCodeEmpty()
  {
    DMContext context = Context(Person());
    context.HealthcareFacility = null;
    // Age and the two dates come out empty because they are null, and the postal code is empty
    // because the facility is gone.
    Assert.Equal("[||||]", NewLetter(context, "[${Age of patient}|${Date of admission}|${Discharge date}|${Manager tool observation note No}|${Physical postal code}]"));
  }

  [Fact]
  public void NewForAnOrganizationOpensNothing()
  {
    OoDocumentViewer viewer = Viewer(Context(Person(null, "HL7-RIM-V3-Organization")), "${Name of patient}");
    int windows = Application.OpenForms.Count;
    viewer.New();
    // No new form appears and GetFile stays null: a letter is not started for an organization.
    Assert.Equal(windows, Application.OpenForms.Count);
    Assert.Null(viewer.GetFile());
  }

  [Theory]
  [InlineData("edited", true)]
  [InlineData(null, false)]
  public void OpenTakesTheEditsBack(string typed, bool changed)
  {
    OoDocumentViewer viewer = Viewer(new DMContext(), "", "stored");
    viewer.Open();
    Assert.Equal(changed, CloseWindow(viewer, typed));
    // With nothing typed the stub stores nothing, so the stored text comes back unchanged.
    Assert.Equal(typed ?? "stored", Text(viewer.GetFile()));
  }

  [Fact]
  public void PreviewShowsTheDocumentAsHtmlInTheBrowser()
  {
    string marker = Guid.NewGuid().ToString();
    IPreviewControl preview = Viewer(new DMContext(), "", marker).Preview;
    Assert.IsType<WebBrowser>(preview.Control);
    // A fresh Guid as the text picks out this run's page among any other .htm files in the temp
    // folder.
    Assert.Contains(Directory.GetFiles(Path.GetTempPath(), "*.htm"), path => File.ReadAllText(path).Contains("<pre>" + marker + "</pre>"));
  }

  [Fact]
  public void PrintsTheCopiesAskedForAndAtLeastOne()
  {
    TextWriter output = Console.Out;
    StringWriter printed = new StringWriter();
    Console.SetOut(printed);
    try
    {
      Viewer(new DMContext(), "", "page").Print(2);
      // Lines are trimmed so that the "\r" of a "\r\n" line end does not stop "page" from
      // matching; Print(0) still gives one copy.
      Assert.Equal(2, printed.ToString().Split('\n').Count(line => line.Trim() == "page"));
      printed.GetStringBuilder().Clear();
      Viewer(new DMContext(), "", "page").Print(0);
      Assert.Equal(1, printed.ToString().Split('\n').Count(line => line.Trim() == "page"));
    }
    finally
    {
      Console.SetOut(output);
    }
  }

  [Fact]
  public void PrintPreviewIsReadOnlyAndComesBackUnchanged()
  {
    OoDocumentViewer viewer = Viewer(new DMContext(), "", "stored");
    viewer.ShowPrintPreview();
    // The window's TextBox is read-only, so CloseWindow cannot change the document.
    Assert.True(((TextBoxBase)Application.OpenForms[Application.OpenForms.Count - 1].Controls[0]).ReadOnly);
    Assert.False(CloseWindow(viewer));
    Assert.Equal("stored", Text(viewer.GetFile()));
  }
}
