/*
 * Writes the local linker record by getting the linker timestamp from AssemblyLinker and passing
 * it to the registry's LocalLinkerDataSource, which rewrites its storage file. Either failure
 * becomes an ApplicationException. Disposal only sets a flag, which TryDisposed checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NLog;
using UniversalQuery.Framework;

namespace UniversalQuery.LocalData {
  internal class LocalLinkerBuilder : IPartLocalBuilder {
    #region [.ctor]
    private const string CurrentClassName = "[LocalLinkerBuilder] ";

    private readonly LocalDataSourceBuilder _owner;
    private readonly Logger _log;
    private bool _disposed;

    public LocalLinkerBuilder(LocalDataSourceBuilder owner)
    {
      _owner = owner;
      // The logger comes from the owning builder, so this part logs through the same instance that
      // GetLogger returns.
      _log = _owner.GetLogger();
    }
    #endregion [.ctor]

    #region IPartLocalBuilder
    public Logger GetLogger()
    {
      return _log;
    }

    /// <summary>This code added to correctly implement the disposable pattern.</summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Proper way - GC.SuppressFinalize(this)")]
    public void TryDisposed()
    {
      // Returns quietly while the object is live. After Dispose, every call throws
      // ObjectDisposedException.
      if (!_disposed)
        return;
      throw new ObjectDisposedException("Object is already disposed");
    }
    #endregion IPartLocalBuilder

    public void Build(LocalDataSourceRegistry registry, SchemeSource scheme)
    {
      // The record gets the assembly linker timestamp, as GetApp writes it.
      DateTime ts;
      if (!AssemblyLinker.TryRetrieveLinkerTimestamp(out ts))
        throw new ApplicationException("Failed to retrieve linker timestamp");

      var linkerDataSource = registry.Get<LocalLinkerDataSource>();
      // A false result is turned into an exception, so Build either finishes or throws.
      if (!linkerDataSource.Recreate(ts))
        throw new ApplicationException("Failed to receate 'LocalLinkerDataSource'");
    }

    #region private
    private void Dispose(bool disposing)
    {
      // Nothing is held to release, so the disposing and finalizer paths both just set the flag
      // once.
      if (_disposed)
        return;

      _disposed = true;
    }

    ~LocalLinkerBuilder()
    {
      Dispose(false);
    }
    #endregion private
  }
}
