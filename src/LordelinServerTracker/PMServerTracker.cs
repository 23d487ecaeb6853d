using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;

namespace LordelinServerTracker
{
    /// <summary>
    /// Follows which of the PM servers is active: the lowest-numbered server whose named pipe
    /// accepts a connection. A background poll raises OnServerChanged when that changes.
    /// </summary>
    public class PMServerTracker
    {
        private static readonly int s_DefaultPollMilliseconds = 1000;
        private static readonly int s_ConnectTimeoutMilliseconds = 300;

        private readonly List<string> m_Servers = new List<string>();
        private readonly List<string> m_PipeNames = new List<string>();
        private int m_PollMilliseconds = s_DefaultPollMilliseconds;
        private uint m_ActiveServer;
        private Timer m_Poll;

        public event ActiveServerChangedHandler OnServerChanged;

        /// <summary>
        /// Set the servers to follow.
        /// </summary>
        /// <param name="PollMilliseconds">Time between two polls; zero for the default.</param>
        /// <param name="ServerCount">How many of the four servers are used.</param>
        public void Initialize(uint PollMilliseconds, uint ServerCount,
            string Server1, string PipeName1, string Server2, string PipeName2,
            string Server3, string PipeName3, string Server4, string PipeName4)
        {
            string[] servers = { Server1, Server2, Server3, Server4 };
            string[] pipeNames = { PipeName1, PipeName2, PipeName3, PipeName4 };

            m_PollMilliseconds = (0 == PollMilliseconds) ? s_DefaultPollMilliseconds : (int)PollMilliseconds;
            m_Servers.Clear();
            m_PipeNames.Clear();
            for (int i = 0; i < ServerCount && i < servers.Length; i++)
            {
                m_Servers.Add(servers[i]);
                m_PipeNames.Add(pipeNames[i]);
            }
        }

        /// <summary>
        /// Find the active server and start the poll.
        /// </summary>
        /// <returns>True once the poll follows the servers.</returns>
        public bool Run()
        {
            // While no server answers, server 1 counts as active.
            m_ActiveServer = Math.Max(FindActiveServer(), 1u);
            if (null == m_Poll)
            {
                m_Poll = new Timer(Poll, null, m_PollMilliseconds, Timeout.Infinite);
            }
            return true;
        }

        public uint GetActiveServer()
        {
            return (m_ActiveServer);
        }

        private uint FindActiveServer()
        {
            for (int i = 0; i < m_Servers.Count; i++)
            {
                if (PipeAnswers(m_Servers[i], m_PipeNames[i]))
                {
                    return (uint)(i + 1);
                }
            }
            return 0;
        }

        private static bool PipeAnswers(string server, string pipeName)
        {
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(pipeName))
            {
                return false;
            }

            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(server, pipeName, PipeDirection.InOut))
                {
                    client.Connect(s_ConnectTimeoutMilliseconds);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Poll(object state)
        {
            uint active = FindActiveServer();

            // While no server answers, the last active one is kept.
            if (0 != active && active != m_ActiveServer)
            {
                m_ActiveServer = active;
                ActiveServerChangedHandler handler = OnServerChanged;
                if (null != handler)
                {
                    handler(active);
                }
            }
            m_Poll.Change(m_PollMilliseconds, Timeout.Infinite);
        }
    }
}
