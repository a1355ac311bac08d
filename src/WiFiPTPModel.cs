/*
 * Holds the peer-to-peer Wi-Fi settings. The constructor reads them from device memory through the
 * nested Param class, whose properties read or write memory on each access. It also builds the
 * selectable channel list from region tables and device flags, then finds the stored channel in it
 * or falls back to the first entry. Write parses the chosen entry back into a channel number,
 * writes every setting through Param, and flags the device model to reconnect as peer-to-peer.
 */
using System;
using System.Collections.Generic;

namespace MineRel
{
    public class WiFiPTPModel : ModelBase
    {
        #region Fields
        public static readonly int PASSWORD_LENGTH_MIN = 8;
        public static readonly int PASSWORD_LENGTH_MAX = 63;
        #endregion

        #region Properties
        private ALVERO010Model ALVERO010Model { get; set; }
        private E2PROMManager E2PROMManager { get; set; }
        /// <summary>
        /// Entries look like "6 (2.4G)" or "36 (5G)"; the constructor and Write parse the number
        /// before the space back out.
        /// </summary>
        public List<string> SupportedChannelList { get; private set; }
        public string PTPSSID { get; set; }
        public int ChannelIndex { get; set; }
        public string Password { get; set; }
        public int Channel { get; set; }
        public byte[] IPAdress { get; set; }
        public E2PROMConstants.WIFI_INFRA_DHCP DHCP { get; set; }

        private Param param { get; set; }

        public byte[] SubNetMask { get; set; }

        /// <summary>
        /// Indexed by the device region. A region missing from the table throws
        /// KeyNotFoundException, which the constructor's catch swallows.
        /// </summary>
        private Dictionary<MineRel.WiFiRegionKind, List<int>> WiFiChannelList24G { get; } = new Dictionary<WiFiRegionKind, List<int>>() {
            { WiFiRegionKind.JAPAN, new List<int>() { 1,2,3,4,5,6,7,8,9,10,11 }},
            { WiFiRegionKind.NORTH_AMERICA, new List<int>() { 1,2,3,4,5,6,7,8,9,10,11 }},
            { WiFiRegionKind.EUROPE, new List<int>() { 1,2,3,4,5,6,7,8,9,10,11,12,13 }},
            { WiFiRegionKind.CHINA, new List<int>() { 1,2,3,4,5,6,7,8,9,10,11,12,13 }}
        };
        private Dictionary<MineRel.WiFiRegionKind, System.Collections.Generic.List<int>> WiFiChannelList5G { get; } = new Dictionary<WiFiRegionKind, List<int>>() {
            { WiFiRegionKind.JAPAN, new List<int>() { 36,40,44,48}},
            { WiFiRegionKind.NORTH_AMERICA, new List<int>() { 36,40,44,48,149,153,157,161,165 }},
            { WiFiRegionKind.EUROPE, new List<int>() { 36,40,44,48 }},
            { WiFiRegionKind.CHINA, new List<int>() { 36,40,44,48,149,153,157,161,165 }}
        };

        /// <summary>
        /// Full channel sets, used instead of the region tables when the device enables all
        /// channels.
        /// </summary>
        private List<int> AllChannel24 { get; } = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
        private List<int> AllChannel5 { get; } = new List<int>() { 36, 40, 44, 48, 52, 56, 60, 64, 149, 153, 157, 161, 165 };

        #endregion

        #region Constructor
        /// <summary>
        /// Every exception is swallowed, so a failure keeps the properties assigned so far and
        /// leaves the rest at their defaults. SupportedChannelList stays null if the failure comes
        /// before the list is created.
        /// </summary>
        public WiFiPTPModel(ALVERO010Model alvero010Model, E2PROMManager e2promManager)
        {
            this.ALVERO010Model = alvero010Model;
            this.E2PROMManager = e2promManager;

            // Param does not cache, so every property read below is a separate memory access.
            this.param = new Param(e2promManager);

            try
            {
                this.PTPSSID = param.SSID;

                // Read once and reused below to find the matching list entry.
                var setChannel = this.param.Channel;
                this.Channel = setChannel;

                this.Password = this.param.Password;
                // IPAdress and SubNetMask receive Param's shared buffers, not copies.
                this.IPAdress = this.param.IPAdress;
                this.DHCP = this.param.DHCP;
                this.SubNetMask = this.param.SubNetMask;

                #region ChannelList Proc             참고 : WiFiConnectModel - WiFiChannelList5GSetting


                List<Int32> channelList24 = new List<int>();
                List<Int32> channelList5 = new List<int>();

                alvero010Model.CheckWiFiPTPChannel();
                //Channel List Setting (2.4G)
                if (alvero010Model.IsEnableAllWiFiCannnel24G && alvero010Model.ALVERO010WiFiRegionKind != WiFiRegionKind.NORTH_AMERICA)
                    channelList24 = AllChannel24;
                else
                    channelList24 = WiFiChannelList24G[alvero010Model.ALVERO010WiFiRegionKind];


                //Channel List Setting (5G)
                if (alvero010Model.IsEnableAllPTPCannnel5G)
                    channelList5 = AllChannel5;

                this.SupportedChannelList = new List<string>();
                this.ChannelIndex = -1;
              

                // The two bands share no channel numbers, so at most one entry matches.
                foreach (var item in channelList24)
                {
                    this.SupportedChannelList.Add(String.Format($"{item} (2.4G)"));
                    if (item == setChannel)
                        ChannelIndex = this.SupportedChannelList.Count - 1;
                }

                foreach (var item in channelList5)
                {
                    this.SupportedChannelList.Add(String.Format($"{item} (5G)"));
                    if (item == setChannel)
                        ChannelIndex = this.SupportedChannelList.Count - 1;
                }
                                

                // For example, a stored channel 14 matches nothing, so index 0 is chosen. Its
                // number, 1 in every table here, is written to device memory at once. this.Channel
                // keeps the value read earlier.
                if (this.ChannelIndex < 0)      //If have no matching channel, then set default channel value.
                {
                    this.ChannelIndex = 0;
                    this.param.Channel = Convert.ToInt32(this.SupportedChannelList[0].Split(' ')[0]);
                }
                 #endregion

                // Only these three properties raise change notifications.
                OnPropertyChanged(nameof(this.SupportedChannelList));
                OnPropertyChanged(nameof(this.PTPSSID));
                OnPropertyChanged(nameof(this.ChannelIndex));
            }
            catch
            {

            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Writes every setting to device memory and sets the flag that makes the device reconnect
        /// and reboot. Authentication is always WPA2-PSK AES. Returns false only if an exception
        /// escapes, for example from an out-of-range ChannelIndex or a failed memory write.
        /// </summary>
        public bool Write()
        {
            try
            {
                // ChannelIndex must lie within the list; -1 or a value past the end throws and
                // makes the method return false.
                String[] buff = SupportedChannelList[ChannelIndex].Split(' ');     //Channel/(band width)   ex. 36 (5G)
                this.param.Channel = Convert.ToInt32(buff[0]);
                this.param.Password = this.Password;
                this.param.Auth = E2PROMConstants.WIFI_PEER2PEER_AUTH.WPA2_PSK_AES;
                this.param.DHCP = this.DHCP;
                this.param.Enable = true;
                this.param.IPAdress = this.IPAdress;
                this.param.SubNetMask = this.SubNetMask;

                // Set only after every memory write has succeeded; an earlier failure skips both
                // flags.
                this.ALVERO010Model.IsSetConnectWiFiPTP = true;   //ALVERO-010 SetConnect and reboot flag
                this.ALVERO010Model.ALVERO010ConnectKind = ConnectKind.WiFiPTP;
            }
            catch (Exception)
            {
                return false;
            }

            return true;            
        }
        #endregion

        #region Internal Declarations             
        /// <summary>
        /// Each property access reads or writes device memory through the manager. Nothing is
        /// cached except the IP and mask buffers.
        /// </summary>
        private class Param
        {
            #region Properties
            public bool Enable
            {
                get
                {
                    // Only 1 counts as enabled; the setter writes 0xFF for false.
                    byte rByte = 0;
                    Manager.Read(E2PROMConstants.WIFI_PEER2PEER_EN_OFFSET, ref rByte);
                    return rByte == 1;/* 0xFF or 0x01 */
                }
                set
                {
                    if (value)
                        Manager.Write(E2PROMConstants.WIFI_PEER2PEER_EN_OFFSET, 0x01);
                    else
                        Manager.Write(E2PROMConstants.WIFI_PEER2PEER_EN_OFFSET, 0xFF);
                }
            }
            public E2PROMConstants.WIFI_PEER2PEER_AUTH Auth
            {
                get
                {
                    byte rByte = 0;
                    Manager.Read(E2PROMConstants.WIFI_PEER2PEER_AUTH_OFFSET, ref rByte);
                    // The raw byte is cast without a range check, so any byte value passes
                    // through, including ones that match no named member.
                    return (E2PROMConstants.WIFI_PEER2PEER_AUTH)rByte;
                }
                set
                {
                    Manager.Write(E2PROMConstants.WIFI_PEER2PEER_AUTH_OFFSET, (byte)value);
                }
            }
            public E2PROMConstants.WIFI_INFRA_DHCP DHCP
            {
                get
                {
                    byte rByte = 0;
                    Manager.Read(E2PROMConstants.WIFI_PEER2PEER_DHCP_OFFSET, ref rByte);
                    // Cast the same way as Auth. The offset is the peer-to-peer one, though the
                    // type is the infrastructure DHCP enum.
                    return (E2PROMConstants.WIFI_INFRA_DHCP)rByte;
                    
                }
                set
                {
                    Manager.Write(E2PROMConstants.WIFI_PEER2PEER_DHCP_OFFSET, (byte)value);
                }
            }
            public string SSID
            {
                get
                {
                    string stringData = "";
                    Manager.Read(E2PROMConstants.WIFI_P2P_SSID_OFFSET, E2PROMConstants.WIFI_P2P_SSID_SIZE, ref stringData);
                    return stringData;
                }
                set
                {

                }
            }
            public int Channel
            {
                get
                {
                    byte channel = 0;
                    Manager.Read(E2PROMConstants.WIFI_PEER2PEER_CH_OFFSET, ref channel);
                    // The byte widens to 0..255. The setter truncates, so in the default unchecked
                    // context 300 is stored as 44.
                    return channel;
                }
                set
                {
                    Manager.Write(E2PROMConstants.WIFI_PEER2PEER_CH_OFFSET, (byte)value);
                }
            }
            public string Password
            {
                get
                {
                    string retVal = "";
                    try
                    {
                        // A read failure is swallowed, and the string returned is whatever retVal
                        // holds: empty unless the read set it.
                        Manager.Read(E2PROMConstants.WIFI_P2P_KEY_OFFSET, E2PROMConstants.WIFI_P2P_KEY_SIZE, ref retVal);
                        return retVal;
                    }
                    catch { }

                    return retVal;
                }
                set
                {
                    try
                    {
                        // The rethrow lets a failure reach Write, which then returns false.
                        Manager.Write(E2PROMConstants.WIFI_P2P_KEY_OFFSET, E2PROMConstants.WIFI_P2P_KEY_SIZE, value);
                    }
                    catch { throw; }
                }
            }

            /// <summary>
            /// The getter's buffer: every read returns this same array and refills it in place, so
            /// a caller holding it sees later reads. A failed read leaves the previous bytes, which
            /// are zeros at first.
            /// </summary>
            private byte[] _IPAdress = new byte[4];
            public byte[] IPAdress
            {
                get
                {
                    byte[] buffAry = new byte[4];
                    
                    try
                    {
                        // Reads 4 bytes into a fresh local array before copying them into the
                        // shared buffer.
                        Manager.Read(E2PROMConstants.WIFI_P2P_IPADDRESS_OFFSET, 4, buffAry);
                        if ((buffAry != null) || (buffAry.Length == 4))
                        {
                            _IPAdress[0] = buffAry[0];
                            _IPAdress[1] = buffAry[1];
                            _IPAdress[2] = buffAry[2];
                            _IPAdress[3] = buffAry[3];
                        }
                    }
                    catch { }

                    return _IPAdress;
                }
                set
                {
                    
                    try
                    {
                        // Writes 4 bytes from value; a failure propagates to Write.
                        Manager.Write(E2PROMConstants.WIFI_P2P_IPADDRESS_OFFSET, 4, value);
                    }
                    catch { throw; }
                }
            }

            /// <summary>
            /// Shared buffer, behaving the same way as the IP address buffer.
            /// </summary>
            private byte[] _SubNetMask = new byte[4];
            public byte[] SubNetMask
            {
                get
                {
                    byte[] buffAry = new byte[4];
                    try
                    {
                        Manager.Read(E2PROMConstants.WIFI_P2P_NETMASK_OFFSET, 4, buffAry);
                        if ((buffAry != null) || (buffAry.Length == 4))
                        {
                            _SubNetMask[0] = buffAry[0];
                            _SubNetMask[1] = buffAry[1];
                            _SubNetMask[2] = buffAry[2];
                            _SubNetMask[3] = buffAry[3];
                        }
                    }
                    catch { }

                    return _SubNetMask;
                }
                set
                {
                    try
                    {
                        Manager.Write(E2PROMConstants.WIFI_P2P_NETMASK_OFFSET, 4, value);
                    }
                    catch { throw; }

                }
            }

            /// <summary>
            /// Given once by the constructor; every property uses it.
            /// </summary>
            private E2PROMManager Manager { get; set; }
            #endregion

            #region Constructor
            public Param(E2PROMManager manager)
            {
                this.Manager = manager;
            }
            #endregion
            #region Methods
            #endregion
        }

        #endregion
    }
}
