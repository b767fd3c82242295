/*
 * Appends lines of joined fields to a file through a background queue that writes one line at a
 * time. Setting Path closes the current LogEngine after its queued lines are written, opens one on
 * the new path, and queues the Header first. Lines added while Path is null are dropped, and
 * Dispose clears Path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks.Dataflow;

namespace brameRen.Common.DataLogging
{
    /// <summary>
    /// Appends comma-separated lines to a file
    /// </summary>
    public class CsvLog : IDisposable
    {
        /// <summary>
        /// FileMode.Append keeps the file's existing content, and FileShare.Read lets others read
        /// the file while it is open.
        /// </summary>
        private class LogEngine : IDisposable
        {
            private readonly FileStream _stream;

            public LogEngine(string path)
            {
                _stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read, 4096, false);
                // One write at a time keeps lines in posting order. SingleProducerConstrained
                // means AddLine must not be called from two threads at once.
                Queue = new ActionBlock<string>(
                    async s =>
                    {
                        var bytes = Encoding.UTF8.GetBytes(s);
                        await _stream.WriteAsync(bytes, 0, bytes.Length);
                        // Flushing after each line puts it in the file right away, where readers
                        // sharing the file can see it.
                        _stream.Flush();
                    },
                    new ExecutionDataflowBlockOptions
                    {
                        MaxDegreeOfParallelism = 1,
                        SingleProducerConstrained = true
                    });
            }

            public ActionBlock<string> Queue { get; }

            public void Dispose()
            {
                // Completing and then waiting lets lines already posted reach the file before the
                // stream closes.
                Queue?.Complete();
                Queue?.Completion.Wait();
                _stream?.Flush();
                _stream?.Dispose();
                GC.SuppressFinalize(this);
            }

            ~LogEngine()
            {
                Dispose();
            }
        }

        private readonly string _format;
        private string _path;
        private IList<string> _header;
        private LogEngine CurrentEngine { get; set; }


        public CsvLog(string format = "{0},", string path = null)
        {
            _format = format;
            _path = path;
            if (path != null)
            {
                OnPathChanged();
            }
        }

        public string Path
        {
            get { return _path; }
            set
            {
                if (Equals(value, _path)) return;
                _path = value;
                OnPathChanged();
            }
        }

        public IList<string> Header
        {
            get { return _header; }
            set
            {
                // A new Header reopens the engine on the same path so that the header is queued
                // first. Because the file opens in Append mode, the header lands after any
                // existing content.
                if (Equals(value, _header)) return;
                _header = value;
                OnPathChanged();
            }
        }

        private void OnHeaderChanged()
        {
            if (Header != null)
            {
                AddLine(Header);
            }
        }

        private void OnPathChanged()
        {
            // The old engine is disposed (its queued lines written) before the new one opens, as
            // both may hold the same file.
            var forSwap = CurrentEngine;
            forSwap?.Dispose();
            CurrentEngine = Path != null ? new LogEngine(Path) : null;
            OnHeaderChanged();
        }

        public void AddLine(IList<string> data)
        {
            AddLine(data, _format);
        }

        private void AddLine(IList<string> data, string format)
        {
            if (CurrentEngine == null || data == null) return;
            // With the default "{0}," format, fields a, b, c give "a,b,c" plus
            // Environment.NewLine. Every field but the last goes through the format, and the last
            // one gets the newline instead. An empty list posts an empty string.
            var last = data.Count - 1;
            var index = 0;
            var res = data.Aggregate("", (acc, cur) =>
                $"{acc}{(index++ != last ? string.Format(format, cur) : $"{cur}{Environment.NewLine}")}");
            CurrentEngine.Queue.Post(res);
        }

        public void Dispose()
        {
            Path = null;
        }
    }
}
