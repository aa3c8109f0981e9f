using System;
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
  static readonly DateTime EncounterDate = new DateTime(2026, 3, 4);

  static Entity Person(string type = "HL7-RIM-V3-Person")
  {
    return new Entity { EntityTypeIdentifier = type, GivenName = "Anna", FamilyName = "Berg", DateOfBirth = DateTime.Today.AddYears(-40).AddDays(-1), Address = new Address { City = "Lund" }, Telecom = new Telecom() };
  }

  static DMContext Context(Entity recordTarget, Encounter encounter)
  {
    return new DMContext
    {
      RecordTarget = recordTarget,
      Attender = new Entity { GivenName = "Carl", Address = new Address() },
      HealthcareFacility = new Entity { Name = "Cardiology", Address = new Address() },
      Encounter = encounter,
    };
  }

  static OoDocumentViewer Viewer(DMContext context, string text, IFile file = null)
  {
    OoDocumentViewer viewer = new OoDocumentViewer();
    viewer.Initialize(new Template { Id = "T1", Name = "letter.dot", Data = Encoding.UTF8.GetBytes(text) }, file, context);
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
    Form window = Application.OpenForms[Application.OpenForms.Count - 1];
    if (typed != null)
      window.Controls[0].Text = typed;
    window.Close();
    Assert.True(discarded.Task.Wait(10000), "ViewerDiscarded did not come");
    return discarded.Task.Result;
  }

  static string Text(IFile file)
  {
    return Encoding.UTF8.GetString(file.Data);
  }

  [Fact]
  public void NewFillsTheTemplateAndTakesTheLetterBack()
  {
    Encounter encounter = new Encounter { effectiveTime = new IVL_TS { DateStart = EncounterDate } };
    OoDocumentViewer viewer = Viewer(Context(Person(), encounter), "Dear ${Name of patient}, ${Name of department} on ${Date of encounter}. ${Reference number of patient}");
    viewer.New();
    Assert.True(CloseWindow(viewer));
    Assert.Equal("Dear Anna, Cardiology on " + string.Format("{0:d}", EncounterDate) + ". ${Reference number of patient}", Text(viewer.GetFile()));
  }
}
