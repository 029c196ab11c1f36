/*
 * Runs a blocking UDP responder on port 5930 of the loopback address. CreatSocket receives each
 * datagram, passes the device code at bytes 5-8 to DevManageHelp.UdpDevServiceHandle, and sends
 * back the reply built by UdpMsgHandle_New. That reply echoes the header, adds 160 to the type
 * byte, writes the sender's IPv4 address and sets a checksum. It runs on the caller's thread until
 * an exception ends it.
 */
namespace FaceMachines.Services
{
    using ELLARIO.Services;
    using ELLARIO.Services.Manager;
    using Newtonsoft.Json;
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;

    public class UDPHelp_New
    {

        public static int AddMsgByte(byte[] retMsg)
        {
            int outInt = 0;
            for (int i = 0; i < retMsg.Length; i++)
            {
                outInt += retMsg[i];
            }
            return outInt;
        }

        public static void CreatSocket()
        {
            try
            {
                //本地IP和端口
                int port = 5930;
                string ip = "127.0.0.1";
                Socket serverSocket = new Socket(
                             AddressFamily.InterNetwork,
                             SocketType.Dgram,
                             ProtocolType.Udp);
                //绑定本机
                var hostaddr = Dns.GetHostEntry(ip);
                // Only the first IPv4 address from the lookup is bound, since the receive loop
                // below never hands control back to the foreach.
                foreach (IPAddress address in hostaddr.AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        IPEndPoint host = new IPEndPoint(address, port);
                        serverSocket.Bind(host);
                        while (true)
                        {
                            //开始接收数据  
                            IPEndPoint RemotePoint = new IPEndPoint(IPAddress.Any, 0);
                            EndPoint Remote = RemotePoint;
                            byte[] data = new byte[256];
                            int len = serverSocket.ReceiveFrom(data, ref Remote);
                            // The device code is read and handled for every datagram before any
                            // length check; a datagram shorter than 9 bytes reads the zeroed tail
                            // of the 256-byte buffer.
                            int devcode = BitConverter.ToInt32(data, 5);
                            DevManageHelp.UdpDevServiceHandle(devcode);
                            string receStr = BitConverter.ToString(data, 0, len);
                            // The reply is always sent, len bytes long; when the frame fails the
                            // checks in UdpMsgHandle_New those bytes are all zero.
                            byte[] backData = UdpMsgHandle_New(data, len, Remote);
                            //响应
                            serverSocket.SendTo(backData, len, SocketFlags.None, Remote);
                            Logs.WriteTimingUDPLog("UDP接收-IP:" + Remote + ",数据包:" + receStr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error, even from a single datagram, ends the loop and the listener, and is
                // only logged.
                Logs.WriteErrorTimingUDPLog("UDP监听器开启错误:", ex);
            }
            

        }



        /// <summary>
        /// 短链接 UDP数据包处理
        /// </summary>
        /// <param name="data">数据包</param>
        /// <param name="len">长度</param>
        /// <param name="Remote">来源</param>
        public static byte[] UdpMsgHandle_New(byte[] data, int len, EndPoint Remote)
        {
            byte[] backData = new byte[256];
            // Byte 2 must equal the received length minus 5, and the type must be at most 95 so
            // adding 160 fits a byte; no incoming checksum is checked.
            int DataLen = Convert.ToInt32(data[2]);
            //验证字节长度
            if (len - DataLen == 5 && data[4] <= byte.MaxValue - 160)
            {
                #region 设备端请求->IP端口服务器回应处理
                IPEndPoint v4 = Remote as IPEndPoint;

                byte[] ipBytes = v4.Address.GetAddressBytes();
                backData[0] = data[0];
                backData[1] = data[1];
                backData[2] = data[2];
                backData[4] = Convert.ToByte(data[4] + 160);
                backData[5] = ipBytes[0];
                backData[6] = ipBytes[1];
                backData[7] = ipBytes[2];
                backData[8] = ipBytes[3];
                int BackTotal = AddMsgByte(backData);
                // Checksum is summed while byte 3 is still zero: a total of 300 gives (255 - 300)
                // & 255 = 211.
                backData[3] = (byte)((255 - BackTotal) & 255);
                #endregion
            }
            return backData;
        }
    }
}
