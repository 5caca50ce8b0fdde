/*
 * Connects to one camera over TCP, streams its image frames and replies to the application as
 * events, and sends it single commands. Start picks a local IPv4 interface on the camera's subnet,
 * opens the socket and starts a receive thread. That thread runs a three-state parser (sync
 * header, command and length, payload) over the one shared NetworkStream and hands each complete
 * message to AnalyzePayload. AnalyzePayload decodes the message and raises the matching event on
 * the receive thread. The public command methods build frames through SendBytes on the caller's
 * thread, and Stop ends the thread and closes the socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Media.Imaging;
using System.IO;

namespace PDCViewer
{
    /// <summary>
    /// One instance serves one camera address. Commands sent before Start succeeds are dropped
    /// silently, because SendBytes writes only when a stream exists.
    /// </summary>
    class PDCam_CameraControl
    {
        private const int PORT_NO = 23456;
        /// <summary>
        /// Read timeout in milliseconds. A camera that sends nothing for this long makes a read
        /// throw, which counts as a failed read in the receive loop.
        /// </summary>
        private const int TIME_OUT = 5000;

        private const int THERMAL_SIZE = 160 * 120;
        /// <summary>
        /// Byte size of a full-size thermal block: 160*120 16-bit words plus 480 extra words, which
        /// is four extra words per row over 120 rows.
        /// </summary>
        private const int THERMAL_SIZE_BYTE = 160 * 120 * 2 + 480 * 2;
        private const int THERMAL_SIZE_S = 80 * 60;
        /// <summary>
        /// Byte size of a small thermal block: 80*60 words plus 120 extra words, which is two extra
        /// words per row over 60 rows. convertThermalArray picks the small layout only on an exact
        /// match with this size.
        /// </summary>
        private const int THERMAL_SIZE_BYTE_S = 80 * 60 * 2 + 120 * 2;
        /// <summary>
        /// Largest first allocation for a payload buffer. Longer payloads grow from here by
        /// doubling.
        /// </summary>
        private const int PAYLOAD_BUFFER_STEP = 64 * 1024;

        // Commands from camera 
        private const UInt32 CMD_R_IMAGE = 0x01000000;
        private const UInt32 CMD_R_CPI_SETTIG = 0x010000a4;
        private const UInt32 CMD_R_SSID_LIST = 0x010000f1;
        private const UInt32 CMD_R_CONNECTED_SSID = 0x010000f2;
        private const UInt32 CMD_R_HOST_NAME = 0x010000f3;

        // Command to camera
        private const UInt32 CMD_S_SET_FFC = 0x01010242;
        private const UInt32 CMD_S_REBOOT = 0x01010010;
        private const UInt32 CMD_S_SND_IMAGE = 0x01010020;
        private const UInt32 CMD_S_FRAME_RATE = 0x01010030;
        private const UInt32 CMD_S_DISCONNECT = 0x01010041;
        private const UInt32 CMD_S_PARALLAX = 0x01010070;
        private const UInt32 CMD_S_TRIM = 0x01010071;
        private const UInt32 CMD_S_CORRECT_PARAM = 0x01010072;
        private const UInt32 CMD_S_CPI_REMOVE = 0x010100a0;
        private const UInt32 CMD_S_CPI_REQ = 0x010100a4;
        private const UInt32 CMD_S_CPI_SETTING = 0x010100aa;
        private const UInt32 CMD_S_WIFI_SETTING = 0x010100f0;
        private const UInt32 CMD_S_WIFI_SCAN_REQ = 0x010100f1;
        private const UInt32 CMD_S_NAME_SET = 0x010100ff;
        private const UInt32 CMD_S_SSID_REQ = 0x010100f2;
        private const UInt32 CMD_S_NAME_REQ = 0x010100f3;
        private const UInt32 CMD_S_UPDATE = 0x01010fff;

        /// <summary>
        /// colorImg is null when the frame has no JPEG or it fails to decode. thermalData holds one
        /// 16-bit value per pixel, row by row.
        /// </summary>
        public delegate void UpdateImage(BitmapSource colorImg, char[] thermalData, CameraStatusData camStatus);
        public delegate void ConnectStateChanged(ConnectState connectState);
        public delegate void RecvCurrentSSID(string ssid);
        public delegate void RecvCameraName(string camName);
        public delegate void WifiScanResult(List<AccessPoint> aps);
        public delegate void RecvCloudPiSetting(string uid);

        private string ipAddr;

        public ConnectState connectState = ConnectState.init;

        private TcpClient client;
        private NetworkStream cStream;
        private Thread recvThread;
        /// <summary>
        /// Loop flag for the receive thread. Start sets it and Stop clears it.
        /// </summary>
        private bool isRecvEnable = false;

        /// <summary>
        /// All events except ConnectionFailed and Connected are raised from the receive thread or
        /// from a helper thread, never from the caller of Start.
        /// </summary>
        public event ConnectStateChanged onConnectStateChanged;
        public event UpdateImage onUpdateImage;
        public event RecvCloudPiSetting onRecvCloudPiSetting;
        public event WifiScanResult onWifiScanResult;
        public event RecvCurrentSSID onRecvCurrentSSID;
        public event RecvCameraName onRecvCameraName;

        public enum ConnectState { init, Connected, ConnectionFailed, Disconnected };

        public PDCam_CameraControl(string ipAddr)
        {
            this.ipAddr = ipAddr;
        }

        /// <summary>
        /// Clears the loop flag, then aborts the receive thread and waits for it before closing the
        /// stream and socket. This keeps the loop from touching a closed stream. Does nothing when
        /// Start never created a client.
        /// </summary>
        public void Stop()
        {
            if (client != null)
            {
                isRecvEnable = false;
                if (recvThread != null)
                {
                    recvThread.Abort();
                    recvThread.Join();
                }
                if (cStream != null)
                {
                    cStream.Close();
                }
                client.Close();
            }
        }

        /// <summary>
        /// Binds to a local address on the camera's subnet when one exists, so the connection
        /// leaves through that interface. Otherwise the system chooses the route. Connected or
        /// ConnectionFailed is raised on the calling thread.
        /// </summary>
        public void Start()
        {
            try
            {
                List<MyIpAddr> ipList = getIPAddressMulti();
                MyIpAddr selIp = null;
                IPEndPoint localEP = null;
                if (ipList != null)
                {
                    int count = 0;
                    foreach (var ip in ipList)
                    {
                        if (ip.IsSubNetEquals(ipAddr))
                        {
                            count++;
                            if (selIp != null)
                            {
                                // With several matches, the first one is kept unless a later
                                // Ethernet interface can replace a wireless one. Wired is
                                // therefore preferred whatever the order of the list.
                                if (ip.NwType == NetworkInterfaceType.Ethernet && selIp.NwType == NetworkInterfaceType.Wireless80211)
                                {
                                    // Port 0 lets the system pick the local port.
                                    localEP = new IPEndPoint(IPAddress.Parse(ip.IpAddr), 0);
                                    selIp = ip;
                                }
                            }
                            else
                            {
                                localEP = new IPEndPoint(IPAddress.Parse(ip.IpAddr), 0);
                                selIp = ip;
                            }
                        }
                    }
                }
                if (localEP != null)
                {
                    client = new TcpClient(localEP);
                    client.Connect(ipAddr, PORT_NO);
                }
                else
                {
                    client = new TcpClient(ipAddr, PORT_NO);
                }
                cStream = client.GetStream();
                // Only reads get the timeout. Writes in SendBytes block without a limit.
                cStream.ReadTimeout = TIME_OUT;

                // The receive thread starts before Connected is raised, so its events can fire
                // while Connected handlers are still running.
                startReadThread();
                if (onConnectStateChanged != null)
                {
                    onConnectStateChanged(ConnectState.Connected);
                }
            }
            catch (Exception)
            {
                if (onConnectStateChanged != null)
                {
                    // Any failure lands here, including an ipAddr that is not a valid IP address
                    // and a refused connection.
                    onConnectStateChanged(ConnectState.ConnectionFailed);
                }
            }
        }

        private void startReadThread()
        {
            isRecvEnable = true;
            recvThread = new Thread(() =>
            {
                // Parser state is kept only in these locals, so each Start begins with a clean
                // parser.
                var readState = ReadState.WaitHeader;
                // Sync bytes that mark each message start. SendBytes writes the same four bytes.
                byte[] head = { 0xef, 0xbe, 0x00, 0x00 };
                int recvStep = 0;
                int recvBytes = 0;

                // Holds the 8 bytes that follow the sync bytes: a 4-byte command and a 4-byte
                // length.
                byte[] tmpByte = new byte[10];
                // Reused across messages and resized for each one.
                byte[] payload = new byte[0];

                UInt32 recvCmd = 0x00000000;
                int recvPayloadLength = 0;

                int reconnectCount = 0;

                while (isRecvEnable)
                {
                    try
                    {

                        switch (readState)
                        {
                            case ReadState.WaitHeader:
                                // The header is matched one byte at a time. A wrong byte resets
                                // the match to the first sync byte, so the parser resynchronises
                                // after junk.
                                if (ReadStream(tmpByte, 0, 1) > 0)
                                {
                                    if (tmpByte[0] == head[recvStep])
                                    {
                                        recvStep++;
                                        if (recvStep >= head.Length)
                                        {
                                            readState = ReadState.WaitRecvCmd;
                                            recvStep = 0;
                                        }
                                    }
                                    else
                                    {
                                        recvStep = 0;
                                    }
                                }
                                break;
                            case ReadState.WaitRecvCmd:
                                // A read can return fewer bytes than asked for. recvBytes carries
                                // the partial count over to the next pass until all 8 bytes are
                                // in.
                                recvBytes += ReadStream(tmpByte, recvBytes, (8 - recvBytes));
                                if (recvBytes == 8)
                                {
                                    // The command is big-endian and the length is little-endian,
                                    // the same byte order SendBytes writes.
                                    recvCmd = (UInt32)((tmpByte[0] << 24) | (tmpByte[1] << 16) | (tmpByte[2] << 8) | (tmpByte[3]));
                                    recvPayloadLength = tmpByte[4] | (tmpByte[5] << 8) | (tmpByte[6] << 16) | (tmpByte[7] << 24);
                                    if (recvCmd == CMD_R_IMAGE)
                                    {
                                        // Image frames are read 16 bytes longer than their length
                                        // field states. That is also the size of the length prefix
                                        // AnalyzeImageFrame parses.
                                        recvPayloadLength += 16;
                                    }

                                    recvBytes = 0;
                                    // A length with its top bit set decodes as negative. The
                                    // message is then skipped and the parser hunts for the next
                                    // header.
                                    if (recvPayloadLength < 0)
                                    {
                                        readState = ReadState.WaitHeader;
                                        break;
                                    }

                                    // the buffer grows as the payload arrives
                                    Array.Resize(ref payload, Math.Min(recvPayloadLength, PAYLOAD_BUFFER_STEP));
                                    readState = ReadState.WaitPayload;
                                }
                                break;
                            case ReadState.WaitPayload:
                                // The buffer doubles only once it is full. Example: a length of
                                // 200000 gives 65536, then 131072, then 200000, because growth is
                                // capped at the message length.
                                if (recvBytes == payload.Length && payload.Length < recvPayloadLength)
                                {
                                    Array.Resize(ref payload, (int)Math.Min((long)recvPayloadLength, (long)payload.Length * 2));
                                }
                                recvBytes += ReadStream(payload, recvBytes, (payload.Length - recvBytes));
                                // At this point payload.Length always equals recvPayloadLength, so
                                // the parsers get an array of exactly the message size. A
                                // zero-length message is dispatched with an empty array without
                                // reading anything.
                                if (recvBytes == recvPayloadLength)
                                {
                                    // payload解析
                                    AnalyzePayload(recvCmd, payload);
                                    recvBytes = 0;
                                    readState = ReadState.WaitHeader;
                                }
                                break;
                        }
                        // Any pass without an exception resets the failure count. Only consecutive
                        // failures end the loop.
                        reconnectCount = 0;
                    }
                    catch (Exception )
                    {
                        // Up to five consecutive failures are tolerated, with pauses of 0, 100,
                        // 200, 300 and 400 ms. Each one drops any partial message and returns to
                        // header hunting.
                        if (reconnectCount < 5)
                        {
                            Thread.Sleep(reconnectCount * 100);
                            reconnectCount++;
                            readState = ReadState.WaitHeader;
                            recvStep = 0;
                            recvBytes = 0;
                        }
                        else
                        {
                            // Disconnected is raised on a separate thread, and the break ends the
                            // receive loop. The handler therefore never runs on the thread it
                            // might want to stop.
                            new Thread(() =>
                            {
                                if (onConnectStateChanged != null)
                                {
                                    onConnectStateChanged(ConnectState.Disconnected);
                                }
                            }).Start();
                            break;
                        }
                    }
                }
            });
            // Raised priority keeps the frame stream drained while the UI thread is busy.
            recvThread.Priority = ThreadPriority.AboveNormal;
            recvThread.Start();
        }

        private enum ReadState { WaitHeader, WaitRecvCmd, WaitPayload };

        /// <summary>
        /// A read that returns nothing means the camera closed the connection, and fails as a
        /// broken read does.
        /// </summary>
        private int ReadStream(byte[] buffer, int offset, int count)
        {
            // A zero-byte request returns 0 without throwing. Empty payloads can therefore pass
            // through the payload state.
            int read = cStream.Read(buffer, offset, count);
            if (read == 0 && count > 0)
            {
                throw new IOException("the camera closed the connection");
            }
            return read;
        }

        /// <summary>
        /// Runs on the receive thread, so all events raised from here do too. Commands not listed
        /// are read and then ignored.
        /// </summary>
        private void AnalyzePayload(UInt32 cmd, byte[] payload)
        {
            switch (cmd)
            {
                case CMD_R_IMAGE:
                    AnalyzeImageFrame(payload);
                    break;
                case CMD_R_CPI_SETTIG:
                    AnalyseCloudPiSetting(payload);
                    break;
                case CMD_R_HOST_NAME:
                    {
                        // The text starts at offset 3 and runs to the end of the payload.
                        string camName = Encoding.UTF8.GetString(payload.Skip(3).ToArray());
                        if (onRecvCameraName != null)
                        {
                            onRecvCameraName(camName);
                        }
                        break;
                    }
                case CMD_R_SSID_LIST:
                    AnalyzeWifiScanResult(payload);
                    break;
                case CMD_R_CONNECTED_SSID:
                    {
                        string ssid = Encoding.UTF8.GetString(payload.Skip(3).ToArray());
                        if (onRecvCurrentSSID != null)
                        {
                            onRecvCurrentSSID(ssid);
                        }
                        break;
                    }
            }
        }

        private void AnalyzeImageFrame(byte[] payload)
        {
            // Only IndexOutOfRangeException is swallowed, which drops the frame with no event.
            // Other exceptions propagate to the receive loop.
            try
            {
                int recvPos = 0;
                // Prefix of three little-endian 32-bit lengths (thermal, colour JPEG, status) and
                // 4 skipped bytes, 16 bytes in all. The three blocks follow back to back in that
                // order.
                int thrLength = payload[recvPos++] | (payload[recvPos++] << 8) | (payload[recvPos++] << 16) | (payload[recvPos++] << 24);
                int camLength = payload[recvPos++] | (payload[recvPos++] << 8) | (payload[recvPos++] << 16) | (payload[recvPos++] << 24);
                int camStatusLength = payload[recvPos++] | (payload[recvPos++] << 8) | (payload[recvPos++] << 16) | (payload[recvPos++] << 24);
                recvPos += 4;

                // 赤外線画像切り出し
                byte[] tmpThermal = new byte[thrLength];
                Array.Copy(payload, recvPos, tmpThermal, 0, thrLength);
                recvPos += thrLength;

                // 赤外線画像変換
                int width = 0, height = 0;
                // Also sets width and height, which are passed on to CameraStatusData.
                var thermalArray = convertThermalArray(tmpThermal, ref width, ref height);

                BitmapSource colorBmpSrc;
                // カラー画像切り出しと複合化
                try
                {
                    // A missing or undecodable JPEG gives a null colour image, but the thermal
                    // data and status are still delivered.
                    if (camLength > 0)
                    {
                        byte[] colorJpeg = new byte[camLength];
                        Array.Copy(payload, recvPos, colorJpeg, 0, camLength);
                        colorBmpSrc = new JpegBitmapDecoder(new MemoryStream(colorJpeg), BitmapCreateOptions.None, BitmapCacheOption.Default).Frames[0];
                    }
                    else
                    {
                        colorBmpSrc = null;
                    }
                }catch(Exception)
                {
                    colorBmpSrc = null;
                }
                // Advances past the JPEG even when decoding failed, so the status block is still
                // found.
                recvPos += camLength;

                // カメラステータスデータ切り出し
                var camStatusBa = new byte[camStatusLength];
                Array.Copy(payload, recvPos, camStatusBa, 0, camStatusLength);
                var camStatus = new CameraStatusData(width, height, camStatusBa);

                if (onUpdateImage != null)
                {
                    onUpdateImage(colorBmpSrc, thermalArray, camStatus);
                }
            }
            catch (IndexOutOfRangeException)
            {

            }
        }

        /// <summary>
        /// Converts big-endian 16-bit pixels into chars, one per pixel, dropping the filler words
        /// in each row. The layout is chosen only by byte count: anything other than the small size
        /// is parsed as full-size.
        /// </summary>
        private char[] convertThermalArray(byte[] recvData, ref int image_width, ref int image_height)
        {
            // 赤外線画像タイプ
            int thermalType = 0;
            if (recvData.Length == THERMAL_SIZE_BYTE_S) thermalType = 1;

            char[] array = new char[thermalType == 1 ? THERMAL_SIZE_S : THERMAL_SIZE];
            // The output size comes from the THERMAL_SIZE constants and the loop bounds come from
            // AppConst. Indexing stays in range only while they agree.
            image_width = thermalType == 0 ? AppConst.THERMAL_WIDTH : AppConst.THERMAL_WIDTH_S;    //タイプより画像サイズ取得
            image_height = thermalType == 0 ? AppConst.THERMAL_HEIGHT : AppConst.THERMAL_HEIGHT_S;
            if (thermalType == 0)      //赤外線画像　※NバージョンとHバージョンの画像フォーマットと利き角が異なり
            {
                // 画像幅が4byteずつずれる(プロトコル上の仕様)
                for (int y = 0; y < image_height; y++)
                {
                    for (int x = 0; x < image_width; x++)
                    {
                        // Each row is width+4 words: 2 filler words, the left half, 2 more filler
                        // words, then the right half. Row 0, column 0 is byte 4, and row 1, column
                        // 0 is byte 2*(width+4)+4.
                        int i = 2 * ((y * (image_width + 4)) + x) + 4;
                        if (x < (image_width / 2))
                        {
                            array[(image_width * y) + x] = (char)(((recvData[i] & 0xff) << 8) | (recvData[i + 1] & 0xff));
                        }
                        else
                        {
                            // The right half is 4 bytes further on, which skips the mid-row
                            // filler.
                            array[(image_width * y) + x] = (char)(((recvData[i + 4] & 0xff) << 8) | (recvData[i + 5] & 0xff));
                        }
                    }
                }
            }
            else
            {
                for (int y = 0; y < image_height; y++)
                {
                    for (int x = 0; x < image_width; x++)
                    {
                        // Each small row is width+2 words with 2 filler words first. Row 0, column
                        // 0 is byte 4, and row 1, column 0 is byte 2*(width+4).
                        int i = 2 * ((y * (image_width + 2)) + x + 2);
                        array[(image_width * y) + x] = (char)(((recvData[i] & 0xff) << 8) | (recvData[i + 1] & 0xff));
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// The entry count is at offset 2, and entries start at offset 3. Each entry is a length
        /// byte, that many UTF-8 SSID bytes and one signal byte. Example: count 1 followed by 04
        /// 'h' 'o' 'm' 'e' 2A gives SSID "home" with Quality "42/70".
        /// </summary>
        private void AnalyzeWifiScanResult(byte[] payload)
        {
            List<AccessPoint> aps = new List<AccessPoint>();
            int len = payload[2];
            int recvPos = 3;
            for (int i = 0; i < len; i++)
            {
                int ssidLen = payload[recvPos++];
                string ssid = Encoding.UTF8.GetString(payload.Skip(recvPos).Take(ssidLen).ToArray());
                recvPos += ssidLen;
                // A payload shorter than its entry count says throws here. The exception
                // propagates to the receive loop as a failed read.
                int rssi = payload[recvPos++];

                aps.Add(new AccessPoint { SSID = ssid, Quality = rssi.ToString() + "/70", x = "" });
            }
            if (onWifiScanResult != null)
            {
                onWifiScanResult(aps);
            }
        }

        /// <summary>
        /// The flag is at offset 2, and a value of 1 means enabled. uid is left empty unless the
        /// flag is set and the payload is at least 23 bytes. In that case everything from offset 3
        /// to the end becomes the uid.
        /// </summary>
        private void AnalyseCloudPiSetting(byte[] payload)
        {
            bool setEnable = (payload[2] == 1);
            string uid = "";
            if (setEnable && payload.Length >= (8 + 1 + 2 + 12))
            {
                uid = Encoding.UTF8.GetString(payload.Skip(3).ToArray());
            }
            if (onRecvCloudPiSetting != null)
            {
                onRecvCloudPiSetting(uid);
            }
        }

        public void ExecuteFFC()
        {
            SendBytes(CMD_S_SET_FFC);
        }

        public void Reboot()
        {
            SendBytes(CMD_S_REBOOT);
        }

        /// <summary>
        /// Example: true sends EF BE 00 00 01 01 00 20 03 00 00 00 00 20 01, which is 15 bytes.
        /// </summary>
        public void SetImageEnable(bool isEnable)
        {
            SendBytes(CMD_S_SND_IMAGE, new byte[] { (byte)(isEnable ? 1 : 0) });
        }

        public void SetFrameRate(FrameRate rate)
        {
            // Sends the enum's numeric value as one byte.
            SendBytes(CMD_S_FRAME_RATE, new byte[] { (byte)rate });
        }

        /// <summary>
        /// Only tells the camera. The socket stays open until Stop.
        /// </summary>
        public void Dissconnect()
        {
            SendBytes(CMD_S_DISCONNECT);
        }

        /// <summary>
        /// The four bytes are sent in parameter order.
        /// </summary>
        public void SetParallax(byte hor, byte ver, byte roll, byte scale)
        {
            List<byte> data = new List<byte>();
            data.Add(hor);
            data.Add(ver);
            data.Add(roll);
            data.Add(scale);
            SendBytes(CMD_S_PARALLAX, data.ToArray());
        }

        public void SetTrim(byte top, byte bottom, byte left, byte right)
        {
            List<byte> data = new List<byte>();
            data.Add(top);
            data.Add(bottom);
            data.Add(left);
            data.Add(right);
            SendBytes(CMD_S_TRIM, data.ToArray());
        }

        /// <summary>
        /// Always sends 69 bytes. The first byte is thrList.Count+1. It is followed by four
        /// thresholds as little-endian 16-bit values and then 5x3 coefficients as little-endian
        /// 32-bit values in row order. Missing entries become zero, and entries past four
        /// thresholds or 5x3 coefficients are not sent.
        /// </summary>
        public void SetCollectionParam(List<ushort> thrList, List<List<UInt32>> coefList)
        {
            List<byte> payload = new List<byte>();
            payload.Add((byte)(thrList.Count + 1));
            for (int i = 0; i < 4; i++)
            {
                if ((thrList.Count - 1) >= i)
                {
                    payload.Add((byte)((thrList[i]) & 0xff));
                    payload.Add((byte)((thrList[i] >> 8) & 0xff));
                }
                else
                {
                    payload.AddRange(new byte[2]);
                }
            }
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if ((coefList.Count - 1) >= i && (coefList[i].Count - 1) >= j)
                    {
                        payload.Add((byte)(coefList[i][j] & 0xff));
                        payload.Add((byte)((coefList[i][j] >> 8) & 0xff));
                        payload.Add((byte)((coefList[i][j] >> 16) & 0xff));
                        payload.Add((byte)((coefList[i][j] >> 24) & 0xff));
                    }
                    else
                    {
                        payload.AddRange(new byte[4]);
                    }
                }
            }
            SendBytes(CMD_S_CORRECT_PARAM, payload.ToArray());
        }

        public void DisableCloudPi()
        {
            SendBytes(CMD_S_CPI_REMOVE);
        }

        public void GetCPiSetting()
        {
            SendBytes(CMD_S_CPI_REQ);
        }

        /// <summary>
        /// uid is cut or zero-padded to exactly 20 UTF-8 bytes. The password follows with a
        /// one-byte length prefix.
        /// </summary>
        public void SetCPiSetting(string uid, string pass)
        {
            List<byte> payload = new List<byte>();
            payload.AddRange(Encoding.UTF8.GetBytes(uid));
            if (payload.Count > 20) payload.RemoveRange(20, (payload.Count - 20));
            if (payload.Count < 20) payload.AddRange(new byte[(20 - payload.Count)]);
            byte[] passBytes = Encoding.UTF8.GetBytes(pass);
            payload.Add((byte)passBytes.Length);
            payload.AddRange(passBytes);

            SendBytes(CMD_S_CPI_SETTING, payload.ToArray());
        }

        public void SetWifiConfig(string ssid, string key)
        {
            List<byte> payload = new List<byte>();
            byte[] ssidBytes = Encoding.UTF8.GetBytes(ssid);
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            // A leading 0 selects an SSID and key setting. StartWPS sends the same command with a
            // leading 1 and nothing after it.
            payload.Add((byte)0);
            payload.Add((byte)ssidBytes.Length);
            payload.AddRange(ssidBytes);
            payload.Add((byte)keyBytes.Length);
            payload.AddRange(keyBytes);

            SendBytes(CMD_S_WIFI_SETTING, payload.ToArray());
        }

        public void StartWPS()
        {
            List<byte> payload = new List<byte>();
            payload.Add((byte)1);
            SendBytes(CMD_S_WIFI_SETTING, payload.ToArray());
        }

        public void GetAccessPoits()
        {
            SendBytes(CMD_S_WIFI_SCAN_REQ);
        }

        public void GetSSID()
        {
            SendBytes(CMD_S_SSID_REQ);
        }

        public void GetCamName()
        {
            SendBytes(CMD_S_NAME_REQ);
        }

        public void SetCamName(string name)
        {
            List<byte> payload = new List<byte>();
            byte[] nameBytes = Encoding.UTF8.GetBytes(name);
            // The name gets a one-byte length prefix.
            payload.Add((byte)nameBytes.Length);
            payload.AddRange(nameBytes);

            SendBytes(CMD_S_NAME_SET, payload.ToArray());
        }

        private void SoftwareUpdate()
        {
            SendBytes(CMD_S_UPDATE);
        }

        /// <summary>
        /// An empty payload still gives a 14-byte frame with a length field of 2.
        /// </summary>
        private void SendBytes(UInt32 cmd)
        {
            SendBytes(cmd, new byte[] { });
        }

        /// <summary>
        /// Frame: 4 sync bytes, the command in big-endian, a little-endian length equal to the
        /// payload size plus 2, the command's low two bytes, then the payload. Writes nothing when
        /// not connected. The write runs on the caller's thread, while the receive thread reads
        /// from the same stream.
        /// </summary>
        private void SendBytes(UInt32 cmd, byte[] payload)
        {
            if (cStream != null)
            {
                // 送信データ作成
                List<byte> data = new List<byte>();
                data.Add((byte)0xEF);
                data.Add((byte)0xBE);
                data.Add((byte)0x00);
                data.Add((byte)0x00);
                data.Add((byte)(cmd >> 24));
                data.Add((byte)(cmd >> 16));
                data.Add((byte)(cmd >> 8));
                data.Add((byte)(cmd));
                // payloadヘッダ
                int length = payload.Length + 2;
                data.Add((byte)(length));
                data.Add((byte)(length >> 8));
                data.Add((byte)(length >> 16));
                data.Add((byte)(length >> 24));
                data.Add((byte)(cmd >> 8));
                data.Add((byte)(cmd));
                // payload
                data.AddRange(payload);
                // 送信
                cStream.Write(data.ToArray(), 0, data.Count);
            }
        }

        /// <summary>
        /// One local IPv4 address with its mask and interface type, as gathered by
        /// getIPAddressMulti.
        /// </summary>
        class MyIpAddr
        {
            public string IpAddr { get; set; }
            public string SubNet { get; set; }
            public NetworkInterfaceType NwType { get; set; }

            /// <summary>
            /// Masks both the local address and distIp with the local mask and compares them byte
            /// by byte. The result is true when every masked byte is equal. IPAddress.Parse throws
            /// for an invalid distIp, which Start turns into ConnectionFailed.
            /// </summary>
            public bool IsSubNetEquals(string distIp)
            {
                bool ret = true;
                byte[] src1 = IPAddress.Parse(IpAddr).GetAddressBytes();
                byte[] src2 = IPAddress.Parse(SubNet).GetAddressBytes();
                byte[] dist = IPAddress.Parse(distIp).GetAddressBytes();

                for (int i = 0; i < src1.Length; i++)
                {
                    src1[i] &= src2[i];
                    dist[i] &= src2[i];
                    if (src1[i] != dist[i])
                    {
                        ret = false;
                        break;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Collects every IPv4 unicast address on interfaces that are up and are not loopback. IPv6
        /// addresses are skipped, so a camera can only match over IPv4.
        /// </summary>
        private List<MyIpAddr> getIPAddressMulti()
        {
            List<MyIpAddr> ipList = new List<MyIpAddr>();

            NetworkInterface[] NICs = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface NIC in NICs)
            {
                if (NIC.OperationalStatus == OperationalStatus.Up &&
                    NetworkInterfaceType.Loopback != NIC.NetworkInterfaceType)
                {
                    IPInterfaceProperties ipInfo = NIC.GetIPProperties();
                    foreach (var i in ipInfo.UnicastAddresses)
                    {
                        if (i.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipList.Add(new MyIpAddr
                            {
                                IpAddr = i.Address.ToString(),
                                SubNet = i.IPv4Mask.ToString(),
                                NwType = NIC.NetworkInterfaceType
                            });
                        }
                    }
                }
            }
            return ipList;
        }

        public class AccessPoint
        {
            public string SSID { get; set; }
            /// <summary>
            /// Set from the signal byte as "n/70".
            /// </summary>
            public string Quality { get; set; }
            public string x { get; set; }
        }
    }
}
