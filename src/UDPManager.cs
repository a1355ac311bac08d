/*
 * Finds and configures network devices over UDP through one UdpClient bound to a configurable
 * local port. Requests are Command packets sent to port 60703, either to one address or to the
 * directed broadcast address of each up IPv4 interface, which ResetNICInfo recomputes before every
 * broadcast. Replies come back on the same socket: each method sets ReceiveTimeout, calls Receive
 * and parses the bytes with Response or a subclass, with DetectResponse and CheckResponse throwing
 * when the Id differs. The watch loops run until a receive or parse throws or Stop sets Terminate,
 * which most requests clear on entry.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Timers;
using System.Collections.Generic;
using System.Configuration;
using System.Net.NetworkInformation;

namespace MineRel
{
    public class UDPManager
    {
        /// <summary>
        /// Remote port every request is sent to; replies are read on the local port the client is
        /// bound to.
        /// </summary>
        private const int targetPort = 60703;
        /// <summary>
        /// Local bind port used when the "UDP Broadcast Port" setting is missing or not a number.
        /// </summary>
        private const int LOCAL_PORT_DEFAULT = 60704;

        /// <summary>
        /// Upper bound on the number of IPv4 interface addresses GetNICInfoList collects as
        /// broadcast targets; the "WiFi Device Searches" setting overrides it.
        /// </summary>
        private int SEARCH_WIFI_DEVICE_SIZE { get; set; } = 10;

        /// <summary>
        /// Single socket shared by every request, so each method sets its ReceiveTimeout before
        /// reading, and a reply that arrives after one call gives up can be read by the next call.
        /// </summary>
        private UdpClient udpClient;

        /// <summary>
        /// Starts true; requests set it false and Stop sets it true, and the receive loops check it
        /// only between Receive calls.
        /// </summary>
        private bool Terminate { get; set; } = true;
        private const int Timeout = 500;

        private List<NICInfo> BroadcastAddress { get; set; }
        private int localPort = LOCAL_PORT_DEFAULT;

        /// <summary>
        /// Receives the sender address plus the parsed DETECT fields; it is called once per reply
        /// on the thread running the watch method.
        /// </summary>
        public delegate void DetectNotify(IPAddress ipaddress, string serial, int rssi, byte[] color, string hostname);
        public delegate void CheckNotify(IPAddress ipaddress);
        public delegate void ResultNotify(int result);

        public UDPManager()
        {
            ALVEROLogManager.WriteLogDebug("UDPManager;  Initialize");

            try
            {
                // int.Parse throws on a missing key or non-numeric text, so either case keeps the
                // default and logs it.
                SEARCH_WIFI_DEVICE_SIZE = int.Parse(ConfigurationManager.AppSettings["WiFi Device Searches"]);
                ALVEROLogManager.WriteLogInfo("UDPManager;  search wifi debice size MAX >> " + SEARCH_WIFI_DEVICE_SIZE);

            }
            catch (Exception)
            {
                ALVEROLogManager.WriteLogInfo("UDPManager;  search wifi debice size MAX >> " + SEARCH_WIFI_DEVICE_SIZE);
            }

            try
            {
                localPort = int.Parse(ConfigurationManager.AppSettings["UDP Broadcast Port"]);
                ALVEROLogManager.WriteLogInfo("UDPManager;  UDP Broadcast Port >> " + localPort);

            }
            catch (Exception)
            {
                ALVEROLogManager.WriteLogInfo("UDPManager;  UDP Broadcast Port >> " + localPort);
            }

            ResetNICInfo();
            foreach (NICInfo item in BroadcastAddress)
            {
                ALVEROLogManager.WriteLogInfo("UDPManager;  Init NIC >> " + item.localIP + ", " + item.netMask + ", " + item.DirBroadcast);
            }

            // Binding throws a SocketException if another socket already holds localPort, and the
            // constructor then fails.
            udpClient = new UdpClient(localPort);

            udpClient.EnableBroadcast = true;
 

            udpClient.Client.ReceiveTimeout = Timeout;
            ALVEROLogManager.WriteLogInfo("UDPManager;  UDP Broadcast Timeout >> " + Timeout);

        }

        /// <summary>
        /// Broadcasts DETECT on every interface and reports each reply through notify until the
        /// UDP_DETECT_TIMEOUT budget is spent, Stop is called, or a receive or parse fails.
        /// </summary>
        public void StartWatcher(DetectNotify notify)
        {
            // Parsed outside the try, so a missing or non-numeric setting throws to the caller
            // before anything is sent.
            int detect_timeout = int.Parse(ConfigurationManager.AppSettings["UDP_DETECT_TIMEOUT"]);

            Terminate = false;
            Command command = new Command(Command.ID.DETECT);

            // Re-enumerated here so the broadcast also reaches adapters that came up since
            // construction.
            ResetNICInfo();

            foreach (NICInfo item in BroadcastAddress)
            {
                udpClient.Send(command.Body, command.Body.Length, item.DirBroadcast.ToString(), targetPort);
            }

            int startTime = System.Environment.TickCount;
            ALVEROLogManager.WriteLogDebug("UDPManager detect;  " + startTime);

            try
            {
                // Runs until Receive or parsing throws or Stop sets Terminate; with the clamp
                // below, replies that keep arriving within 100 ms of each other extend the watch
                // past the configured timeout.
                while (!Terminate)
                {
                    int currentTime = System.Environment.TickCount;
                    // Remaining wait budget, e.g. 2000 ms timeout after 1500 ms elapsed leaves 500
                    // ms. Once used up it becomes 100 ms rather than 0 or negative, because a zero
                    // ReceiveTimeout means wait forever.
                    int time = detect_timeout - (currentTime - startTime);
                    if (time <= 0)
                        time = 100;
                    udpClient.Client.ReceiveTimeout = time;

                    IPEndPoint endPoint = null;
                    byte[] recv = udpClient.Receive(ref endPoint);

                    int endTime = System.Environment.TickCount;

                    // DetectResponse throws on a reply whose Id is not DETECT, which ends the
                    // whole watch through the outer catch.
                    DetectResponse response = new DetectResponse(recv);
                    ALVEROLogManager.WriteLogDebug("UDPManager detect;  " + endTime + " >> recieved : " + response.SerialNo);

                    notify(endPoint.Address, response.SerialNo, response.Rssi, response.Color, response.HostName);

                }
            }
            catch (Exception)
            {
                // Every exception lands here, including parse failures and exceptions thrown by
                // notify, and each is logged as a timeout.
                ALVEROLogManager.WriteLogDebug("UDPManager detect;  Timeout");
            }
        }

        /// <summary>
        /// Synchronous form of the broadcast watch: collects every DETECT reply into a list until
        /// timeout milliseconds have passed and the socket then stays quiet for 100 ms, or until
        /// Stop or a failed parse. Returns an empty list when nothing answers, and still returns
        /// what was collected before an exception.
        /// </summary>
        public List<DetectedDeviceWiFi> DetectDevices(int timeout)
        {
            List<DetectedDeviceWiFi> detectedDevices = new List<DetectedDeviceWiFi>();

            Terminate = false;
            Command command = new Command(Command.ID.DETECT);
            ResetNICInfo();
            foreach (NICInfo item in BroadcastAddress)
            {
                ALVEROLogManager.WriteLogDebug("UDPManager;  Target NIC >> " + item.localIP + ", " + item.netMask + ", " + item.DirBroadcast);
                udpClient.Send(command.Body, command.Body.Length, item.DirBroadcast.ToString(), targetPort);
            }

            int startTime = Environment.TickCount;
            ALVEROLogManager.WriteLogDebug("UDPManager;  start detect(" + startTime + ")");

            int receivedCount = 0;

            try
            {
                while (!Terminate)
                {
                    int currentTime = Environment.TickCount;
                    // Same budget rule as StartWatcher: a used-up budget is clamped to 100 ms so
                    // Receive never gets 0, which would block indefinitely.
                    int time = timeout - (currentTime - startTime);
                    if (time <= 0)
                        time = 100;
                    udpClient.Client.ReceiveTimeout = time;

                    IPEndPoint endPoint = null;
                    DetectResponse recieved = new DetectResponse(udpClient.Receive(ref endPoint));

                    // Replies are added in arrival order with no de-duplication, so a device that
                    // answers more than one broadcast appears once per reply.
                    detectedDevices.Add(new DetectedDeviceWiFi(endPoint.Address, recieved.SerialNo, recieved.Rssi, recieved.Color, recieved.HostName));
                    ALVEROLogManager.WriteLogDebug(String.Format("UDPManager;  detected(ip={0}, serial={1}, rssi={2}, color={3}-{4}-{5}, host={6})",
                                                                        endPoint.Address.ToString(), recieved.SerialNo, recieved.Rssi, recieved.Color[0], recieved.Color[1], recieved.Color[2], recieved.HostName));

                    receivedCount++;
                }
            }
            catch (Exception)
            {
                // TIME OUT
            }

            int finishTime = Environment.TickCount;

            ALVEROLogManager.WriteLogDebug("UDPManager;  end detect(" + finishTime + " >> Total : " + (finishTime - startTime) + " >> Receive Count : " + receivedCount + ")");

            return detectedDevices;
        }

        /// <summary>
        /// Polls one known address: sends DETECT, waits up to Timeout for a reply and passes it to
        /// notify, then sleeps in 100 ms steps until 5000 ms have passed since the send, repeating
        /// until Stop. Failed or missing replies are ignored and the next round follows.
        /// </summary>
        public void StartWatcher(IPAddress ipaddress, DetectNotify notify)
        {
            Terminate = false;
            do
            {
                Command command = new Command(Command.ID.DETECT);
                udpClient.Send(command.Body, command.Body.Length, ipaddress.ToString(), targetPort);

                int currentTick = Environment.TickCount;

                try
                {
                    int curTime = Environment.TickCount;
                    // Both ticks are read moments apart, so this is effectively the full 500 ms
                    // Timeout.
                    int time = Timeout - (curTime - currentTick);
                    udpClient.Client.ReceiveTimeout = time;

                    IPEndPoint endPoint = null;
                    DetectResponse response = new DetectResponse(udpClient.Receive(ref endPoint));

                    notify(endPoint.Address, response.SerialNo, response.Rssi, response.Color, response.HostName);
                }
                catch
                {
                    // nop
                }

                int checkTick = Environment.TickCount;
                // Sleeping in short steps lets Stop end the wait within about 100 ms instead of
                // after the full 5 s period.
                do
                {
                    Thread.Sleep(100);
                    checkTick = Environment.TickCount;
                } while (!Terminate && (checkTick - currentTick) < 5000);

            } while (!Terminate);
        }

        /// <summary>
        /// Sends DETECT straight to ipaddress and reads one reply within timeout milliseconds; it
        /// returns the parsed response only when its serial equals serialNo, else null. Only the
        /// first datagram read is checked, even if it came from another sender.
        /// </summary>
        public DetectResponse SearchDevice(IPAddress ipaddress, string serialNo, int timeout)
        {
            DetectResponse detectedDevice = null;
            ALVEROLogManager.WriteLogDebug("UDPManager;  SearchDevice >> " + ipaddress.ToString() + ", " + serialNo + ", " + timeout.ToString());

            string hostname = null;
            Command command = new Command(Command.ID.DETECT);
            udpClient.Send(command.Body, command.Body.Length, ipaddress.ToString(), targetPort);

            try
            {
                udpClient.Client.ReceiveTimeout = timeout;

                IPEndPoint endPoint = null;
                DetectResponse response = new DetectResponse(udpClient.Receive(ref endPoint));

                // A null serialNo throws here and is caught as a timeout, so the method returns
                // null.
                if (serialNo.Equals(response.SerialNo))
                {
                    hostname = response.HostName;
                    detectedDevice = response;
                    ALVEROLogManager.WriteLogDebug("UDPManager;  SearchDevice Matched host >> " + hostname);
                }
                else
                {
                    ALVEROLogManager.WriteLogDebug("UDPManager;  SearchDevice Unmatched serial >> " + response.SerialNo);
                }
            }
            catch (Exception)
            {
                ALVEROLogManager.WriteLogDebug("UDPManager;  SearchDevice timeout");
            }
            return detectedDevice;
        }

        /// <summary>
        /// Broadcasts CHECK carrying serial and waits up to Timeout for the first CHECK reply;
        /// notify gets the sender address, or null on timeout or on a reply with another Id.
        /// </summary>
        public void SerialSearch(string serial, CheckNotify notify)
        {
            Terminate = false;
            // The serial goes into a 16-byte field, so more than 16 ASCII characters make the
            // Command constructor throw to the caller before any send.
            Command command = new Command(Command.ID.CHECK, serial);

            ResetNICInfo();

            foreach (NICInfo item in BroadcastAddress)
            {
                udpClient.Send(command.Body, command.Body.Length, item.DirBroadcast.ToString(), targetPort);
            }

            int currentTick = Environment.TickCount;
            try
            {
                int curTime = Environment.TickCount;
                int time = Timeout - (curTime - currentTick);
                udpClient.Client.ReceiveTimeout = time;

                IPEndPoint endPoint = null;
                new CheckResponse(udpClient.Receive(ref endPoint));

                notify(endPoint.Address);
            }
            catch
            {
                notify(null);
            }
        }

        /// <summary>
        /// Runs a full 3000 ms DetectDevices broadcast, so the call blocks at least that long, and
        /// succeeds only when one device reports both the host name and the serial, compared
        /// case-sensitively.
        /// </summary>
        public bool CheckHostName(string hostName, string targetSerial)
        {
            bool result = false;

            List<DetectedDeviceWiFi> searchedDevices = DetectDevices(3000);
            foreach (DetectedDeviceWiFi device in searchedDevices)
            {
                bool match = device.HostName.Equals(hostName);
                bool matchSN = device.SerialNo.Equals(targetSerial);

                if (match && matchSN)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returning variant of the callback SerialSearch: gives the address of the first CHECK
        /// reply within Timeout, or null.
        /// </summary>
        public IPAddress SerialSearch(string serial)
        {
            Terminate = false;
            Command command = new Command(Command.ID.CHECK, serial);

            ResetNICInfo();

            IPEndPoint recvData = null;
            IPAddress   serverIP = null;

            foreach (NICInfo item in BroadcastAddress)
            {
                udpClient.Send(command.Body, command.Body.Length, item.DirBroadcast.ToString(), targetPort);
            }

            int currentTick = Environment.TickCount;
            try
            {
                int curTime = Environment.TickCount;
                int time = Timeout - (curTime - currentTick);
                udpClient.Client.ReceiveTimeout = time;

                new CheckResponse(udpClient.Receive(ref recvData));
            }
            catch
            {
                serverIP = null;
                // Receive fills recvData even when CheckResponse then throws; a reply with the
                // wrong Id yields no address.
                recvData = null;
            }

            if (recvData != null)
            {
                serverIP = recvData.Address;
            }

            return serverIP;
        }

        /// <summary>
        /// Same as the single-argument SerialSearch but waits timeout milliseconds; a timeout of 0
        /// makes the socket wait without limit.
        /// </summary>
        public IPAddress SerialSearch(string serial, int timeout)
        {
            Terminate = false;
            Command command = new Command(Command.ID.CHECK, serial);

            ResetNICInfo();

            IPEndPoint recvData = null;
            IPAddress   serverIP = null;

            foreach (NICInfo item in BroadcastAddress)
            {
                udpClient.Send(command.Body, command.Body.Length, item.DirBroadcast.ToString(), targetPort);
            }

            
            try
            {
                udpClient.Client.ReceiveTimeout = timeout;

                new CheckResponse(udpClient.Receive(ref recvData));
            }
            catch
            {
                serverIP = null;
                recvData = null;
            }

            if (recvData != null)
            {
                serverIP = recvData.Address;
            }

            return serverIP;
        }

        /// <summary>
        /// Sends a HOSTNAME command to one device and reports the reply's Result through notify, or
        /// -1 when no reply parses within Timeout. The reply's Id is not checked, so any datagram
        /// of at least 7 bytes supplies a Result.
        /// </summary>
        public void HostNameRegister(bool sw, IPAddress ipaddress, string hostName, ResultNotify notify)
        {
            Command command = new Command(Command.ID.HOSTNAME, hostName);
            // Byte 3 is the on/off switch: it overwrites the 1 the Command constructor places
            // there, so sw=false sends 0.
            command.Body[3] = (byte)((sw == true) ? 1 : 0);

            udpClient.Send(command.Body, command.Body.Length, ipaddress.ToString(), targetPort);

            int currentTick = Environment.TickCount;
            try
            {
                int curTime = Environment.TickCount;
                int time = Timeout - (curTime - currentTick);
                udpClient.Client.ReceiveTimeout = time;

                IPEndPoint endPoint = null;
                Response response = new Response(udpClient.Receive(ref endPoint));

                notify((int)response.Result);
            }
            catch
            {
                // -1: no valid reply, as the synchronous overload returns.
                notify(-1);
            }
        }

        /// <summary>
        /// Synchronous HOSTNAME request: returns the reply's Result, or -1 when no reply arrives
        /// within Timeout or the reply is shorter than 7 bytes.
        /// </summary>
        public int HostNameRegister(bool sw, IPAddress ipaddress, string hostName)
        {
            ALVEROLogManager.WriteLogDebug("UDPManager;  HostNameRegister >> " + sw.ToString() + ", " + ipaddress.ToString() + ", " + hostName);

            int result = -1;
            Command command = new Command(Command.ID.HOSTNAME, hostName);
            command.Body[3] = (byte)((sw == true) ? 1 : 0);

            udpClient.Send(command.Body, command.Body.Length, ipaddress.ToString(), targetPort);

            int currentTick = Environment.TickCount;
            try
            {
                int curTime = Environment.TickCount;
                int time = Timeout - (curTime - currentTick);
                udpClient.Client.ReceiveTimeout = time;

                IPEndPoint endPoint = null;
                Response response = new Response(udpClient.Receive(ref endPoint));
                ALVEROLogManager.WriteLogDebug("UDPManager;  HostNameRegister >> Result " + response.Result.ToString());
                result = (int)response.Result;
            }
            catch
            {
                ALVEROLogManager.WriteLogDebug("UDPManager;  HostNameRegister >> timeout");
            }

            return result;
        }

        /// <summary>
        /// Sends READ_MAINFIRMVERSION to one device and returns the first datagram received as raw
        /// bytes, unparsed and with no Id check, or an empty array on timeout.
        /// </summary>
        public byte[] BasicInformationReadOut(IPAddress ipaddress)
        {
            byte[] recv = new byte[0];

            Command command = new Command( Command.ID.READ_MAINFIRMVERSION );

            ALVEROLogManager.WriteLogDebug("SubSocket Command IDB : IPAddress >> " + ipaddress);

            // Send command
            udpClient.Send(command.Body, command.Body.Length, ipaddress.ToString(), targetPort);

            int currentTick = Environment.TickCount;
            try
            {
                int curTime = Environment.TickCount;
                int time = Timeout - (curTime - currentTick);
                udpClient.Client.ReceiveTimeout = time;

                IPEndPoint endPoint = null;
                recv = udpClient.Receive(ref endPoint);
            }
            catch
            {
                ALVEROLogManager.WriteLogDebug("BasicInformationReadOut : Fail");
                // nop
            }
            return recv;
        }

        /// <summary>
        /// Only sets the flag; a Receive already waiting still runs to its current timeout before a
        /// loop sees it.
        /// </summary>
        public void Stop()
        {
            if (!Terminate)
                Terminate = true;
        }

        /// <summary>
        /// Rebuilds the broadcast target list from the current interface state; every broadcast
        /// request calls it first.
        /// </summary>
        public void ResetNICInfo()
        {
            BroadcastAddress = GetNICInfoList();
        }


        /// <summary>
        /// Builds one entry per IPv4 unicast address on interfaces that are Up, with the directed
        /// broadcast address derived from its mask, stopping at SEARCH_WIFI_DEVICE_SIZE entries.
        /// </summary>
        private List<NICInfo> GetNICInfoList()
        {
            List<NICInfo>       nicInfo = new List<NICInfo>();

            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netInterface.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (UnicastIPAddressInformation addrInterface in netInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (addrInterface.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            byte[] ipAddressArray = addrInterface.Address.GetAddressBytes();

                            // An address starting 127.0.0 leaves the address loop, so the
                            // remaining addresses of that interface are skipped too.
                            if (ipAddressArray[0].Equals(127) &&
                                ipAddressArray[1].Equals(0) &&
                                ipAddressArray[2].Equals(0)) { break; }

                            byte[] maskArray = addrInterface.IPv4Mask.GetAddressBytes();
                            byte[] broadcastArray = addrInterface.Address.GetAddressBytes();

                            for (int addrIndex = 0; addrIndex < 4; ++addrIndex)
                            {
                                broadcastArray[addrIndex] = (byte)(broadcastArray[addrIndex] | ~maskArray[addrIndex]);
                            }

                            NICInfo nicInfoItem = new NICInfo();
                            nicInfoItem.localIP = addrInterface.Address;
                            nicInfoItem.netMask = addrInterface.IPv4Mask;
                            nicInfoItem.DirBroadcast = new IPAddress(broadcastArray);

                            nicInfo.Add(nicInfoItem);
                        }

                        // Stops collecting at SEARCH_WIFI_DEVICE_SIZE, for this interface and the
                        // ones after it.
                        if (nicInfo.Count >= SEARCH_WIFI_DEVICE_SIZE) { break; }
                    }
                    if (nicInfo.Count >= SEARCH_WIFI_DEVICE_SIZE) { break; }
                }
            }

            return nicInfo;
        }

        internal class NICInfo
        {
            public IPAddress localIP { get; set; }
            public IPAddress netMask { get; set; }
            public IPAddress DirBroadcast { get; set; }
        }

        /// <summary>
        /// Request packet: byte 0 is the ID, bytes 1-2 hold the payload length from BitConverter in
        /// machine byte order, then the payload follows.
        /// </summary>
        public class Command
        {
            public enum ID : int
            {
                DETECT = 3,
                HOSTNAME = 4,
                CHECK = 6,
                READ_MAINFIRMVERSION = 11,
            }

            public byte[] Body { get; set; }

            public ushort Length
            {
                get { return BitConverter.ToUInt16(Body, 1); }
                set { BitConverter.GetBytes(value).CopyTo(Body, 1); }
            }

            public Command(ID id)
            {
                Body = new byte[3];
                Body[0] = (byte)id;
                Length = 0;
            }

            /// <summary>
            /// CHECK gets a 16-byte payload holding the ASCII name at byte 3; any other ID gets a
            /// 65-byte payload of a flag byte set to 1 at byte 3 and a 64-byte name field at byte
            /// 4. Names longer than the field make CopyTo throw, and shorter ones are padded with
            /// zero bytes.
            /// </summary>
            public Command(ID id, string name)
            {
                if (id == ID.CHECK)
                {
                    Body = new byte[19];
                    Body[0] = (byte)id;
                    Length = 16;
                    Encoding.ASCII.GetBytes(name).CopyTo(Body, 3);
                    return;
                }

                Body = new byte[68];
                Body[0] = (byte)id;
                Body[3] = 1;
                Length = 65;
                Encoding.ASCII.GetBytes(name).CopyTo(Body, 4);
            }
        }

        /// <summary>
        /// Common reply header: Id from byte 0, Length from bytes 1-2 and Result from bytes 3-6, so
        /// data needs at least 7 bytes or BitConverter throws. Id is not validated here.
        /// </summary>
        public class Response
        {
            public Command.ID Id;
            public uint Length;
            public uint Result;

            public Response(byte[] data)
            {
                Id = (Command.ID)data[0];
                Length = BitConverter.ToUInt16(data, 1);
                Result = BitConverter.ToUInt32(data, 3);
            }
        }

        /// <summary>
        /// DETECT reply: connection at byte 7, RSSI at byte 8 (0-255), color at bytes 9-11, a
        /// 16-byte serial at 12 and a 64-byte host name at 28, so data must reach byte 91.
        /// </summary>
        public class DetectResponse : Response
        {
            public int Connection { get; set; }
            public int Rssi { get; set; }
            public byte[] Color { get; set; }
            public string SerialNo { get; set; }
            public string HostName { get; set; }

            public DetectResponse(byte[] data) : base(data)
            {
                if (Id != Command.ID.DETECT)
                    throw new Exception();

                Connection = data[7];
                Rssi = data[8];
                Color = new byte[3];
                Color[0] = data[9];
                Color[1] = data[10];
                Color[2] = data[11];
                SerialNo = Encoding.ASCII.GetString(data, 12, 16);
                // Cuts at the first NUL; a field with no NUL makes IndexOf return -1 and Substring
                // throw, which callers treat as a failed reply.
                SerialNo = SerialNo.Substring(0, SerialNo.IndexOf('\0'));
                HostName = Encoding.ASCII.GetString(data, 28, 64);
                HostName = HostName.Substring(0, HostName.IndexOf('\0'));
            }
        }

        /// <summary>
        /// Accepts only replies whose Id is CHECK; the payload beyond the header is not read.
        /// </summary>
        internal class CheckResponse : Response
        {
            public CheckResponse(byte[] data) : base(data)
            {
                if (Id != Command.ID.CHECK)
                    throw new Exception();
            }
        }
    }
}
