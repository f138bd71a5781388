/*
 * Network backend contract covering setup, the session lifecycle, periodic updates and sending
 * packet streams, reliably or not.
 */
using System.IO;

namespace MIRELIX
{
    interface NetworkPlugin
    {
        bool Init();
        bool SessionCreate();
        bool SessionEnd();
        bool SessionJoin();
        bool hasActiveSession();
        void Update();

        void Send(MemoryStream packet, bool reliable);

    }
}
