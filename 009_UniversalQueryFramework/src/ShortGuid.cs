using System;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// Guid в виде 22 символов URL-безопасного Base64, пригодных для имени файла.
    /// </summary>
    public sealed class ShortGuid
    {
        private readonly string _value;

        private ShortGuid(Guid guid)
        {
            _value = System.Convert.ToBase64String(guid.ToByteArray()).Substring(0, 22).Replace('/', '_').Replace('+', '-');
        }

        public static ShortGuid NewGuid()
        {
            return new ShortGuid(Guid.NewGuid());
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
