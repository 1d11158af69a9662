using System.IO;
using System.Reflection;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// Читает встроенные ресурсы сборки, в которой объявлен тип.
    /// </summary>
    public class ResourceLoader
    {
        private readonly Assembly _assembly;

        private ResourceLoader(Assembly assembly)
        {
            _assembly = assembly;
        }

        public static ResourceLoader GetLoader<T>()
        {
            return new ResourceLoader(typeof(T).Assembly);
        }

        /// <summary>
        /// Throws FileNotFoundException with the name when the assembly has no such resource.
        /// </summary>
        public Stream LoadAsStream(string name)
        {
            var stream = _assembly.GetManifestResourceStream(name);
            if (stream == null)
                throw new FileNotFoundException("Resource not found: " + name, name);
            return stream;
        }
    }
}
