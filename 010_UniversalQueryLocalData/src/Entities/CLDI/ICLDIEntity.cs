namespace UniversalQuery.LocalData.Entities.CLDI
{
  /// <summary>
  /// Элемент дерева территориальных органов: код и наименование.
  /// </summary>
  public interface ICLDIEntity : ICoded, INamed
  {
  }
}
