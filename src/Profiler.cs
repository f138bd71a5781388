/*
 * Brackets a timed region: construction starts the named profile and Dispose stops it, fitting a
 * using block.
 */
using System;

namespace MIRELIX
{
    public struct Profiler : IDisposable
    {
        string id_;

        public Profiler(string id)
        {
            id_ = id;
            ProfilerManager.Start(id_);
        }

        public void Dispose()
        {
            ProfilerManager.Stop(id_);
        }
    }
}
