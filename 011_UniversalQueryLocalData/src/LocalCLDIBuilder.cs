/*
 * Rebuilds the local CLDI storage of a registry from a scheme. Build looks up the registry's
 * LocalCLDIDataSource and passes it the scheme's CLDI data, and turns a false result into an
 * ApplicationException.
 */
using NLog;
using System;

namespace UniversalQuery.LocalData
{
    class LocalCLDIBuilder : IPartLocalBuilder
    {
        const string CurrentClassName = "[LocalCLDIBuilder] ";
        readonly LocalDataSourceBuilder _owner;

        readonly Logger _log;
        bool _disposed;


        public LocalCLDIBuilder(LocalDataSourceBuilder owner)
        {
            this._owner = owner;
            this._log = this._owner.GetLogger();
        }


        public Logger GetLogger()
        {
            return this._log;
        }


        /// <summary>
        /// Disposal only sets the flag that TryDisposed checks, since the builder holds no other
        /// resources, and Build does not check that flag.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        public void TryDisposed()
        {
            if (this._disposed) throw new ObjectDisposedException("Object is already disposed");

        }


        public void Build(LocalDataSourceRegistry registry, SchemeSource scheme)
        {
            if (!registry.Get<LocalCLDIDataSource>().Recreate(scheme.CLDI)) {
                throw new ApplicationException("Failed to receate 'LocalCLDIDataSource'");
            }
        }


        private void Dispose(bool disposing)
        {
            if (this._disposed) return;
            this._disposed = true;
        }


        ~LocalCLDIBuilder()
        {
            this.Dispose(false);
        }
    }
}
