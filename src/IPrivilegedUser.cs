/*
 * Plain property bag for a privileged account. Unlike the other interfaces here, it carries no COM
 * visibility, Guid or dispatch attributes.
 */
namespace CYLEDEX
{
  using System;

  public interface IPrivilegedUser
  {
    string Name { get; set; }
    string Password { get; set; }
    string Email { get; set; }
    ConnectionRole Role { get; set; }
    DateTime CreationDate { get; set; }
    DateTime LastActivityDate { get; set; }
    bool IsLockedOut { get; set; }
    string Comment { get; set; }
  }
}
