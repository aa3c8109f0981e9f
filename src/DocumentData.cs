/*
 * Collects the text values that fill a document's fields, keyed by names read from Resources. The
 * constructor seeds every key with an empty string, and each Set method then overwrites its group
 * of keys from one wrapped entity, so keys for entities never set stay empty. Dates are written as
 * short-date strings, and the age is derived from the date of birth. Callers read the finished
 * collection through Data, and the viewer passes it on to fill template fields.
 */
using System;
using System.Collections.Specialized;
using MinoTia.Library.EISClient.Entities;
using MinoTia.DocumentManagement.OpenOffice.Properties;

namespace MinoTia.DocumentManagement.OpenOffice
{
  internal class DocumentData
  {
    /// <summary>
    /// A NameValueCollection made with the default constructor compares keys without regard to
    /// case. Its indexer replaces any values a key already holds, so repeating a Set call leaves
    /// one value per key rather than a list.
    /// </summary>
    NameValueCollection _data = new NameValueCollection();

    public DocumentData()
    {
      // The schema must be seeded before any Set call. A Set on a missing key would still add it,
      // but the seeding is what gives unset fields an empty value instead of no entry.
      this.InitializeSchema();
    }

    public NameValueCollection Data
    {
      get { return _data; }
    }

    public void SetPatient(PatientWrapper patient)
    {
      // HomeAddress and HomeTelecom are read without a null check, so the wrapper must supply
      // both; the plain string properties are stored as given.
      _data[Resources.PatientTitle] = patient.Prefix;
      _data[Resources.PatientName] = patient.GivenName;
      _data[Resources.PatientInitials] = patient.MiddleName;
      _data[Resources.PatientSurname] = patient.FamilyName;
      _data[Resources.PatientGender] = patient.Gender;
      DateTime? dob = patient.DateOfBirth;
      // The "d" format gives the short date pattern of the current culture. With no date of birth,
      // both this value and the age below become empty strings.
      _data[Resources.PatientDateOfBirth] = dob.HasValue ? string.Format("{0:d}", dob.Value) : "";
      _data[Resources.PatientAge] = this.GetAge(dob);
      _data[Resources.PatientAddress1] = patient.HomeAddress.Address1;
      _data[Resources.PatientAddress2] = patient.HomeAddress.Address2;
      _data[Resources.PatientCity] = patient.HomeAddress.City;
      _data[Resources.PatientCounty] = patient.HomeAddress.County;
      _data[Resources.PatientPostalCode] = patient.HomeAddress.PostalCode;
      _data[Resources.PatientPhone] = patient.HomeTelecom.Phone;
      _data[Resources.PatientMobile] = patient.HomeTelecom.Mobile;
      _data[Resources.PatientEMail] = patient.HomeTelecom.EMail;
      _data[Resources.PatientFax] = patient.HomeTelecom.Fax;
      _data[Resources.NationalIdentificationNumber] = patient.NationalIdentificationNumber;
    }

    public void SetAttender(DoctorWrapper doctor)
    {
      // WorkPlaceAddress is dereferenced for each field, so it must be present. The postal code
      // goes under the DoctorPostalAddress key.
      _data[Resources.DoctorAddress1] = doctor.WorkPlaceAddress.Address1;
      _data[Resources.DoctorAddress2] = doctor.WorkPlaceAddress.Address2;
      _data[Resources.DoctorCity] = doctor.WorkPlaceAddress.City;
      _data[Resources.DoctorCounty] = doctor.WorkPlaceAddress.County;
      _data[Resources.DoctorDiscipline] = doctor.Discipline;
      _data[Resources.DoctorName] = doctor.GivenName;
      _data[Resources.DoctorPostalAddress] = doctor.WorkPlaceAddress.PostalCode;
      _data[Resources.DoctorSurname] = doctor.FamilyName;
      _data[Resources.DoctorTitle] = doctor.Prefix;
      _data[Resources.DoctorRegistrationNo] = doctor.RegistrationNo;
    }

    public void SetDepartment(CompanyWrapper department)
    {
      // The department and the facility come from the same kind of wrapper, each read from its
      // PublicAddress, but they go under separate key groups.
      _data[Resources.DepartmentAddress1] = department.PublicAddress.Address1;
      _data[Resources.DepartmentAddress2] = department.PublicAddress.Address2;
      _data[Resources.DepartmentCity] = department.PublicAddress.City;
      _data[Resources.DepartmentCounty] = department.PublicAddress.County;
      _data[Resources.DepartmentPostalCode] = department.PublicAddress.PostalCode;
      _data[Resources.DepartmentName] = department.Name;
      _data[Resources.DepartmentRegistrationNo] = department.RegistrationNo;
    }

    public void SetHealthcareFacility(CompanyWrapper healthcareFacility)
    {
      _data[Resources.HealthcareFacilityAddress1] = healthcareFacility.PublicAddress.Address1;
      _data[Resources.HealthcareFacilityAddress2] = healthcareFacility.PublicAddress.Address2;
      _data[Resources.HealthcareFacilityCity] = healthcareFacility.PublicAddress.City;
      _data[Resources.HealthcareFacilityCounty] = healthcareFacility.PublicAddress.County;
      _data[Resources.HealthcareFacilityPostalCode] = healthcareFacility.PublicAddress.PostalCode;
      _data[Resources.HealthcareFacilityName] = healthcareFacility.Name;
      _data[Resources.HealthcareFacilityRegistrationNo] = healthcareFacility.RegistrationNo;
    }


    /// <summary>
    /// Returns completed years as a string, or "" when there is no date of birth: the difference in
    /// years, less one when this year's birthday is still to come.
    /// </summary>
    private string GetAge(DateTime? dob)
    {
      if (!dob.HasValue)
        return "";
      int age = DateTime.Today.Year - dob.Value.Year;
      // Example: someone born in June and checked in March, 30 calendar years later, starts at age
      // 30. Today less 30 years lands in March of the birth year, before the June birthday, so the
      // test is true and the age becomes 29. On the birthday itself the two dates are equal and
      // the age stays 30.
      if (dob.Value > DateTime.Today.AddYears(-age))
        age--;
      // The "#0" format prints at least one digit, so a newborn's age is "0", not empty.
      return age.ToString("#0");
    }

    internal void SetEncounter(EncounterWrapper encounter)
    {
      // Only the encounter's start date is stored, and a missing one leaves the field empty.
      _data[Resources.EncounterDate] = encounter.EncounterDate.HasValue ? string.Format("{0:d}", encounter.EncounterDate.Value) : "";
    }

    public void SetAdmissionDate(DateTime? admissionDate)
    {
      _data[Resources.AdmissionDate] = admissionDate.HasValue ? string.Format("{0:d}", admissionDate.Value) : "";
    }

    public void SetDischargeDate(DateTime? dischargeDate)
    {
      _data[Resources.DischargeDate] = dischargeDate.HasValue ? string.Format("{0:d}", dischargeDate.Value) : "";
    }

    public void SetObservationNoteNumber(string observationNoteNumber)
    {
      // Null and empty input both store an empty string, so this field never holds null.
      _data[Resources.ObservationNoteNumber] = string.IsNullOrEmpty(observationNoteNumber) ? "" : observationNoteNumber;
    }
    /// <summary>
    /// Uses Add, not the indexer; calling this twice would give each key two values joined by
    /// commas. The facility's postal code shares its key with the department's, so it is set by the
    /// indexer and stays one empty value.
    /// </summary>
    private void InitializeSchema()
    {
      _data.Add(Resources.PatientTitle, "");      
      _data.Add(Resources.PatientName, "");
      _data.Add(Resources.PatientInitials, "");
      _data.Add(Resources.PatientSurname, "");
      _data.Add(Resources.PatientGender, "");
      _data.Add(Resources.PatientDateOfBirth, "");
      _data.Add(Resources.PatientAge, "");
      _data.Add(Resources.PatientAddress1, "");
      _data.Add(Resources.PatientAddress2, "");
      _data.Add(Resources.PatientCity, "");
      _data.Add(Resources.PatientCounty, "");
      _data.Add(Resources.PatientPostalCode, "");
      _data.Add(Resources.PatientPhone, "");
      _data.Add(Resources.PatientMobile, "");
      _data.Add(Resources.PatientEMail, "");
      _data.Add(Resources.PatientFax, "");
      _data.Add(Resources.NationalIdentificationNumber, "");
      _data.Add(Resources.DoctorAddress1, "");
      _data.Add(Resources.DoctorAddress2, "");
      _data.Add(Resources.DoctorCity, "");
      _data.Add(Resources.DoctorCounty, "");
      _data.Add(Resources.DoctorDiscipline, "");
      _data.Add(Resources.DoctorName, "");
      _data.Add(Resources.DoctorPostalAddress, "");
      _data.Add(Resources.DoctorSurname, "");
      _data.Add(Resources.DoctorTitle, "");
      _data.Add(Resources.DoctorRegistrationNo, "");
      _data.Add(Resources.DepartmentAddress1, "");
      _data.Add(Resources.DepartmentAddress2, "");
      _data.Add(Resources.DepartmentCity, "");
      _data.Add(Resources.DepartmentCounty, "");
      _data.Add(Resources.DepartmentPostalCode, "");
      _data.Add(Resources.DepartmentName, "");
      _data.Add(Resources.DepartmentRegistrationNo, "");
      _data.Add(Resources.HealthcareFacilityAddress1, "");
      _data.Add(Resources.HealthcareFacilityAddress2, "");
      _data[Resources.HealthcareFacilityPostalCode] = "";
      _data.Add(Resources.HealthcareFacilityCity, "");
      _data.Add(Resources.HealthcareFacilityCounty, "");
      _data.Add(Resources.HealthcareFacilityName, "");
      _data.Add(Resources.HealthcareFacilityRegistrationNo, "");
      _data.Add(Resources.EncounterDate, "");
      _data.Add(Resources.AdmissionDate, "");
      _data.Add(Resources.DischargeDate, "");
      _data.Add(Resources.ObservationNoteNumber, "");
    }
  }
 
}
