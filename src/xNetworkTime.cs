/*
 * Fetches the current time from an NTP server and uses it to decide whether a new calendar day has
 * begun since the date saved under "sysString". GetNetworkTime tries an IPv6 socket first, then
 * IPv4, and returns a sentinel value if both fail. isDateUpdated rejects the sentinel through its
 * year check and returns false without touching the saved value.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class xNetworkTime : MonoBehaviour
{
    /// <summary>
    /// 시스템 시간을 업데이트 합니다. 내부에서 sysString키를 참조합니다.
    /// </summary>
    /// <returns>true, false</returns>
    public static bool isDateUpdated()
    {
        // Blocking network call that can wait up to the 4 s receive timeout on each attempt.
        DateTime nowDateTime = GetNetworkTime();

        Debug.Log("■시간■ : " + nowDateTime.Year);

        if (nowDateTime.Year < 2000)
        {
            return false;
        }

        string savedDateString = PlayerPrefs.GetString("sysString", string.Empty);
        // With nothing saved yet, it stores the current time and counts that as a new day.
        if (savedDateString.Length == 0)
        {
            PlayerPrefs.SetString("sysString", nowDateTime.ToBinary().ToString());
            return true;
        }
        DateTime savedDate = DateTime.FromBinary(Convert.ToInt64(savedDateString));
        // Only the date parts are compared, so a save at 23:59 followed by a check at 00:01 the
        // next day gives 1 day. A clock set backwards gives a negative difference and returns
        // false.
        DateTime nowDate = new DateTime(nowDateTime.Year, nowDateTime.Month, nowDateTime.Day);
        DateTime savedDateOnly = new DateTime(savedDate.Year, savedDate.Month, savedDate.Day);

        if ((nowDate - savedDateOnly).Days >= 1)
        {
            PlayerPrefs.SetString("sysString", nowDateTime.ToBinary().ToString());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sends a 48-byte client request to port 123 and reads the transmit timestamp from bytes 40 to
    /// 47 in big-endian order. Those bytes hold whole seconds followed by a fraction in units of
    /// 1/2^32 s, which are converted to milliseconds since the NTP epoch and then to local time.
    /// For example, a fraction of 0x80000000 adds 500 ms.
    /// </summary>
    public static DateTime GetNetworkTime()
    {
        try
        {
            const string ntpServer = "pool.ntp.org";
            var ntpData = new byte[48];
            ntpData[0] = 0x1B; // LeapIndicator = 0 (no warning), VersionNum = 3, Mode = 3 (Client Mode)
            var addresses = Dns.GetHostEntry(ntpServer).AddressList;
            var ipEndPoint = new IPEndPoint(addresses[0], 123);
            // Any exception in this block, such as an address family that does not match, falls
            // through to the IPv4 retry below.
            using var socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.Udp);
            socket.ReceiveTimeout = 4000;
            socket.Connect(ipEndPoint);
            socket.Send(ntpData);
            socket.Receive(ntpData);
            socket.Close();
            ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
            ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];
            var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
            var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);
            return networkDateTime.ToLocalTime();
        }
        catch
        {
            try
            {
                const string ntpServer = "pool.ntp.org";
                var ntpData = new byte[48];
                ntpData[0] = 0x1B; // LeapIndicator = 0 (no warning), VersionNum = 3, Mode = 3 (Client Mode)
                var addresses = Dns.GetHostEntry(ntpServer).AddressList;
                var ipEndPoint = new IPEndPoint(addresses[0], 123);
                using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.ReceiveTimeout = 4000;
                socket.Connect(ipEndPoint);
                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();

                ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
                ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];

                var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
                var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);
                return networkDateTime.ToLocalTime();
            }
            catch
            {
                // Sentinel meaning failure, which isDateUpdated rejects.
                return new DateTime(1900,1,1);
            }
        }
    }
}
