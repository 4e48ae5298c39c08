/*
 * Holds one mode of a ReaderWriterLockSlim until disposed. An upgradeable-read hold can take the
 * write mode on top of itself with UpgradeToWrite; dispose the write hold first.
 */
using System;
using System.Threading;

namespace DalteTor.Net.Patterns
{
    public sealed class AutoLock : IDisposable
    {
        private readonly ReaderWriterLockSlim _lock;
        private Action _exit;

        private AutoLock(ReaderWriterLockSlim rwLock, Action exit)
        {
            _lock = rwLock;
            _exit = exit;
        }

        internal static AutoLock EnterWrite(ReaderWriterLockSlim rwLock)
        {
            rwLock.EnterWriteLock();
            return new AutoLock(rwLock, rwLock.ExitWriteLock);
        }

        internal static AutoLock EnterUpgradeableRead(ReaderWriterLockSlim rwLock)
        {
            rwLock.EnterUpgradeableReadLock();
            return new AutoLock(rwLock, rwLock.ExitUpgradeableReadLock);
        }

        public AutoLock UpgradeToWrite()
        {
            return EnterWrite(_lock);
        }

        public void Dispose()
        {
            Action exit = Interlocked.Exchange(ref _exit, null);
            if (exit != null)
            {
                exit();
            }
        }
    }
}
