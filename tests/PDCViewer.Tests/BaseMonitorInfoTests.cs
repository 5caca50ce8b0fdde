/*
 * Tests BaseMonitorInfo's running average of readings and its estimateCenter overloads, which turn
 * a raw reading into an integer result using coefficients picked by sensor width, by a
 * CameraStatusData block or by a CameraData. Each expected number is pinned here, so any change to
 * the coefficients or thresholds shows up as a changed value.
 */
using Xunit;

namespace PDCViewer.Tests
{
    public class BaseMonitorInfoTests
    {
        /// <summary>
        /// The 328-byte block is all zero, so CameraStatusData falls back to its default case 3
        /// table. The height is three quarters of the width, giving 120 for 160 and 60 for 80.
        /// </summary>
        private static CameraStatusData DefaultStatus(int width)
        {
            return new CameraStatusData(width, width * 3 / 4, new byte[328]);
        }

        [Fact]
        public void MovingAverageKeepsTheLastFiveAndIgnoresReadingsBelowAbsoluteZero()
        {
            var info = new BaseMonitorInfo();
            // -30000 is dropped, which leaves 3000 to 3500 in steps of 100; only the last five,
            // 3100 to 3500, are kept, and their mean is 3300.
            foreach (int reading in new[] { 3000, 3100, -30000, 3200, 3300, 3400, 3500 })
            {
                info.setPrevVal(reading);
            }

            Assert.Equal(5, info.getPrevNum());
            Assert.Equal(3500, info.getPrevVal());
            Assert.Equal(3300.0, info.getAve());

            // Clearing empties the history, so the next average is the single new reading.
            info.clearInfo();
            info.setPrevVal(3000);
            Assert.Equal(3000.0, info.getAve());
        }

        [Fact]
        public void EstimateByWidthChoosesTheSensorsCoefficients()
        {
            var info = new BaseMonitorInfo();

            // The same reading gives a different result for each sensor width: 3170 for 160 wide
            // and 3084 for 80 wide.
            Assert.Equal(3170, info.estimateCenter(1500, 160));
            Assert.Equal(3084, info.estimateCenter(1500, 80));
            Assert.Equal(3612, info.estimateCenter(3400, 160));
            // The delta is added after the estimate: 3612 + 50 = 3662.
            info.setDelta(50);
            Assert.Equal(3662, info.estimateCenter(3400, 160));
        }

        [Fact]
        public void EstimateWithCameraStatusPicksTheSegmentAndClampsBelowThre1()
        {
            var info = new BaseMonitorInfo();
            var status = DefaultStatus(160);

            // With the default block, a 160-wide status gives the same 3612 as the width-only
            // overload.
            Assert.Equal(3612, info.estimateCenter(3400, status));
            Assert.Equal(3245, info.estimateCenter(1800, status));
            // thre1 is threshold 1700 - 600 = 1100: lower readings are taken as 11 degrees
            Assert.Equal(3021, info.estimateCenter(1100, status));
            // Any reading below thre1 gives the same result as thre1 itself.
            Assert.Equal(3021, info.estimateCenter(500, status));

            // a low first threshold leaves thre1 at 1000 for 160 wide and 500 for 80 wide
            status.Threshold[0] = 1000;
            Assert.Equal(2937, info.estimateCenter(300, status));
            var small = DefaultStatus(80);
            small.Threshold[0] = 1000;
            Assert.Equal(2045, info.estimateCenter(300, small));
        }

        [Fact]
        public void EstimateWithCameraDataUsesItsCoefficientsAndPositiveULeptonSetsThre1()
        {
            var info = new BaseMonitorInfo();
            var cam = new CameraData();

            // A fresh CameraData is expected to give the same results as the default 160-wide
            // status.
            Assert.Equal(3612, info.estimateCenter(3400, cam));
            Assert.Equal(3021, info.estimateCenter(500, cam));
            // With this threshold and version "2.5", the result matches the 80-wide status with
            // the same threshold (2045).
            cam.ThreLepton[0] = 1000;
            cam.LeptonVer = "2.5";
            Assert.Equal(2045, info.estimateCenter(300, cam));

            // With mULepton at 20, both overloads give 3239 for 1500, where the width-only
            // overload gave 3170 earlier.
            info.mULepton = 20;
            Assert.Equal(3239, info.estimateCenter(1500, cam));
            Assert.Equal(3239, info.estimateCenter(1500, DefaultStatus(160)));
        }
    }
}
