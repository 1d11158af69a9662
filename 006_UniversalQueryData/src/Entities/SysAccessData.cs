/*
 * Describes one access entry: its identifier, Disabled and Available integers, and type name,
 * code, name and short name. The NotNull marks are analysis hints only.
 */
using JetBrains.Annotations;

namespace UniversalQuery.Data.Entities
{
  public class SysAccessData
  {
    public long ID { get; set; }

    public int Disabled { get; set; }

    public int Available { get; set; }

    [NotNull]
    public string NameType { get; set; }

    [NotNull]
    public string CodeType { get; set; }

    [NotNull]
    public string Name { get; set; }

    [NotNull]
    public string ShortName { get; set; }
  }
}
