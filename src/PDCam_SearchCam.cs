/*
 * Finds cameras on the local networks by UDP broadcast and passes each reply to callbacks. A
 * search broadcasts from each up, non-loopback IPv4 address in turn to port 7777, sending that
 * address's text, while a background loop listens on port 8888 and parses replies into
 * DiscoverCamStatus. One shared instance counts overlapping searches: StartSearchCam adds the
 * discover callback and raises the count, StopSearchCam removes it and lowers the count, and the
 * receive loop ends only when the count reaches zero. The timeout callback fires once per search
 * after a delay stretched by one second per extra address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

namespace PDCViewer
{
    class PDCam_SearchCam
    {
        /// <summary>
        /// Destination port of the broadcast requests.
        /// </summary>
        private const int sndPort = 7777;
        /// <summary>
        /// Local port the replies arrive on.
        /// </summary>
        private const int rcvPort = 8888;
        /// <summary>
        /// Keeps recvUdp receiving; StopSearchCam clears it when the last search ends.
        /// </summary>
        private bool recvEnable;
        private UdpClient sendClient;
        private UdpClient recvClient;

        // シングルトンパターンの実装
        private static PDCam_SearchCam _searchCam = new PDCam_SearchCam();

        /// <summary>
        /// Returns the single shared instance, created by the static field initializer.
        /// </summary>
        public static PDCam_SearchCam GetInstance()
        {
            return _searchCam;
        }
        private PDCam_SearchCam()
        {
        }
        /// <summary>
        /// Clears the receive flag and closes both sockets when the instance is finalized.
        /// </summary>
        ~PDCam_SearchCam()
        {
            recvEnable = false;
            if (sendClient != null)
            {
                sendClient.Close();
                sendClient = null;
            }
            if (recvClient != null)
            {
                recvClient.Close();
                recvClient = null;
            }
        }

        public delegate void OnDiscover(DiscoverCamStatus camStatus);
        /// <summary>
        /// Discover callbacks of all active searches, invoked from the receive loop's background
        /// thread.
        /// </summary>
        event OnDiscover onDiscover;

        public delegate void OnTimeout();

        /// <summary>
        /// Searches started and not yet stopped; the receive loop stays on while this is above
        /// zero.
        /// </summary>
        private int numOfSearch = 0;
        public void StartSearchCam(int timeout_ms, OnDiscover discoverCallback, OnTimeout timeOutCallback)
        {
            numOfSearch++;
            onDiscover += discoverCallback;

            List<MyIpAddr> ipAddrInfo = getIPAddressMulti();
            List<string> ipAddrList = new List<string>();
            if (ipAddrInfo != null)
            {
                foreach (var ip in ipAddrInfo)
                {
                    Console.WriteLine("[IPaddr.ipv4]: " + ip.IpAddr);
                    Console.WriteLine("[Subnet.ipv4]: " + ip.SubNet);
                    ipAddrList.Add(ip.IpAddr);
                }
            }

            // Adds one second per address beyond the first to cover the one-second pauses in
            // sndBroadcastMulti: a base of T with three addresses gives T + 2000 ms, and with no
            // address the base drops by 1000 ms.
            timeout_ms = timeout_ms + ((ipAddrList.Count - 1) * 1000);
            // The receive loop is started before the broadcasts go out; a newly started loop uses
            // the stretched timeout as its socket receive timeout.
            startRecvTask(timeout_ms);
            // Sending runs on the caller's thread, pausing about one second after each address.
            sndBroadcastMulti(ipAddrList);
            // The timeout callback runs after the delay whether or not any camera replied; this
            // class does not stop the search by itself.
            startTimeoutTask(timeout_ms, timeOutCallback);
        }

        public void StopSearchCam(OnDiscover discoverEvent)
        {
            // The count is clamped at zero, so an extra stop cannot make it negative; at zero
            // recvUdp ends once its current Receive returns or times out.
            onDiscover -= discoverEvent;
            numOfSearch--;
            if (numOfSearch < 0)
            {
                numOfSearch = 0;
            }
            if (numOfSearch == 0)
            {
                recvEnable = false;
            }
        }

        private readonly object recvLock = new object();
        private bool recvRunning;

        /// <summary>
        /// If a receive loop is already running, even one that was stopped and still waits in
        /// Receive, this call starts nothing new and that loop goes on. The running loop keeps the
        /// receive timeout it was started with.
        /// </summary>
        private async void startRecvTask(int timeout_ms)
        {
            if (recvEnable != true)
            {
                lock (recvLock)
                {
                    // Both flags are set before the task starts, so only one loop ever uses
                    // recvClient.
                    recvEnable = true;
                    if (recvRunning)
                    {
                        return;
                    }
                    recvRunning = true;
                }
                await Task.Run(() =>
                {
                    // recvUdp returns only after recvEnable goes false; the lock then either
                    // closes the socket and ends the loop or, when a new start has set recvEnable
                    // again, goes round to receive once more.
                    while (recvRunning)
                    {
                        recvUdp(timeout_ms);
                        lock (recvLock)
                        {
                            // A start that came after the loop saw the stop found it still
                            // running, so the loop goes on for it.
                            if (!recvEnable)
                            {
                                if (recvClient != null)
                                {
                                    recvClient.Close();
                                    recvClient = null;
                                }
                                recvRunning = false;
                            }
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Waits timeout_ms and calls the callback once; StopSearchCam does not cancel this wait.
        /// </summary>
        private async void startTimeoutTask(int timeout_ms, OnTimeout timeOutCallback)
        {
            await Task.Delay(timeout_ms);
            timeOutCallback();
        }
        private void recvUdp(int timeout_ms)
        {
            while (recvEnable)
            {
                try
                {
                    // The socket is created lazily on the receive port with the search timeout, so
                    // a Receive with no reply throws after timeout_ms.
                    if (recvClient == null)
                    {
                        recvClient = new UdpClient(rcvPort);
                        recvClient.Client.ReceiveTimeout = timeout_ms;
                    }
                    IPEndPoint remoteIP = null;
                    byte[] received = recvClient.Receive(ref remoteIP);
                    DiscoverCamStatus camStatus;
                    try
                    {
                        camStatus = new DiscoverCamStatus(received);
                    }
                    catch (ArgumentException)
                    {
                        // A packet too short for its own length fields raises ArgumentException
                        // and is skipped.
                        continue;
                    }
                    // Callbacks run on this background thread.
                    onDiscover?.Invoke(camStatus);
                }
                catch (Exception e)
                {
                    // Any other failure, a receive timeout included, closes and drops the socket;
                    // the next pass recreates it after the loop has rechecked recvEnable.
                    if (recvClient != null)
                    {
                        try
                        {
                            recvClient.Close();
                        }
                        catch (Exception ee) { }
                        recvClient = null;
                    }
                }
            }
        }
        /// <summary>
        /// Sends one broadcast from a socket bound to local port 7777 and closes it after the send,
        /// so no socket is kept between calls.
        /// </summary>
        private void sndBroadcast(string data)
        {
            try
            {
                if (sendClient == null)
                {
                    sendClient = new UdpClient(sndPort);
                    sendClient.EnableBroadcast = true;
                    // Connect sets the broadcast address and port as the default target, so Send
                    // needs no endpoint.
                    sendClient.Connect(new IPEndPoint(IPAddress.Broadcast, sndPort));
                }
                var buff = Encoding.UTF8.GetBytes(data);
                sendClient.Send(buff, buff.Length);
                sendClient.Close();
                sendClient = null;
            }
            catch (Exception e)
            {
                if (sendClient != null)
                {
                    try
                    {
                        sendClient.Close();
                    }
                    catch (Exception ee) { }
                    sendClient = null;
                }
            }
        }
        private void sndBroadcastMulti(List<string> data)
        {
            foreach (var ipAdd in data)    // tempIP毎にループ
            {
                // Port 0 lets the system choose a local port on that address, so each request
                // leaves from that address.
                IPEndPoint localEp = new IPEndPoint(IPAddress.Parse(ipAdd), 0);
                try
                {
                    if (sendClient == null)
                    {
                        sendClient = new UdpClient(localEp);
                        sendClient.EnableBroadcast = true;
                        sendClient.Connect(new IPEndPoint(IPAddress.Broadcast, sndPort));
                    }
                    // The payload is the sending address itself, as UTF-8 text.
                    var buff = Encoding.UTF8.GetBytes(ipAdd);
                    sendClient.Send(buff, buff.Length);
                    sendClient.Close();
                    sendClient = null;
                    System.Threading.Thread.Sleep(1000);
                }
                catch (Exception e)
                {
                    // A failed address is skipped without the one-second pause once its socket is
                    // closed.
                    if (sendClient != null)
                    {
                        try
                        {
                            sendClient.Close();
                        }
                        catch (Exception ee) { }
                        sendClient = null;
                    }
                }
            }
        }
        private string getIPAddress()
        {
            // Returns the first IPv4 address in this host's DNS entry, or an empty string when
            // there is none.
            string addr = "";
            IPHostEntry ipEntry = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ipAddr in ipEntry.AddressList)
            {
                if (ipAddr.AddressFamily == AddressFamily.InterNetwork)
                {
                    addr = ipAddr.ToString();
                    break;
                }
            }
            return addr;
        }

        /// <summary>
        /// One local IPv4 address with its subnet mask and interface type, as collected by
        /// getIPAddressMulti.
        /// </summary>
        class MyIpAddr
        {
            public string IpAddr { get; set; }
            public string SubNet { get; set; }
            public NetworkInterfaceType NwType { get; set; }
        }

        private List<MyIpAddr> getIPAddressMulti()
        {
            List<MyIpAddr> ipv4 = new List<MyIpAddr>();

            NetworkInterface[] nwInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            // Keeps the IPv4 unicast addresses of interfaces that are up and not loopback; an
            // empty list means no such address.
            foreach (NetworkInterface nw in nwInterfaces)
            {
                if (nw.OperationalStatus == OperationalStatus.Up)
                {
                    Console.WriteLine("[IFType]: " + nw.NetworkInterfaceType.ToString());
                    if (NetworkInterfaceType.Loopback != nw.NetworkInterfaceType)
                    {
                        foreach (var un in nw.GetIPProperties().UnicastAddresses)
                        {
                            if (un.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ipv4.Add(new MyIpAddr()
                                {
                                    IpAddr = un.Address.ToString(),
                                    SubNet = un.IPv4Mask.ToString(),
                                    NwType = nw.NetworkInterfaceType,
                                });
                            }
                        }
                    }
                }
            }
            return ipv4;
        }
        /// <summary>
        /// Parsed discovery reply. Bytes 0 to 15 hold the camera's address text padded with zero
        /// bytes, byte 16 the address mode and byte 17 the host name length H, followed by H name
        /// bytes, one serial length byte S and S serial bytes, all text in UTF-8.
        /// </summary>
        public class DiscoverCamStatus
        {
            private const int COUNT_IP_ADDR = 16;
            private const int IDX_MODE = 16;
            private const int IDX_HOSTNAME_LEN = 17;

            public string IpAddr = "";
            public enum AddrMode
            {
                None = -1,
                Registed = 1,
                Wifi = 0,
                EtherNet = 15,
                USB = 240,
                PC = 255,
            };
            public AddrMode addrMode = AddrMode.None;
            public string HostName = "";
            public string Serial;


            public string LocalIpAddr = "";
            public NetworkInterfaceType NwType;

            /// <summary>
            /// Throws ArgumentException when the packet is null or shorter than length bytes;
            /// recvUdp skips such packets.
            /// </summary>
            private static void requireLength(byte[] dataBytes, int length)
            {
                if (dataBytes == null || dataBytes.Length < length)
                {
                    throw new ArgumentException("Discovery packet is too short.", "dataBytes");
                }
            }

            public DiscoverCamStatus(byte[] dataBytes)
            {
                // Each length is checked before it is used: with H = 5 and S = 8, 18 bytes are
                // needed to read H, 24 to read S at index 23, and 32 to read the serial from 24 to
                // 31.
                requireLength(dataBytes, IDX_HOSTNAME_LEN + 1);
                IpAddr = Encoding.UTF8.GetString(dataBytes, 0, COUNT_IP_ADDR).Trim('\0');

                // Enum.ToObject does not check the value, so a byte that matches no AddrMode
                // member is kept as an unnamed value.
                addrMode = (AddrMode)Enum.ToObject(typeof(AddrMode), dataBytes[IDX_MODE]);

                int hostLen = dataBytes[IDX_HOSTNAME_LEN];
                requireLength(dataBytes, hostLen + IDX_HOSTNAME_LEN + 2);
                HostName = Encoding.UTF8.GetString(dataBytes, IDX_HOSTNAME_LEN + 1, hostLen);

                int serialLen = dataBytes[hostLen + IDX_HOSTNAME_LEN + 1];

                int index = hostLen + IDX_HOSTNAME_LEN + 2;
                requireLength(dataBytes, index + serialLen);
                Serial = Encoding.UTF8.GetString(dataBytes, index, serialLen);

                // This constructor leaves the interface type at its default; the next one records
                // it.
                NwType = default(NetworkInterfaceType);
            }

            /// <summary>
            /// Same parsing as the constructor above, plus the interface type the reply is tagged
            /// with.
            /// </summary>
            public DiscoverCamStatus(byte[] dataBytes, NetworkInterfaceType nwType)
            {
                requireLength(dataBytes, IDX_HOSTNAME_LEN + 1);
                IpAddr = Encoding.UTF8.GetString(dataBytes, 0, COUNT_IP_ADDR).Trim('\0');

                addrMode = (AddrMode)Enum.ToObject(typeof(AddrMode), dataBytes[IDX_MODE]);

                int hostLen = dataBytes[IDX_HOSTNAME_LEN];
                requireLength(dataBytes, hostLen + IDX_HOSTNAME_LEN + 2);
                HostName = Encoding.UTF8.GetString(dataBytes, IDX_HOSTNAME_LEN + 1, hostLen);

                int serialLen = dataBytes[hostLen + IDX_HOSTNAME_LEN + 1];

                int index = hostLen + IDX_HOSTNAME_LEN + 2;
                requireLength(dataBytes, index + serialLen);
                Serial = Encoding.UTF8.GetString(dataBytes, index, serialLen);

                NwType = nwType;
            }

            /// <summary>
            /// Builds an entry without a packet from a name and serial; IpAddr stays empty and the
            /// mode defaults to Registed.
            /// </summary>
            public DiscoverCamStatus(string camName, string serial, AddrMode addrMode = AddrMode.Registed)
            {
                HostName = camName;
                Serial = serial;
                this.addrMode = addrMode;
            }

            /// <summary>
            /// Passes only Serial and HostName on to the new CameraData.
            /// </summary>
            public CameraData ToCameraData()
            {
                return new CameraData(Serial, HostName);
            }
        }
    }
}
