/*
 * Reads what a document needs from an HL7 ADT encounter. It fetches the patient by identifier from
 * the patient service and takes the start of the effective time. It also takes the given and
 * family names of the first active attender. When the parts they check are missing, the properties
 * return null or an empty string.
 */
using System;
using MinoTia.HL7.ITS.ADT;
using MinoTia.Library.EISClient.Entities;
using MinoTia.Library.EISClient.Services;

using MinoTia.DocumentManagement.OpenOffice.Properties;
using System.Diagnostics;

namespace MinoTia.DocumentManagement.OpenOffice
{
  internal class EncounterWrapper
  {
    private Encounter _encounter;
    public EncounterWrapper(Encounter encounter)
    {
      _encounter = encounter;
    }

    public PatientWrapper Patient
    {
      get
      {
        try
        {
          // The lookup uses the extension of the first identifier. Any exception, including one
          // from the service call, is written to the trace and turns into a null result.
          if (_encounter.subject != null && _encounter.subject.patient != null && _encounter.subject.patient.Item != null)
          {
            MinoTia.HL7.ITS.ADT.Patient patient = _encounter.subject.patient;
            // A new service instance is created on each read of this property, so each read calls
            // the service again.
            return new PatientManagerService().GetPatient(patient.id[0].extension);
          }
        }
        catch (Exception e)
        {
         Trace.WriteLine(e.Message);
        }
        return null;
      }
    }

    public DateTime? EncounterDate
    {
      get
      {
        if (_encounter == null || _encounter.effectiveTime == null)
          return null;

        return _encounter.effectiveTime.DateStart;
      }
    }

    public string ConsultantName
    {
      get
      {
        Attender attender = GetActiveAttender();

        if (attender == null)
          return "";

        if (attender.assignedPerson == null || attender.assignedPerson.Item == null || attender.assignedPerson.Item.name == null || attender.assignedPerson.Item.name.Count == 0)
          return "";

        // Only the first name entry is used. ConsultantSurname repeats the same checks and reads
        // familyName from that same entry.
        return attender.assignedPerson.Item.name[0].givenName;
      }
    }

    public string ConsultantSurname
    {
      get
      {
        Attender attender = GetActiveAttender();

        if (attender == null)
          return "";

        if (attender.assignedPerson == null || attender.assignedPerson.Item == null || attender.assignedPerson.Item.name == null || attender.assignedPerson.Item.name.Count == 0)
          return "";

        return attender.assignedPerson.Item.name[0].familyName;
      }
    }
    /// <summary>
    /// Returns the first attender whose status code is "ACTIVE", compared without regard to case,
    /// or null if there is none.
    /// </summary>
    private Attender GetActiveAttender()
    {
      if (_encounter.attender == null || _encounter.attender.Count == 0)
        return null;

      Attender activeAttender = null;

      foreach (Attender attender in _encounter.attender)
      {
        // Attenders with no status code are skipped. The loop stops at the first match, so list
        // order decides among several active attenders.
        if (attender.statusCode != null && string.Equals(attender.statusCode.code, "ACTIVE", StringComparison.OrdinalIgnoreCase))
        {
          activeAttender = attender;
          break;
        }
      }

      return activeAttender;
    }
  }
}
