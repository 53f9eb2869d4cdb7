// Stand-in for the NTP servers of pool.ntp.org (with "127.0.0.1 pool.ntp.org" in /etc/hosts): a
// small NTP responder on UDP 127.0.0.1:123 that answers each client request with this machine's
// clock (UTC). NtpResponder.Start() runs it on a background thread; a second Start does nothing,
// and if the port is taken (another process answers) it prints so and returns false.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class NtpResponder
{
    static readonly object gate = new object();
    static Socket socket;

    /// <summary>True once this process answers on 127.0.0.1:123.</summary>
    public static bool Start()
    {
        lock (gate)
        {
            if (socket != null) return true;
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 123));
            }
            catch (SocketException e)
            {
                s.Dispose();
                Console.WriteLine("[NTP] cannot answer on 127.0.0.1:123 (" + e.SocketErrorCode + "); left to whoever holds it");
                return false;
            }
            socket = s;
            new Thread(Serve) { IsBackground = true, Name = "NTP responder" }.Start();
            Console.WriteLine("[NTP] answering on 127.0.0.1:123");
            return true;
        }
    }

    static void Serve()
    {
        var request = new byte[512];
        while (true)
        {
            EndPoint client = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                int n = socket.ReceiveFrom(request, ref client);
                // Only client-mode requests (mode 3) of a full 48-byte header are answered.
                if (n < 48 || (request[0] & 7) != 3) continue;
                Console.WriteLine("[NTP] answered a time request");
                socket.SendTo(Reply(request), client);
            }
            catch (SocketException) { } // e.g. a client that went away: keep serving
        }
    }

    static byte[] Reply(byte[] request)
    {
        var reply = new byte[48];
        reply[0] = (byte)((request[0] & 0x38) | 4); // no leap warning, the client's version, mode 4 (server)
        reply[1] = 1;                                // stratum 1: its own clock is the reference
        reply[2] = request[2];                       // poll interval, as asked
        reply[3] = unchecked((byte)-20);             // precision about a microsecond
        reply[12] = (byte)'L'; reply[13] = (byte)'O'; reply[14] = (byte)'C'; reply[15] = (byte)'L';
        byte[] now = Timestamp(DateTime.UtcNow);
        Array.Copy(now, 0, reply, 16, 8);            // reference: the clock is always current
        Array.Copy(request, 40, reply, 24, 8);       // originate: the client's transmit time
        Array.Copy(now, 0, reply, 32, 8);            // receive
        Array.Copy(now, 0, reply, 40, 8);            // transmit
        return reply;
    }

    /// <summary>NTP format: big-endian seconds since 1900-01-01 UTC, then the fraction in 2^-32 s.</summary>
    static byte[] Timestamp(DateTime utc)
    {
        long ticks = (utc - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
        ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
        ulong fraction = (ulong)(ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / TimeSpan.TicksPerSecond;
        ulong value = (seconds << 32) | fraction;
        var bytes = new byte[8];
        for (int i = 0; i < 8; i++) bytes[i] = (byte)(value >> (56 - 8 * i));
        return bytes;
    }
}
