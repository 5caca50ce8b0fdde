// Stand-in for the network thermal camera (a device), which is not here. It answers the viewer's
// UDP search and its TCP control connection as PDCam_SearchCam and PDCam_CameraControl expect,
// and streams a synthetic 160 x 120 thermal image: a room at about 22 degrees with one warm area.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CameraStandIn
{
    public class CameraServer : IDisposable
    {
        public const int DiscoveryPort = 7777;
        public const int DiscoveryReplyPort = 8888;
        public const int ControlPort = 23456;

        private const uint CMD_R_IMAGE = 0x01000000;
        private const uint CMD_R_CPI_SETTING = 0x010000a4;
        private const uint CMD_R_SSID_LIST = 0x010000f1;
        private const uint CMD_R_CONNECTED_SSID = 0x010000f2;
        private const uint CMD_R_HOST_NAME = 0x010000f3;

        private const uint CMD_S_SET_FFC = 0x01010242;
        private const uint CMD_S_REBOOT = 0x01010010;
        private const uint CMD_S_SND_IMAGE = 0x01010020;
        private const uint CMD_S_FRAME_RATE = 0x01010030;
        private const uint CMD_S_DISCONNECT = 0x01010041;
        private const uint CMD_S_CPI_REMOVE = 0x010100a0;
        private const uint CMD_S_CPI_REQ = 0x010100a4;
        private const uint CMD_S_CPI_SETTING = 0x010100aa;
        private const uint CMD_S_WIFI_SETTING = 0x010100f0;
        private const uint CMD_S_WIFI_SCAN_REQ = 0x010100f1;
        private const uint CMD_S_NAME_SET = 0x010100ff;
        private const uint CMD_S_SSID_REQ = 0x010100f2;
        private const uint CMD_S_NAME_REQ = 0x010100f3;

        private const byte MODE_ETHERNET = 15;
        private const int WIDTH = 160;
        private const int HEIGHT = 120;
        private const int STATUS_LENGTH = 328;
        private const int KELVIN_OFFSET = 27315;
        private const int ROOM_TEMP = 2200;
        private const int FFC_RUNNING_MS = 1000;

        public static readonly string[] AccessPoints = { "standin-ap-1", "standin-ap-2", "standin-ap-3" };

        private readonly object sync = new object();
        private UdpClient discovery;
        private TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private volatile bool running;
        private int frameCounter = 0;
        private DateTime ffcStart = DateTime.MinValue;

        public string Serial { get; private set; }
        public string HostName { get; private set; }
        public string Address { get; private set; }
        /// <summary>Skin temperature of the warm area in degrees.</summary>
        public double SkinTemperature { get; set; }
        public string Ssid { get; private set; }
        public string CloudPiUid { get; private set; }
        /// <summary>Frames a second, as the last frame rate command set it.</summary>
        public int FramesPerSecond { get; private set; }
        public int FfcCount { get; private set; }

        public CameraServer(string serial, string hostName, string address = "127.0.0.1", double skinTemperature = 34.0)
        {
            Serial = serial;
            HostName = hostName;
            Address = address;
            SkinTemperature = skinTemperature;
            Ssid = "";
            CloudPiUid = "";
            FramesPerSecond = 9;
        }

        public void Start()
        {
            running = true;
            discovery = new UdpClient(DiscoveryPort);
            // The control port listens at the address the camera reports.
            listener = new TcpListener(IPAddress.Parse(Address), ControlPort);
            listener.Start();
            StartThread(DiscoveryLoop);
            StartThread(AcceptLoop);
        }

        public void Dispose()
        {
            running = false;
            discovery?.Close();
            listener?.Stop();
            lock (clients)
            {
                foreach (var client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }

        private static void StartThread(ThreadStart loop)
        {
            new Thread(loop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A request's payload is the asker's address as text; the answer goes there, port 8888.
        /// </summary>
        private void DiscoveryLoop()
        {
            while (running)
            {
                try
                {
                    IPEndPoint remote = null;
                    byte[] request = discovery.Receive(ref remote);
                    IPAddress asker;
                    if (!IPAddress.TryParse(Encoding.UTF8.GetString(request).Trim('\0'), out asker))
                    {
                        continue;
                    }
                    using (var sender = new UdpClient())
                    {
                        byte[] reply = DiscoveryReply();
                        sender.Send(reply, reply.Length, new IPEndPoint(asker, DiscoveryReplyPort));
                    }
                }
                catch (Exception)
                {
                    if (!running)
                    {
                        return;
                    }
                }
            }
        }

        private byte[] DiscoveryReply()
        {
            var reply = new List<byte>();
            byte[] address = new byte[16];
            byte[] addressText = Encoding.UTF8.GetBytes(Address);
            Array.Copy(addressText, address, Math.Min(16, addressText.Length));
            reply.AddRange(address);
            reply.Add(MODE_ETHERNET);
            AddText(reply, HostName);
            AddText(reply, Serial);
            return reply.ToArray();
        }

        private static void AddText(List<byte> data, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            data.Add((byte)bytes.Length);
            data.AddRange(bytes);
        }

        private void AcceptLoop()
        {
            while (running)
            {
                try
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    StartThread(() => Serve(client));
                }
                catch (Exception)
                {
                    if (!running)
                    {
                        return;
                    }
                }
            }
        }

        private class Connection
        {
            public NetworkStream Stream;
            public volatile bool ImageEnabled;
            public volatile bool Open = true;
        }

        private void Serve(TcpClient client)
        {
            var conn = new Connection { Stream = client.GetStream() };
            StartThread(() => SendFrames(conn));
            try
            {
                byte[] header = { 0xEF, 0xBE, 0x00, 0x00 };
                int matched = 0;
                while (running && conn.Open)
                {
                    int b = conn.Stream.ReadByte();
                    if (b < 0)
                    {
                        break;
                    }
                    matched = (b == header[matched]) ? matched + 1 : (b == header[0] ? 1 : 0);
                    if (matched < header.Length)
                    {
                        continue;
                    }
                    matched = 0;
                    byte[] head = ReadExactly(conn.Stream, 8);
                    uint cmd = (uint)(head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3]);
                    int length = head[4] | head[5] << 8 | head[6] << 16 | head[7] << 24;
                    byte[] body = ReadExactly(conn.Stream, length);
                    // The first two bytes echo the command.
                    byte[] payload = new byte[Math.Max(0, length - 2)];
                    Array.Copy(body, Math.Min(2, body.Length), payload, 0, payload.Length);
                    Handle(conn, cmd, payload);
                }
            }
            catch (Exception)
            {
                // the viewer went away
            }
            conn.Open = false;
            client.Close();
            lock (clients)
            {
                clients.Remove(client);
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return data;
        }

        private void Handle(Connection conn, uint cmd, byte[] payload)
        {
            switch (cmd)
            {
                case CMD_S_NAME_SET:
                    HostName = Encoding.UTF8.GetString(payload, 1, Math.Min(payload[0], payload.Length - 1));
                    break;
                case CMD_S_NAME_REQ:
                    Reply(conn, CMD_R_HOST_NAME, TextReply(HostName));
                    break;
                case CMD_S_SSID_REQ:
                    Reply(conn, CMD_R_CONNECTED_SSID, TextReply(Ssid));
                    break;
                case CMD_S_WIFI_SETTING:
                    // Mode 0 carries the SSID and key; mode 1 (WPS) changes nothing here.
                    if (payload.Length > 1 && payload[0] == 0)
                    {
                        Ssid = Encoding.UTF8.GetString(payload, 2, payload[1]);
                    }
                    break;
                case CMD_S_WIFI_SCAN_REQ:
                    {
                        var list = new List<byte> { (byte)AccessPoints.Length };
                        for (int i = 0; i < AccessPoints.Length; i++)
                        {
                            AddText(list, AccessPoints[i]);
                            list.Add((byte)(60 - 10 * i));
                        }
                        Reply(conn, CMD_R_SSID_LIST, list.ToArray());
                        break;
                    }
                case CMD_S_CPI_SETTING:
                    CloudPiUid = Encoding.UTF8.GetString(payload, 0, Math.Min(20, payload.Length)).TrimEnd('\0');
                    break;
                case CMD_S_CPI_REMOVE:
                    CloudPiUid = "";
                    break;
                case CMD_S_CPI_REQ:
                    {
                        var setting = new List<byte> { (byte)(CloudPiUid != "" ? 1 : 0) };
                        setting.AddRange(Encoding.UTF8.GetBytes(CloudPiUid));
                        Reply(conn, CMD_R_CPI_SETTING, setting.ToArray());
                        break;
                    }
                case CMD_S_SET_FFC:
                    FfcCount++;
                    ffcStart = DateTime.Now;
                    break;
                case CMD_S_FRAME_RATE:
                    FramesPerSecond = payload.Length > 0 && payload[0] == 1 ? 4 : payload.Length > 0 && payload[0] == 2 ? 1 : 9;
                    break;
                case CMD_S_SND_IMAGE:
                    conn.ImageEnabled = payload.Length > 0 && payload[0] == 1;
                    break;
                case CMD_S_DISCONNECT:
                // Reboot only closes this connection here, and the name, SSID and other settings
                // stay; a real reboot restarts the whole device.
                case CMD_S_REBOOT:
                    conn.Open = false;
                    conn.Stream.Close();
                    break;
            }
        }

        private static byte[] TextReply(string text)
        {
            var data = new List<byte>();
            AddText(data, text);
            return data.ToArray();
        }

        /// <summary>
        /// Replies carry the two-byte command echo before their data, as the viewer's requests do.
        /// </summary>
        private void Reply(Connection conn, uint cmd, byte[] data)
        {
            var body = new List<byte> { (byte)(cmd >> 8), (byte)cmd };
            body.AddRange(data);
            Send(conn, cmd, body.ToArray(), body.Count);
        }

        private void Send(Connection conn, uint cmd, byte[] body, int lengthField)
        {
            var packet = new List<byte> { 0xEF, 0xBE, 0x00, 0x00, (byte)(cmd >> 24), (byte)(cmd >> 16), (byte)(cmd >> 8), (byte)cmd };
            packet.AddRange(BitConverter.GetBytes(lengthField));
            packet.AddRange(body);
            lock (conn)
            {
                conn.Stream.Write(packet.ToArray(), 0, packet.Count);
            }
        }

        private void SendFrames(Connection conn)
        {
            try
            {
                while (running && conn.Open)
                {
                    if (conn.ImageEnabled)
                    {
                        byte[] frame = ImageFrame();
                        // The length field leaves out the 16-byte frame header.
                        Send(conn, CMD_R_IMAGE, frame, frame.Length - 16);
                    }
                    Thread.Sleep(1000 / FramesPerSecond);
                }
            }
            catch (Exception)
            {
                conn.Open = false;
            }
        }

        /// <summary>
        /// Frame header (thermal, visible and status lengths, reserved), the thermal rows in
        /// hundredths of a kelvin, no visible image, then the status block.
        /// </summary>
        private byte[] ImageFrame()
        {
            byte[] thermal = ThermalImage();
            byte[] status = StatusBlock();
            var frame = new List<byte>();
            frame.AddRange(BitConverter.GetBytes(thermal.Length));
            frame.AddRange(BitConverter.GetBytes(0));
            frame.AddRange(BitConverter.GetBytes(status.Length));
            frame.AddRange(new byte[4]);
            frame.AddRange(thermal);
            frame.AddRange(status);
            return frame.ToArray();
        }

        /// <summary>
        /// Each row is 164 big-endian words: 2 words, the left 80 pixels, 2 words, the right 80.
        /// </summary>
        private byte[] ThermalImage()
        {
            int skin = (int)Math.Round(SkinTemperature * 100);
            byte[] data = new byte[HEIGHT * (WIDTH + 4) * 2];
            for (int y = 0; y < HEIGHT; y++)
            {
                for (int x = 0; x < WIDTH; x++)
                {
                    double dx = (x - WIDTH / 2) / 20.0;
                    double dy = (y - HEIGHT / 2) / 26.0;
                    int celsius = dx * dx + dy * dy <= 1.0 ? skin : ROOM_TEMP + (x + y) % 20;
                    int value = celsius + KELVIN_OFFSET;
                    int word = y * (WIDTH + 4) + x + (x < WIDTH / 2 ? 2 : 4);
                    data[2 * word] = (byte)(value >> 8);
                    data[2 * word + 1] = (byte)value;
                }
            }
            return data;
        }

        /// <summary>
        /// Serial, frame counter, FPA and housing temperature, FFC state; case 0 keeps the default
        /// coefficients.
        /// </summary>
        private byte[] StatusBlock()
        {
            byte[] status = new byte[STATUS_LENGTH];
            byte[] serial = Encoding.ASCII.GetBytes(Serial);
            Array.Copy(serial, 0, status, 14, Math.Min(15, serial.Length));
            int count = Interlocked.Increment(ref frameCounter);
            status[44] = (byte)(count >> 8);
            status[45] = (byte)count;
            status[47] = (byte)(count >> 16);
            int fpa = 3000 + KELVIN_OFFSET;
            int housing = 2900 + KELVIN_OFFSET;
            status[52] = (byte)(fpa >> 8);
            status[53] = (byte)fpa;
            status[56] = (byte)(housing >> 8);
            status[57] = (byte)housing;
            int ffcState = ffcStart == DateTime.MinValue ? 0 : (DateTime.Now - ffcStart).TotalMilliseconds < FFC_RUNNING_MS ? 1 : 2;
            status[11] = (byte)(ffcState << 4);
            return status;
        }
    }
}
