/*
 * Adds an IsInRole overload that checks a principal against several roles at once.
 */
using System.Security.Principal;

namespace UniversalQuery.Data.Entities
{
  public static class SysUserDataExtension
  {
    /// <summary>
    /// Returns true at the first matching role, and false for a null principal or an empty list.
    /// The call inside the loop binds to IPrincipal.IsInRole(string), not back to this method.
    /// </summary>
    public static bool IsInRole(this IPrincipal user, params string[] roles)
    {
      if (user == null)
        return false;
      foreach (var role in roles)
        if (user.IsInRole(role))
          return true;
      return false;
    }
  }
}
