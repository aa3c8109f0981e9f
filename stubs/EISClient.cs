// Stand-in for the enterprise-system client (MinoTia.Library.EISClient): the entity that the host
// puts in a context, the wrappers that read it, and the patient service, whose server isn't here.
using System;

namespace MinoTia.Library.EISClient.Entities
{
  /// <summary>
  /// A person, organization or place, as EntityTypeIdentifier says.
  /// </summary>
  public class Entity
  {
    public string EntityTypeIdentifier { get; set; }
    public string Prefix { get; set; }
    public string GivenName { get; set; }
    public string MiddleName { get; set; }
    public string FamilyName { get; set; }
    public string Gender { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public string NationalIdentificationNumber { get; set; }
    public string Discipline { get; set; }
    public string Name { get; set; }
    public string RegistrationNo { get; set; }
    public Address Address { get; set; }
    public Telecom Telecom { get; set; }
  }

  public class Address
  {
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string County { get; set; }
    public string PostalCode { get; set; }
  }

  public class Telecom
  {
    public string Phone { get; set; }
    public string Mobile { get; set; }
    public string EMail { get; set; }
    public string Fax { get; set; }
  }

  public class PatientWrapper
  {
    private Entity _entity;
    public PatientWrapper(Entity entity) { _entity = entity; }

    public string Prefix { get { return _entity.Prefix; } }
    public string GivenName { get { return _entity.GivenName; } }
    public string MiddleName { get { return _entity.MiddleName; } }
    public string FamilyName { get { return _entity.FamilyName; } }
    public string Gender { get { return _entity.Gender; } }
    public DateTime? DateOfBirth { get { return _entity.DateOfBirth; } }
    public string NationalIdentificationNumber { get { return _entity.NationalIdentificationNumber; } }
    public Address HomeAddress { get { return _entity.Address; } }
    public Telecom HomeTelecom { get { return _entity.Telecom; } }
  }

  public class DoctorWrapper
  {
    private Entity _entity;
    public DoctorWrapper(Entity entity) { _entity = entity; }

    public string Prefix { get { return _entity.Prefix; } }
    public string GivenName { get { return _entity.GivenName; } }
    public string FamilyName { get { return _entity.FamilyName; } }
    public string Discipline { get { return _entity.Discipline; } }
    public string RegistrationNo { get { return _entity.RegistrationNo; } }
    public Address WorkPlaceAddress { get { return _entity.Address; } }
  }

  public class CompanyWrapper
  {
    private Entity _entity;
    public CompanyWrapper(Entity entity) { _entity = entity; }

    public string Name { get { return _entity.Name; } }
    public string RegistrationNo { get { return _entity.RegistrationNo; } }
    public Address PublicAddress { get { return _entity.Address; } }
  }
}

namespace MinoTia.Library.EISClient.Services
{
  using MinoTia.Library.EISClient.Entities;

  public class PatientManagerService
  {
    public PatientWrapper GetPatient(string id)
    {
      throw new InvalidOperationException("The enterprise-system server is not available to look up patient " + id + ".");
    }
  }
}
