namespace UniversalQuery.Drawing
{
    /// <summary>
    /// Kind of a DjVu file, read from bytes 12 to 19 of its header.
    /// </summary>
    public enum DjvuType
    {
        NotSupported,
        Single,
        MultiPage
    }
}
