/*
 * Integration tests that run PDCam_SearchCam and PDCam_CameraControl against an in-process
 * CameraServer. StandInFixture starts that server once and shares it with every test in the class.
 * Test parallelization is off for the assembly, so the tests take turns with the shared server and
 * the search instance from GetInstance. Replies come back on other threads. The tests collect them
 * in concurrent or blocking collections and wait for each one for at most WAIT_MS. Where a command
 * sends no reply, the tests poll the server's own counters instead.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CameraStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDCViewer.Tests
{
    public sealed class StandInFixture : IDisposable
    {
        /// <summary>
        /// With only a serial and a host name, the search test expects the server to report itself
        /// at 127.0.0.1.
        /// </summary>
        public readonly CameraServer Server = new CameraServer("STANDIN-TEST-01", "standin-host");

        public StandInFixture()
        {
            Server.Start();
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Runs inside the test command's private network namespace, against the in-process stand-in.
    /// </summary>
    public class CameraStandInTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// This is the upper bound for each wait on a callback, reply or polled condition, in
        /// milliseconds.
        /// </summary>
        private const int WAIT_MS = 15000;
        private readonly CameraServer server;

        public CameraStandInTests(StandInFixture fixture)
        {
            server = fixture.Server;
        }

        /// <summary>
        /// Runs one search, passing 1500 to StartSearchCam, and gathers every discovery until the
        /// timeout callback comes. It then stops the search and checks that exactly one timeout was
        /// reported.
        /// </summary>
        private static List<PDCam_SearchCam.DiscoverCamStatus> SearchOnce(PDCam_SearchCam search)
        {
            var found = new ConcurrentQueue<PDCam_SearchCam.DiscoverCamStatus>();
            var timedOut = new ManualResetEventSlim();
            int timeouts = 0;
            // The delegate is kept in a local so that StopSearchCam gets the very delegate that
            // StartSearchCam got.
            PDCam_SearchCam.OnDiscover onDiscover = status => found.Enqueue(status);
            // The timeout callback may run on another thread, so the count is kept with
            // Interlocked.
            search.StartSearchCam(1500, onDiscover, () => { Interlocked.Increment(ref timeouts); timedOut.Set(); });
            Assert.True(timedOut.Wait(WAIT_MS), "the timeout callback did not come");
            search.StopSearchCam(onDiscover);
            // This pause gives a late or second timeout callback time to arrive before the count
            // is checked.
            Thread.Sleep(500);
            Assert.Equal(1, timeouts);
            return found.ToList();
        }

        [Fact]
        public void SearchFindsTheStandInAndFindsItAgainAfterStop()
        {
            var search = PDCam_SearchCam.GetInstance();

            var first = SearchOnce(search);
            var camera = first.First(s => s.Serial == server.Serial);
            Assert.Equal("standin-host", camera.HostName);
            Assert.Equal("127.0.0.1", camera.IpAddr);
            Assert.Equal(PDCam_SearchCam.DiscoverCamStatus.AddrMode.EtherNet, camera.addrMode);

            // A second search on the same instance must find the camera again after StopSearchCam.
            Assert.Contains(SearchOnce(search), s => s.Serial == server.Serial);
        }

        private sealed class Replies
        {
            public readonly BlockingCollection<PDCam_CameraControl.ConnectState> States = new BlockingCollection<PDCam_CameraControl.ConnectState>();
            public readonly BlockingCollection<string> Names = new BlockingCollection<string>();
            public readonly BlockingCollection<string> Ssids = new BlockingCollection<string>();
            public readonly BlockingCollection<string> Uids = new BlockingCollection<string>();
            public readonly BlockingCollection<List<PDCam_CameraControl.AccessPoint>> AccessPoints = new BlockingCollection<List<PDCam_CameraControl.AccessPoint>>();

            /// <summary>
            /// Each event feeds its own queue, so replies of different kinds can't be mistaken for
            /// each other. The tests build this before Start, so the first connect state is not
            /// missed.
            /// </summary>
            public Replies(PDCam_CameraControl ctrl)
            {
                ctrl.onConnectStateChanged += States.Add;
                ctrl.onRecvCameraName += Names.Add;
                ctrl.onRecvCurrentSSID += Ssids.Add;
                ctrl.onRecvCloudPiSetting += Uids.Add;
                ctrl.onWifiScanResult += AccessPoints.Add;
            }
        }

        /// <summary>
        /// Takes the next reply of one kind, failing the test if none comes within WAIT_MS.
        /// </summary>
        private static T Next<T>(BlockingCollection<T> replies)
        {
            T reply;
            Assert.True(replies.TryTake(out reply, WAIT_MS), "no reply came");
            return reply;
        }

        /// <summary>
        /// Polls every 50 ms until the condition holds or the deadline passes. It then checks once
        /// more, so a condition that turns true at the last moment still passes.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddMilliseconds(WAIT_MS);
            while (!condition() && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        [Fact]
        public void ControlCommandsReachTheStandInAndItsRepliesAreRead()
        {
            var ctrl = new PDCam_CameraControl("127.0.0.1");
            var replies = new Replies(ctrl);
            ctrl.Start();
            try
            {
                Assert.Equal(PDCam_CameraControl.ConnectState.Connected, Next(replies.States));

                // Each set is followed by a get, and the reply must carry the new value, so the
                // set has to be handled before the get.
                ctrl.SetCamName("renamed-camera");
                ctrl.GetCamName();
                Assert.Equal("renamed-camera", Next(replies.Names));

                ctrl.SetWifiConfig("office-net", "secret-key-1");
                ctrl.GetSSID();
                Assert.Equal("office-net", Next(replies.Ssids));

                ctrl.GetAccessPoits();
                var aps = Next(replies.AccessPoints);
                // The scan must return the server's access point list in the same order, and the
                // first entry reads as quality "60/70".
                Assert.Equal(CameraServer.AccessPoints, aps.Select(ap => ap.SSID));
                Assert.Equal("60/70", aps[0].Quality);

                ctrl.SetCPiSetting("ABCDEFGHIJ0123456789", "pass");
                ctrl.GetCPiSetting();
                Assert.Equal("ABCDEFGHIJ0123456789", Next(replies.Uids));
                // After DisableCloudPi the UID reply is expected to be an empty string.
                ctrl.DisableCloudPi();
                ctrl.GetCPiSetting();
                Assert.Equal("", Next(replies.Uids));

                // FFC and frame rate send no reply, so the test watches the server's counters: Low
                // should give 1 frame per second and Mid 4.
                int ffcBefore = server.FfcCount;
                ctrl.ExecuteFFC();
                ctrl.SetFrameRate(FrameRate.Low);
                WaitFor(() => server.FfcCount == ffcBefore + 1 && server.FramesPerSecond == 1);
                ctrl.SetFrameRate(FrameRate.Mid);
                WaitFor(() => server.FramesPerSecond == 4);
            }
            finally
            {
                ctrl.Stop();
            }
        }

        [Fact]
        public void DisconnectedFollowsWhenTheCameraClosesTheConnection()
        {
            var ctrl = new PDCam_CameraControl("127.0.0.1");
            var replies = new Replies(ctrl);
            ctrl.Start();
            try
            {
                Assert.Equal(PDCam_CameraControl.ConnectState.Connected, Next(replies.States));

                ctrl.Reboot();

                Assert.Equal(PDCam_CameraControl.ConnectState.Disconnected, Next(replies.States));
            }
            finally
            {
                ctrl.Stop();
            }
        }

        [Fact]
        public void ConnectionFailsWhereNothingListens()
        {
            var ctrl = new PDCam_CameraControl("127.0.0.2");
            var replies = new Replies(ctrl);

            ctrl.Start();

            Assert.Equal(PDCam_CameraControl.ConnectState.ConnectionFailed, Next(replies.States));
        }
    }
}
