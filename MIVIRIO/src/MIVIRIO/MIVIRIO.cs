/*
 * Two enumerators take a path, a search pattern and a filter, and pass them to
 * FileSystemEnumeratorBase: one yields strings, the other IFileSystemInfo objects. Each exposes
 * the _current field it shares with the base as Current. On explicit disposal, each clears that
 * field before handing disposal to the base.
 */
using System;

namespace MIVIRIO
{
    public class FileSystemEnumerator : FileSystemEnumeratorBase<string>
    {
        public FileSystemEnumerator(String path, String searchPattern, MIVIRIO.FilterType filter) : base(path, searchPattern, filter)
        {
        }
        private void ResetCurrent()
        {
            _current = null;
        }
        /// <summary>
        /// Returns _current as it stands, so after disposal this is null.
        /// </summary>
        public override string Current
        {
            get
            {
                return _current;
            }
        }
        protected override void Dispose(System.Boolean b)
        {
            // When b is true, _current is cleared first, and the finally block still passes
            // disposal to the base even if that step throws. When b is false, only the base runs.
            if (b)
            {
                try
                {
                    _current = null;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
    public class FileSystemInfoEnumerator : FileSystemEnumeratorBase<IFileSystemInfo>
    {
        public FileSystemInfoEnumerator(String path, String searchPattern, MIVIRIO.FilterType filter) : base(path, searchPattern, filter)
        {
        }
        private void ResetCurrent()
        {
            _current = null;
        }
        public override IFileSystemInfo Current
        {
            get
            {
                return _current;
            }
        }
        protected override void Dispose(System.Boolean b)
        {
            // The order matches the string enumerator: clear _current, then always dispose the
            // base.
            if (b)
            {
                try
                {
                    _current = null;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
