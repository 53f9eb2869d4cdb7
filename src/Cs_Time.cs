using UnityEngine;
using System.Net.Sockets;

using System;
using System.Net;

public class Cs_Time : MonoBehaviour
{
    /// <summary>
    /// Returns whole minutes since the stored network time. It returns 0 on first run, when no time
    /// could be fetched, and for gaps under a minute.
    /// </summary>
    public static int Time()
    {
        DateTime dt = GetNetworkTime();
        // GetNetworkTime falls back to 1999-01-01 when both queries fail, so a year below 2000
        // means no network time.
        if (dt.Year < 2000)
        {
            return 0;
        }
        string str = PlayerPrefs.GetString("time", string.Empty);
        if (str.Length == 0) //Store the current network time.
        {
            PlayerPrefs.SetString("time", dt.ToBinary().ToString());
            return 0;
        }

        //If not first time.
        long lt = System.Convert.ToInt64(str); //From PlayerPrefs.
        System.DateTime oldDate = System.DateTime.FromBinary(lt); //Convert to DateTime.
        //Now, you can calculate the length of time since the stored time
        System.DateTime now = new System.DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        System.DateTime old = new System.DateTime(oldDate.Year, oldDate.Month, oldDate.Day, oldDate.Hour, oldDate.Minute, oldDate.Second);
        System.TimeSpan ts = now - old; //the time since the stored time.

        // The stored time only moves forward when minutes are returned. Shorter gaps therefore add
        // up across calls instead of being lost. A negative gap returns 0 and keeps the old time.
        if (ts.TotalMinutes >= 1f)
        {
            PlayerPrefs.SetString("time", dt.ToBinary().ToString());
            return (int)ts.TotalMinutes;
        }
        else
        {
            return 0;
        }
    }

    public static System.DateTime GetNetworkTime()
    {
        try
        {
            // IPv6 is tried first, then IPv4. If the first resolved address is of the other
            // family, Connect throws and the next attempt runs.
            return QueryNetworkTime(AddressFamily.InterNetworkV6);
        }
        catch
        {
            try
            {
                return QueryNetworkTime(AddressFamily.InterNetwork);
            }
            catch
            {
                return new DateTime(1999, 01, 01);
            }
        }
    }

    static System.DateTime QueryNetworkTime(AddressFamily family)
    {
        const string ntpServer = "pool.ntp.org";

        // NTP message size
        var ntpData = new byte[48];

        //Setting the Leap Indicator, Version Number and Mode values
        ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3, Mode = 3 (Client Mode)

        //The UDP port number assigned to NTP is 123
        var endPoint = new IPEndPoint(Dns.GetHostEntry(ntpServer).AddressList[0], 123);

        //NTP uses UDP
        using (var socket = new Socket(family, SocketType.Dgram, ProtocolType.Udp))
        {
            //Stops code hang if NTP is blocked
            socket.ReceiveTimeout = 4000;

            socket.Connect(endPoint);

            socket.Send(ntpData);
            socket.Receive(ntpData);
            socket.Close();
        }
        //Offset to get to the "Transmit Timestamp" field (time at which the reply 
        //departed the server for the client, in 64-bit timestamp format."
        const byte serverReplyTime = 40;

        //Get the seconds part
        ulong intPart = ReadUInt32BigEndian(ntpData, serverReplyTime);

        //Get the seconds fraction
        ulong fractPart = ReadUInt32BigEndian(ntpData, serverReplyTime + 4);

        // The fraction is in units of 2^-32 seconds, e.g. 0x80000000 adds 500 ms.
        var milliseconds = (intPart * 1000ul) + ((fractPart * 1000ul) / 0x100000000ul);

        //**UTC** time
        var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

        // Both stored and current values are local time, so only the gap between them matters.
        return networkDateTime.ToLocalTime();
    }

    static ulong ReadUInt32BigEndian(byte[] data, int offset)
    {
        return ((ulong)data[offset] << 24) |
               ((ulong)data[offset + 1] << 16) |
               ((ulong)data[offset + 2] << 8) |
               data[offset + 3];
    }
}
