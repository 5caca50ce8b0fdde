/*
 * Tests how CameraStatusData decodes a camera status block of 328 bytes. Multi-byte fields are
 * read big-endian at fixed offsets, single bytes are read as signed where a field can be negative,
 * and some fields fall back to others or to defaults. FullBlock builds one block with known
 * values. The other tests change a few bytes, or pass a short block, and check the fallbacks and
 * the default case table.
 */
using System.Text;
using Xunit;

namespace PDCViewer.Tests
{
    public class CameraStatusDataTests
    {
        /// <summary>
        /// Byte 46 stays zero, so the expected frame count 0x011234 takes 0x01 from byte 47 above
        /// 0x1234 from bytes 44 and 45.
        /// </summary>
        private static byte[] FullBlock()
        {
            byte[] buff = new byte[328];
            Encoding.ASCII.GetBytes("SERIAL0123456789").CopyTo(buff, 14);
            buff[11] = 0x20;                        // FFC done
            buff[44] = 0x12; buff[45] = 0x34; buff[47] = 0x01;
            buff[52] = 0x75; buff[53] = 0x30;       // FPA 30000
            buff[56] = 0x76; buff[57] = 0x00;       // housing 30208
            buff[242] = 0x00; buff[243] = 0x1E;     // ULepton 30
            buff[244] = 0xFF; buff[245] = 0xFE;     // WLepton -2
            buff[246] = 0x00; buff[247] = 15;       // warming up
            buff[318] = 1; buff[319] = 2; buff[320] = 3; buff[321] = 4;
            buff[322] = 0x01; buff[323] = 0x02;
            // 0xFB read as a signed byte is -5, giving ShiftHor -5. 0x0C is 12, read as Roll 1.2,
            // and the final 0xFB gives Scale 1 + (-5)/100 = 0.95.
            buff[324] = 0xFB; buff[325] = 10; buff[326] = 0x0C; buff[327] = 0xFB;
            return buff;
        }

        [Fact]
        public void FullBlockIsReadFieldByField()
        {
            var status = new CameraStatusData(160, 120, FullBlock());

            Assert.Equal("SERIAL0123456789", Encoding.ASCII.GetString(status.ModuleSerialNum));
            Assert.Equal(0x011234, status.FrameCount);
            Assert.Equal(30000, status.FPA_Temp);
            Assert.Equal(30208, status.Housing_Temp);
            // Byte 11 of 0x20 is expected to read as FFC state 2, where a short block gives 3.
            Assert.Equal(2, status.FFCState);
            Assert.Equal(0x0102, status.doneFFC);
            Assert.Equal(-5.0, status.ShiftHor);
            Assert.Equal(10.0, status.ShiftVer);
            // Roll and Scale are compared to 6 digits, since decimal tenths and hundredths are not
            // exact in binary.
            Assert.Equal(1.2, status.Roll, 6);
            Assert.Equal(0.95, status.Scale, 6);
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { status.TrimTop, status.TrimBottom, status.TrimLeft, status.TrimRight });
            // A nonzero byte 247 sets the warming-up flag.
            Assert.True(status.WarmingUpFlg);
            Assert.Equal(-2, status.WLepton);
            Assert.Equal(30, status.ULepton);
        }

        [Fact]
        public void HousingZeroFallsBackToFpaAndSmallSensorDividesTheCounter()
        {
            byte[] buff = FullBlock();
            // With the housing bytes zeroed, the housing temperature is expected to take the FPA
            // value of 30000.
            buff[56] = 0; buff[57] = 0;

            var status = new CameraStatusData(80, 60, buff);

            Assert.Equal(30000, status.Housing_Temp);
            // For 80 wide, the counter is divided by 3 with integer division: 70196 / 3 = 23398.
            Assert.Equal(0x011234 / 3, status.FrameCount);
        }

        [Fact]
        public void CaseZeroTakesDefaultsAndSetCaseReadsItsOwn()
        {
            // Case byte 249 is zero here, so the default case 3 table is used.
            var defaults = new CameraStatusData(160, 120, FullBlock());
            Assert.Equal(3, defaults.CaseNum);
            Assert.Equal(new[] { 1700, 2000, 0, 0 }, defaults.Threshold);
            Assert.Equal(0.0066f, defaults.KLepton[0, 0]);
            Assert.Equal(3.2656f, defaults.KLepton[2, 2]);

            byte[] buff = FullBlock();
            // Four 2-byte thresholds start at byte 250. A 3 by 3 grid of 4-byte values in
            // millionths follows from byte 258, stored row by row. So K[0,0] ends at byte 261, and
            // K[1,2] starts at 258 + (1*3 + 2)*4 = 278.
            buff[249] = 2;                                  // case 2
            buff[250] = 0x06; buff[251] = 0xA4;             // threshold 1700
            buff[252] = 0x07; buff[253] = 0xD0;             // threshold 2000
            buff[260] = 0x19; buff[261] = 0xC8;             // K[0,0] 6600e-6
            buff[278] = 0x00; buff[279] = 0x31; buff[280] = 0xD3; buff[281] = 0x8C; // K[1,2] 3265420e-6
            var set = new CameraStatusData(160, 120, buff);

            Assert.Equal(2, set.CaseNum);
            Assert.Equal(new[] { 1700, 2000, 0, 0 }, set.Threshold);
            Assert.Equal(0.0066f, set.KLepton[0, 0], 6);
            Assert.Equal(3.26542f, set.KLepton[1, 2], 5);
            // A set case takes the whole table from the block, so entries left zero stay zero
            // rather than taking default values.
            Assert.Equal(0f, set.KLepton[2, 2]);
        }

        [Fact]
        public void ShortBlockGivesTheDefaults()
        {
            // A 10-byte block is too short for any field, so every value is expected to be a
            // default: counts and temperatures 0, FFC state 3, scale 1.0 and case 3.
            var status = new CameraStatusData(160, 120, new byte[10]);

            Assert.Equal(0, status.FrameCount);
            Assert.Equal(0, status.FPA_Temp);
            Assert.Equal(0, status.Housing_Temp);
            Assert.Equal(3, status.FFCState);
            Assert.Equal(1.0, status.Scale);
            Assert.Equal(3, status.CaseNum);
            Assert.Equal(new[] { 1700, 2000, 0, 0 }, status.Threshold);
            Assert.Equal(0.0045f, status.KLepton[1, 0]);
            Assert.False(status.WarmingUpFlg);
        }
    }
}
