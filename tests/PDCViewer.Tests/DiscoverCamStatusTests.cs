/*
 * Tests how PDCam_SearchCam.DiscoverCamStatus parses a discovery reply. The reply holds an IP
 * address string zero-padded to 16 bytes, a mode byte, then a host name and a serial, each after a
 * one-byte length. A whole reply gives the address, the mode, the host and the serial. A reply cut
 * short anywhere must throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace PDCViewer.Tests
{
    public class DiscoverCamStatusTests
    {
        /// <summary>
        /// Each length is stored in one byte, so host and serial are limited to 255 bytes each.
        /// </summary>
        private static byte[] Packet(string ip, byte mode, string host, string serial)
        {
            var data = new List<byte>(new byte[16]);
            byte[] ipBytes = Encoding.UTF8.GetBytes(ip);
            for (int i = 0; i < ipBytes.Length; i++)
            {
                data[i] = ipBytes[i];
            }
            data.Add(mode);
            data.Add((byte)host.Length);
            data.AddRange(Encoding.UTF8.GetBytes(host));
            data.Add((byte)serial.Length);
            data.AddRange(Encoding.UTF8.GetBytes(serial));
            return data.ToArray();
        }

        [Fact]
        public void WholePacketGivesAddressModeHostAndSerial()
        {
            // Mode byte 240 is expected to read as USB.
            var status = new PDCam_SearchCam.DiscoverCamStatus(Packet("192.168.0.10", 240, "camA", "SN-0001"));

            Assert.Equal("192.168.0.10", status.IpAddr);
            Assert.Equal(PDCam_SearchCam.DiscoverCamStatus.AddrMode.USB, status.addrMode);
            Assert.Equal("camA", status.HostName);
            Assert.Equal("SN-0001", status.Serial);
            Assert.Equal("SN-0001", status.ToCameraData().Serial);
            Assert.Equal("camA", status.ToCameraData().CameraName);
        }

        [Fact]
        public void ShortPacketThrowsArgumentException()
        {
            byte[] whole = Packet("10.0.0.2", 15, "camA", "SN-0001");

            // The three cuts end after the mode byte, right after the host name (16 + 1 + 1 + 4
            // bytes) with no serial length, and one byte before the end of the serial.
            Assert.Throws<ArgumentException>(() => new PDCam_SearchCam.DiscoverCamStatus(new byte[17]));
            Assert.Throws<ArgumentException>(() => new PDCam_SearchCam.DiscoverCamStatus(whole.Take(16 + 2 + 4).ToArray()));
            Assert.Throws<ArgumentException>(() => new PDCam_SearchCam.DiscoverCamStatus(whole.Take(whole.Length - 1).ToArray()));
        }
    }
}
