/*
 * Drives the UDP heartbeat listeners over the loopback interface. Heartbeat builds a nine-byte
 * packet, Send sends it from a fresh local port and waits briefly for one answer, and Service
 * seeds service 7 in the management database. The first test starts and stops UDPHelp's listener:
 * bad packets get no answer and leave the service untouched, while a good one gets an answer and
 * marks the service online. The second test starts UDPHelp_New's socket on a background thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ELLARIO.Services.Cache;
using FaceMachines.Services;
using Xunit;

namespace ELLARIO.Tests
{
    public class UdpTests
    {
        /// <summary>
        /// A heartbeat: head AA 55, data length 4, checksum, type 1, the service ID.
        /// </summary>
        private static byte[] Heartbeat(int serviceID, int checksumOffset = 0)
        {
            var packet = new byte[] { 0xAA, 0x55, 4, 0, 1, 0, 0, 0, 0 };
            // The service ID fills bytes 5 to 8 in BitConverter's byte order.
            BitConverter.GetBytes(serviceID).CopyTo(packet, 5);
            // Byte 3 is still zero when AddMsgByte reads the packet. A nonzero offset makes the
            // stored checksum wrong on purpose.
            packet[3] = (byte)((255 - UDPHelp.AddMsgByte(packet) + checksumOffset) & 255);
            return packet;
        }

        private static byte[] Send(int port, byte[] packet)
        {
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // After 1.5 seconds without an answer the receive throws, and Send turns that into
                // null.
                client.Client.ReceiveTimeout = 1500;
                client.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, port));
                var from = new IPEndPoint(IPAddress.Any, 0);
                try { return client.Receive(ref from); }
                catch (SocketException) { return null; }
            }
        }

        private static void Service()
        {
            Support.Reset();
            Support.Insert(Support.Manage, "INSERT INTO TBL_UTS_Manage_DataServiceList (ServiceID, ServiceLastActiveDateTime) VALUES (7, NOW() - INTERVAL 1 MINUTE)");
        }

        [Fact]
        public void ListenerAnswersHeartbeatsAndUpdatesTheService()
        {
            Service();
            var before = CacheHelp.GetHashService(7).ServiceLastActiveDateTime;
            UDPHelp.StartReceive();
            try
            {
                Assert.Null(Send(5920, Heartbeat(7, checksumOffset: 1)));
                // A packet with a length byte of 5 and a fixed checksum also gets no answer.
                // Neither rejected packet changes the service's last-active time.
                Assert.Null(Send(5920, new byte[] { 0xAA, 0x55, 5, 0xF3, 1, 7, 0, 0, 0 }));
                Assert.Equal(before, CacheHelp.GetHashService(7).ServiceLastActiveDateTime);

                var reply = Send(5920, Heartbeat(7));
                // The answer keeps the header and length bytes, and its checksum byte is checked
                // separately below.
                Assert.Equal(new byte[] { 0xAA, 0x55, 4, 1 + 160, 127, 0, 0, 1 }, new[] { reply[0], reply[1], reply[2], reply[4], reply[5], reply[6], reply[7], reply[8] });
                Assert.Equal(9, reply.Length);
                // Zeroing byte 3 and recomputing checks that the answer's checksum follows the
                // same rule as the request's. A second answer supplies the byte to compare.
                reply[3] = 0;
                Assert.Equal((byte)((255 - UDPHelp.AddMsgByte(reply)) & 255), Send(5920, Heartbeat(7))[3]);
                Assert.True(CacheHelp.GetHashService(7).ServiceOnlineDateTime > before);
            }
            finally
            {
                UDPHelp.StopReceive();
            }
            // Once stopped, the listener answers nothing.
            Assert.Null(Send(5920, Heartbeat(7)));
        }

        [Fact]
        public void ShortLinkSocketAnswersOnItsPort()
        {
            Service();
            // The socket loop runs on a background thread so it does not keep the test process
            // alive, and the pause gives it time to bind.
            new Thread(UDPHelp_New.CreatSocket) { IsBackground = true }.Start();
            Thread.Sleep(500);
            var type100 = Heartbeat(7);
            type100[4] = 100;
            // A packet whose type byte is changed to 100 still gets an answer.
            Assert.NotNull(Send(5930, type100));
            var reply = Send(5930, Heartbeat(7));
            Assert.Equal(new byte[] { 0xAA, 0x55, 4, 1 + 160, 127, 0, 0, 1 }, new[] { reply[0], reply[1], reply[2], reply[4], reply[5], reply[6], reply[7], reply[8] });
            Assert.NotNull(CacheHelp.GetHashService(7).ServiceOnlineDateTime);
        }
    }
}
