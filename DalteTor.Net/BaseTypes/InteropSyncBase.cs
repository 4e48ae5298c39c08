/*
 * The lock shared by a generator and its streams. It allows re-entry on one thread: Dispose holds
 * the write lock while Shutdown takes the upgradeable-read lock and upgrades it again.
 */
using System.Threading;
using DalteTor.Net.Patterns;

namespace DalteTor.Net.BaseTypes
{
    public abstract class InteropSyncBase
    {
        protected readonly ReaderWriterLockSlim CommonInitializeLock;
        protected readonly object CommonDisposeLock;

        protected InteropSyncBase()
            : this(null)
        {
        }

        /// <summary>
        /// Uses the locks of the given owner (a stream uses its generator's), or new ones if there
        /// is none.
        /// </summary>
        protected InteropSyncBase(InteropSyncBase owner)
        {
            CommonInitializeLock = owner != null ? owner.CommonInitializeLock : new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            CommonDisposeLock = owner != null ? owner.CommonDisposeLock : new object();
        }

        protected bool IsDisposed { get; set; }

        protected AutoLock EnterWriteLock()
        {
            return AutoLock.EnterWrite(CommonInitializeLock);
        }

        protected AutoLock EnterUpgradeableReadLock()
        {
            return AutoLock.EnterUpgradeableRead(CommonInitializeLock);
        }
    }
}
