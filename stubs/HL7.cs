// Stand-in for the HL7 v3 classes (MinoTia.HL7.ITS): only the parts of an ADT encounter that the
// viewer walks, and the coded value it stores on a letter.
using System;
using System.Collections.Generic;

namespace MinoTia.HL7.ITS
{
  public class CV
  {
    public string code, codeSystem, codeSystemName, codeSystemVersion, displayName, originalText;

    public CV(string code, string codeSystem, string codeSystemName, string codeSystemVersion, string displayName, string originalText)
    {
      this.code = code;
      this.codeSystem = codeSystem;
      this.codeSystemName = codeSystemName;
      this.codeSystemVersion = codeSystemVersion;
      this.displayName = displayName;
      this.originalText = originalText;
    }
  }

  public class CS
  {
    public string code;
  }

  public class II
  {
    public string root, extension;
  }

  public class IVL_TS
  {
    public DateTime? DateStart;
  }

  public class PN
  {
    public string givenName, familyName;
  }
}

namespace MinoTia.HL7.ITS.ADT
{
  public class Encounter
  {
    public Subject subject;
    public IVL_TS effectiveTime;
    public List<Attender> attender;
  }

  public class Subject
  {
    public Patient patient;
  }

  public class Patient
  {
    public List<II> id;
    public Person Item;
  }

  public class Person
  {
    public List<PN> name;
  }

  public class Attender
  {
    public CS statusCode;
    public AssignedPerson assignedPerson;
  }

  public class AssignedPerson
  {
    public Person Item;
  }
}
