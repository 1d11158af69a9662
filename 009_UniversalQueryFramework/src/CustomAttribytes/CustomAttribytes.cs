namespace UniversalQuery.Framework.CustomAttribytes
{
    /// <summary>
    /// Пространство имен атрибутов фреймворка; подключается в Activator, MailImporter и QueryEnvironment.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
