/*
 * Declares an empty internal class with no members.
 */
namespace MinoTia.DocumentManagement.OpenOffice
{
  class OoFormDesigner
  {
  }
}
