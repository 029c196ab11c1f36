/*
 * Runs a background UDP listener that checks small framed packets from devices, passes the device
 * code they carry to DevManageHelp.UdpDevServiceHandle, and answers each valid packet with a reply
 * frame holding the sender's IP address. StartReceive binds the static socket and starts a thread
 * running ReceiveMessage, which hands each datagram to UdpMsgHandle. StopReceive ends that thread
 * and closes the socket. Receiving, replying and SendMessage all share the one static socket, so
 * StartReceive must have bound it before any of them run.
 */
namespace FaceMachines.Services
{
    using System;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using ELLARIO.Services.Manager;
    using System.Linq;
    using ELLARIO.Services;
    using ELLARIO.Services.Tool;

    public class UDPHelp
    {
        private static Socket socketRecv = null;
        private static Thread thrRecv;
        private static IPEndPoint localIpep = null;
        /// <summary>
        /// Set before the thread starts and cleared by StopReceive; ReceiveMessage loops while it
        /// is true, and StopReceive acts only when it is true.
        /// </summary>
        private static bool IsUdpcRecvStart = false;

        /// <summary>
        /// 开启线程持续接收Udp数据包
        /// </summary>
        public static void StartReceive()
        {//创建本地Ip和端口
            // Listens on port 5920 at the address from the UDPListenIP setting, or on all IPv4
            // interfaces when that setting is null; an unparsable setting makes IPAddress.Parse
            // throw.
            localIpep = new IPEndPoint(IPAddress.Parse(ConfigHelper.GetConfigString("UDPListenIP") ?? "0.0.0.0"), 5920);
           
            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
            //获取系统中活动的UDP监听器
            int existPort = ipProperties.GetActiveUdpListeners().Where(x => x.Port == localIpep.Port).Count();
            // If any process already has a UDP listener on port 5920, nothing is created or
            // started and the call returns quietly.
            if (existPort == 0)
            {
                socketRecv = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socketRecv.Bind(localIpep);
                thrRecv = new Thread(ReceiveMessage);
                if (thrRecv.ThreadState != ThreadState.Running)
                {
                    // The flag must be true before Start, or ReceiveMessage would see false and
                    // exit at once.
                    IsUdpcRecvStart = true;
                    thrRecv.Start();
                    Logs.WriteTimingUDPLog("UDP监听器已成功启动,IP:" + localIpep);
                }
            }
        }
        /// <summary>
        /// 结束线程，关闭服务
        /// </summary>
        public static void StopReceive()
        {
            if (IsUdpcRecvStart)
            {
                thrRecv.Abort();
                socketRecv.Close();
                IsUdpcRecvStart = false;
                Logs.WriteTimingUDPLog("UDP监听器已成功关闭");
            }
            
        }

        /// <summary>
        /// 持续接收Udp数据包
        /// </summary>
        private static void ReceiveMessage()
        {
            while (IsUdpcRecvStart)
            {
                try
                {
                    //实例化远程Ip和端口，用于接收第一个来访网络的数据报的Ip和端口
                    IPEndPoint remoteIpep = new IPEndPoint(IPAddress.Any, 0);
                    //创建一个远程网络端点，用于让SOCKET查找发送本次数据包的源端点（Ip:端口）的远程网络端点
                    EndPoint Remote = remoteIpep;
                    // A fresh 256-byte buffer per datagram keeps the unused tail zero, which
                    // matters because AddMsgByte sums the whole buffer.
                    byte[] data = new byte[256];
                    int len = socketRecv.ReceiveFrom(data, ref Remote);
                    // The hex text is taken before UdpMsgHandle runs, because that method zeroes
                    // byte 3, so the log shows the packet as received.
                    string receStr = BitConverter.ToString(data, 0, len);
                    UdpMsgHandle(data, len, Remote);
                    Logs.WriteTimingUDPLog("UDP接收数据:{来源IP:" + Remote + " ,数据包:" + receStr + " }");
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionReset)
                {
                    //对端端口不可达(ICMP)，继续接收下一个数据包
                    Logs.WriteErrorTimingUDPLog("UDP接收错误:", ex);
                    // On Windows an ICMP port-unreachable answer to an earlier SendTo on this
                    // socket shows up here as ConnectionReset; it is logged and receiving goes on.
                    continue;
                }
                catch (Exception ex)
                {
                    Logs.WriteErrorTimingUDPLog("UDP接收错误:",ex);
                    continue;
                }
 
            }
        }

        /// <summary>
        /// 发送Udp数据包
        /// </summary>
        /// <param name="obj">数据包</param>
        private static void SendMessage(object obj)
        {
            try
            {
                string outWords = (string)obj;
                // The text is sent as UTF-16 little-endian bytes to local port 8819 through the
                // listening socket.
                byte[] data = Encoding.Unicode.GetBytes(outWords);
                IPEndPoint client = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 8819);
                socketRecv.SendTo(data, data.Length, SocketFlags.None, client);
            }
            catch (Exception ex)
            {
                Logs.WriteErrorTimingUDPLog("UDP发送", ex);
            }
        }


        /// <summary>
        /// UDP数据包处理
        /// </summary>
        /// <param name="data">数据包</param>
        /// <param name="len">长度</param>
        /// <param name="Remote">来源</param>
        public static void UdpMsgHandle(byte[] data, int len, EndPoint Remote)
        {
            // A frame needs at least 9 bytes: bytes 0-2 are the header with byte 2 the payload
            // length, byte 3 the checksum, byte 4 the type and bytes 5-8 the device code.
            if (data == null || data.Length < 9 || len < 0 || len > data.Length)
            {
                return;
            }
            int DataLen = Convert.ToInt32(data[2]);
            byte D = data[3];

            // Byte 3 is zeroed so the checksum is summed without itself; this changes the caller's
            // buffer.
            Array.Clear(data, 3, 1);
            int Total = AddMsgByte(data);
            // Example: if the other bytes sum to 300, 255 - 300 = -45 and -45 & 255 = 211, so byte
            // 3 must hold 211.
            byte C = (byte)((255 - Total) & 255);

            //验证校验字是否一致
            if (len - DataLen == 5 && C == D)
            {
                // Reached only when the received length equals byte 2 plus 5 and the checksum
                // matches; the device code is read in the machine's byte order and handled before
                // any reply is built.
                int devcode = BitConverter.ToInt32(data, 5);
                //处理硬件设备请求
                DevManageHelp.UdpDevServiceHandle(devcode);
                #region 设备端请求->IP端口服务器回应处理
                IPEndPoint v4 = Remote as IPEndPoint;
                // Types above 95 get no reply because adding 160 would pass 255 and Convert.ToByte
                // would throw; non-IP senders get none either.
                if (v4 == null || data[4] > byte.MaxValue - 160)
                {
                    return;
                }
                byte[] ipBytes = v4.Address.GetAddressBytes();
                byte[] backData = new byte[256];
                if (ipBytes.Length > backData.Length - 5 || len > backData.Length)
                {
                    return;
                }
                
                //Head
                Buffer.BlockCopy(data, 0, backData, 0, 3);
                //T
                backData[4] = Convert.ToByte(data[4] + 160);
                //IP
                Buffer.BlockCopy(ipBytes, 0, backData, 5, ipBytes.Length);
                //C
                int BackTotal = AddMsgByte(backData);
                backData[3] = (byte)((255 - BackTotal) & 255);
                // The reply is as long as the request, which the earlier check keeps within 256;
                // bytes after the address stay zero.
                socketRecv.SendTo(backData, len, SocketFlags.None, Remote);

                #endregion
            }
        }


        /// <summary>
        /// 数组求和
        /// </summary>
        /// <param name="retMsg"></param>
        /// <returns></returns>
        public static int AddMsgByte(byte[] retMsg)
        {
            int outInt = 0;
            // Sums every element, not only the received length; a 256-byte buffer totals at most
            // 65280, well within int.
            for (int i = 0; i < retMsg.Length; i++)
            {
                outInt += retMsg[i];
            }
            return outInt;
        }


    }
}
