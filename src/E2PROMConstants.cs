/*
 * Defines fixed byte offsets and sizes for fields of the device's EEPROM image as read-only static
 * properties, grouped by area, plus enums that name byte codes for several fields. Most offsets
 * are written as 256 * n + k, which places each area in a 256-byte block: block 0 holds product
 * data and its copy, blocks 1 and 2 program data and its copy, blocks 4 to 6 Wi-Fi and Bluetooth,
 * 7 Lorneren, 8 J2534, 9 buzzer, GPS and G-sensor, and 14 G-sensor measurement. The properties
 * hold no state. Those with getter bodies compute their value on each call, and the
 * auto-properties are set once at type initialization.
 */
using System;

namespace MineRel
{
    public static class E2PROMConstants
    {
        //*************************************************************
        //
        // Product (Client)
        //
        //*************************************************************
        public static UInt32 PRODUCT_PAGE_OFFSET { get { return 0; } }
        /// <summary>
        /// The product page spans bytes 0..127 and its copy spans 128..255, directly after it;
        /// PRODUCT_COPY_PAGE_SIZE returns PRODUCT_PAGE_SIZE, so changing one size changes both.
        /// </summary>
        public static UInt32 PRODUCT_PAGE_SIZE { get { return 128; } }
        public static UInt32 PRODUCT_COPY_PAGE_OFFSET { get { return 128; } }
        public static UInt32 PRODUCT_COPY_PAGE_SIZE { get { return PRODUCT_PAGE_SIZE; } }

        public static UInt32 PRODUCT_HARD_DEST_OFFSET { get { return 0; } }
        /// <summary>
        /// HARD_DEST covers bytes 0..1; bytes 2..15 hold no field from this table except the single
        /// byte at 15.
        /// </summary>
        public static UInt32 PRODUCT_HARD_DEST_SIZE { get { return 2; } }

        /// <summary>
        /// Serial 16..31, ID 32..63, module 64..79, model number 80..95, PLUS_B_K 96..111 and
        /// PLUS_B_OS 112..127 follow each other without gaps and end exactly at 128, the product
        /// page size.
        /// </summary>
        public static UInt32 PRODUCT_SERIAL_OFFSET { get { return 16; } }
        public static UInt32 PRODUCT_SERIAL_SIZE { get { return 16; } }

        public static UInt32 PRODUCT_ID_OFFSET { get { return 32; } }
        public static UInt32 PRODUCT_ID_SIZE { get { return 32; } }

        public static UInt32 PRODUCT_MODULE_OFFSET { get { return 64; } }
        public static UInt32 PRODUCT_MODULE_SIZE { get { return 16; } }
        /// <summary>
        /// These values lie between 0 and 15, inside the 16 bytes of PRODUCT_MODULE_SIZE. If added
        /// to PRODUCT_MODULE_OFFSET, GPS would be byte 64 + 11 = 75.
        /// </summary>
        public static UInt32 PRODUCT_MODULE_OFFSET_SD { get { return 1; } }
        public static UInt32 PRODUCT_MODULE_OFFSET_GPS { get { return 11; } }
        public static UInt32 PRODUCT_MODULE_OFFSET_GSENSOR { get { return 15; } }
        public static UInt32 PRODUCT_MODULE_OFFSET_WIRELESS { get { return 0; } }
        public static UInt32 PRODUCT_MODULE_OFFSET_ETHER { get { return 10; } }
        public enum PRODUCT_MODULE
        {
            INSTALLED = 0x01,
            NA = 0xff,
        };

        public static UInt32 PRODUCT_MODELNUMBER_OFFSET { get { return 80; } }
        public static UInt32 PRODUCT_MODELNUMBER_SIZE { get { return 16; } }

        public static UInt32 PRODUCT_PLUS_B_K_OFFSET { get { return 96; } }
        public static UInt32 PRODUCT_PLUS_B_K_SIZE { get { return 16; } }

        public static UInt32 PRODUCT_PLUS_B_OS_OFFSET { get { return 112; } }
        public static UInt32 PRODUCT_PLUS_B_OS_SIZE { get { return 16; } }
        
        /// <summary>
        /// Offset 15 with size 1 is the last byte before the serial field at 16.
        /// </summary>
        public static UInt32 PRODUCT_HARD_INTEGRATION_VERSION_OFFSET { get { return 15; } }
        public static UInt32 PRODUCT_HARD_INTEGRATION_VERSION_SIZE { get { return 1; } }

        //*************************************************************
        //
        // Program (Client)
        //
        //*************************************************************
        public static UInt32 PROGRAM_PAGE_OFFSET { get { return 256; } }
        /// <summary>
        /// The program page spans 256..511 and its copy 512..767. The copy size is tied to
        /// PROGRAM_PAGE_SIZE in the same way as in the product area.
        /// </summary>
        public static UInt32 PROGRAM_PAGE_SIZE { get { return 256; } }
        public static UInt32 PROGRAM_COPY_PAGE_OFFSET { get { return 512; } }
        public static UInt32 PROGRAM_COPY_PAGE_SIZE { get { return PROGRAM_PAGE_SIZE; } }

        public static UInt32 PROGRAM_2ND_VERSION_OFFSET { get { return 256; } }
        /// <summary>
        /// 2ND version 256..259 and 2ND start 260..263 share an 8-byte span. The 2ND timestamp then
        /// runs 272..291, so no field here uses 264..271.
        /// </summary>
        public static UInt32 PROGRAM_2ND_VERSION_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_2ND_START_OFFSET { get { return 260; } }
        public static UInt32 PROGRAM_2ND_START_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_2ND_TIMESTAMP_OFFSET { get { return 272; } }
        public static UInt32 PROGRAM_2ND_TIMESTAMP_SIZE { get { return 20; } }

        public static UInt32 PROGRAM_EMERGENCY_OFFSET { get { return 304; } }
        /// <summary>
        /// Emergency covers 304..307 and boot version 312..315, each 4 bytes with a 4-byte gap
        /// after it.
        /// </summary>
        public static UInt32 PROGRAM_EMERGENCY_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_BOOT_VER_OFFSET { get { return 312; } }
        public static UInt32 PROGRAM_BOOT_VER_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_MAIN_VERSION_OFFSET { get { return 320; } }
        /// <summary>
        /// Main version 320..323 and main start 324..327 mirror the 2ND pair 64 bytes later, and
        /// the main timestamp at 336..355 mirrors the 2ND timestamp at 272..291.
        /// </summary>
        public static UInt32 PROGRAM_MAIN_VERSION_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_MAIN_START_OFFSET { get { return 324; } }
        public static UInt32 PROGRAM_MAIN_START_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_MAIN_TIMESTAMP_OFFSET { get { return 336; } }
        public static UInt32 PROGRAM_MAIN_TIMESTAMP_SIZE { get { return 20; } }

        public static UInt32 PROGRAM_OPT_VERSION_OFFSET { get { return 384; } }
        /// <summary>
        /// OPT version 384..387 and OPT start 388..391 follow the same version-then-start pattern.
        /// </summary>
        public static UInt32 PROGRAM_OPT_VERSION_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_OPT_START_OFFSET { get { return 388; } }
        public static UInt32 PROGRAM_OPT_START_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_WIFI_VERSION_OFFSET { get { return 448; } }
        /// <summary>
        /// Wi-Fi version 448..451, MAC 452..457 and timestamp 464..495 all end before 511, the last
        /// byte of the program page.
        /// </summary>
        public static UInt32 PROGRAM_WIFI_VERSION_SIZE { get { return 4; } }

        public static UInt32 PROGRAM_WIFI_MAC_OFFSET { get { return 452; } }
        public static UInt32 PROGRAM_WIFI_MAC_SIZE { get { return 6; } }

        public static UInt32 PROGRAM_WIFI_TIMESTAMP_OFFSET { get { return 464; } }
        public static UInt32 PROGRAM_WIFI_TIMESTAMP_SIZE { get { return 32; } }

        //*************************************************************
        //
        // Wifi (Client)
        //
        //*************************************************************
        public enum WIFI_NETWORK_TYPE
        {
            INFRA = 0x01,
            P2P = 0x02,
            SCAN = 0x03,
            BLUETOOTH = 0x04
        };
        public enum WIFI_EN
        {
            /// <summary>
            /// ENABLE is 0x01 and DISABLE is 0xFF, the same pair of values as PRODUCT_MODULE's
            /// INSTALLED and NA.
            /// </summary>
            ENABLE = 0x01,
            DISABLE = 0xff,
        };
        public enum WIFI_REGION
        {
            US = 0x01,
            EU = 0x02,
            JP = 0x03,
            CH = 0x04,
            US_DEF = 0xff,
        };
        public enum WIFI_PEER2PEER_AUTH
        {
            WPA_PSK_TKIP = 0x01,
            WPA_PSK_AES = 0x02,
            WPA2_PSK_AES = 0x03,
        };
        public enum WIFI_PTP_DHCP
        {
            MANUAL = 0x00,
            AUTO = 0x01,
        };
        /// <summary>
        /// The Wi-Fi area starts at block 4, byte 1024: network type 1024, infrastructure enable
        /// 1025, peer-to-peer enable 1026, port 1028, region 1032, 5G enable 1033. No sizes are
        /// given here, so the gap to the next offset is the widest a field can be, e.g. four bytes
        /// for the port.
        /// </summary>
        public static UInt32 WIFI_NETWORK_TYPE_OFFSET { get { return 256 * 4; } }
        public static UInt32 WIFI_INFRASTRUCTURE_EN_OFFSET { get { return 256 * 4 + 1; } }
        public static UInt32 WIFI_PEER2PEER_EN_OFFSET { get { return 256 * 4 + 2; } }
        public static UInt32 WIFI_PORT_OFFSET { get { return 256 * 4 + 4; } }
        public static UInt32 WIFI_REGION_OFFSET { get { return 256 * 4 + 8; } }
        public static UInt32 WIFI_5G_EN_OFFSET { get { return 256 * 4 + 9; } }
        public enum WIFI_INFRA_AUTH
        {
            OPEN = 0x01,
            WPA_PERSONAL = 0x02,
            WPA2_PERSONAL = 0x03,
            WEP = 0x04,
            WPA_ENTERPRISE = 0x05,
            WPA2_ENTERPRISE = 0x06,
            WPA_WPA2 = 0x07,
            AUTO = 0x08,
        };
        public enum WIFI_INFRA_DHCP
        {
            MANUAL = 0x00,
            AUTO = 0x01,
        };
        /// <summary>
        /// Infrastructure auth 1040, DHCP 1041, IP address 1044 and netmask 1048. Peer-to-peer auth
        /// 1056, DHCP 1057, channel 1058 and IP address 1060, with its netmask at 1064. Each
        /// address slot has four bytes before the next offset.
        /// </summary>
        public static UInt32 WIFI_INFRA_AUTH_OFFSET { get { return 256 * 4 + 16; } }
        public static UInt32 WIFI_INFRA_DHCP_OFFSET { get { return 256 * 4 + 17; } }
        public static UInt32 WIFI_INFRA_IPADDRESS_OFFSET { get { return 256 * 4 + 20; } }
        public static UInt32 WIFI_INFRA_NETMASK_OFFSET { get { return 256 * 4 + 24; } }
        public static UInt32 WIFI_PEER2PEER_AUTH_OFFSET { get { return 256 * 4 + 32; } }
        public static UInt32 WIFI_PEER2PEER_DHCP_OFFSET { get { return 256 * 4 + 33; } }
        public static UInt32 WIFI_PEER2PEER_CH_OFFSET { get { return 256 * 4 + 34; } }
        public static UInt32 WIFI_P2P_IPADDRESS_OFFSET { get { return 256 * 4 + 36; } }
        public static byte WIFI_PTP_IPADDRESS_DEFAULT_0 { get { return 192; } }
        public static byte WIFI_PTP_IPADDRESS_DEFAULT_1 { get { return 168; } }
        public static byte WIFI_PTP_IPADDRESS_DEFAULT_2 { get { return 100; } }
        public static byte WIFI_PTP_IPADDRESS_DEFAULT_3 { get { return 1; } }
        public static byte WIFI_PTP_SUBNETMASK_DEFAULT_0 { get { return 255; } }
        public static byte WIFI_PTP_SUBNETMASK_DEFAULT_1 { get { return 255; } }
        public static byte WIFI_PTP_SUBNETMASK_DEFAULT_2 { get { return 255; } }
        public static byte WIFI_PTP_SUBNETMASK_DEFAULT_3 { get { return 0; } }

        public static UInt32 WIFI_P2P_NETMASK_OFFSET { get { return 256 * 4 + 40; } }

        public static UInt32 WIFI_INFRA_SSID_OFFSET { get { return 256 * 4 + 64; } }
        /// <summary>
        /// SSID sizes are 32 + 1 bytes, one more than 32 characters. With zero padding on write,
        /// text of 32 characters or fewer keeps at least one NUL terminator. Infrastructure SSID
        /// 1088..1120 and key 1152..1215.
        /// </summary>
        public static UInt32 WIFI_INFRA_SSID_SIZE { get { return 32 + 1; } }

        public static UInt32 WIFI_INFRA_KEY_OFFSET { get { return 256 * 4 + 128; } }
        public static UInt32 WIFI_INFRA_KEY_SIZE { get { return 64; } }

        public static UInt32 WIFI_P2P_SSID_OFFSET { get { return 256 * 4 + 192; } }
        /// <summary>
        /// Peer-to-peer SSID 1216..1248 and key (256 * 5) 1280..1343. The DEF sizes equal their
        /// non-DEF counterparts.
        /// </summary>
        public static UInt32 WIFI_P2P_SSID_SIZE { get { return 32 + 1; } }
        public static UInt32 WIFI_P2P_DEF_SSID_SIZE{ get { return 32 + 1; } }

        public static UInt32 WIFI_P2P_KEY_OFFSET { get { return 256 * 5; } }
        public static UInt32 WIFI_P2P_KEY_SIZE { get { return 64; } }
        public static UInt32 WIFI_P2P_DEF_KEY_SIZE { get { return 64; } }

        public static UInt32 WIFI_BT_PIN_OFFSET { get { return 256 * 5 + 64; } }
        /// <summary>
        /// Bluetooth PIN covers 1344..1359. WIFI_BT_NAME_OFFSET is 8 and has no 256 * n base,
        /// unlike its neighbours.
        /// </summary>
        public static UInt32 WIFI_BT_PIN_SIZE { get { return 16; } }

        public static UInt32 WIFI_BT_NAME_OFFSET { get { return 8; } }
        public static UInt32 WIFI_BT_PEER_OFFSET { get { return 256 * 5 + 128; } }
        /// <summary>
        /// Bluetooth peer covers 1408..1413 and key 1424..1439; six bytes for the peer matches the
        /// six-byte MAC fields.
        /// </summary>
        public static UInt32 WIFI_BT_PEER_SIZE { get { return 6; } }

        public static UInt32 WIFI_BT_KEY_OFFSET { get { return 256 * 5 + 144; } }
        public static UInt32 WIFI_BT_KEY_SIZE { get { return 16; } }

        public static UInt32 WIFI_INFRA_EP_ID_OFFSET { get { return 256 * 6; } }
        /// <summary>
        /// Block 6 starts at 1536: ID 1536..1599, IV 1600..1615 and PW 1664..1791, which fills the
        /// block to its last byte.
        /// </summary>
        public static UInt32 WIFI_INFRA_EP_ID_SIZE { get { return 64; } }

        public static UInt32 WIFI_INFRA_EP_IV_OFFSET { get { return 256 * 6 + 64; } }
        public static UInt32 WIFI_INFRA_EP_IV_SIZE { get { return 16; } }

        public static UInt32 WIFI_INFRA_EP_PW_OFFSET { get { return 256 * 6 + 128; } }
        public static UInt32 WIFI_INFRA_EP_PW_SIZE { get { return 128; } }

        //*************************************************************
        //
        // GPS (Client)
        //
        //*************************************************************
        public static UInt32 GPS_GNESS_KIND_OFFSET { get { return 256 * 9 + 9; } }
        /// <summary>
        /// Block 9 (2304): the GPS bytes sit at 2313, 2314 and 2315, one byte each, after the
        /// buzzer fields at 2304..2311.
        /// </summary>
        public static UInt32 GPS_GNESS_KIND_SIZE { get { return 1; } }

        public static UInt32 GPS_ASYST_KIND_OFFSET { get { return 256 * 9 + 10; } }
        public static UInt32 GPS_ASYST_KIND_SIZE { get { return 1; } }

        public static UInt32 GPS_UTS_LOCAL_TIME_OFFSET { get { return 256 * 9 + 11; } }
        public static UInt32 GPS_UTS_LOCAL_TIME_SIZE { get { return 1; } }


        //*************************************************************
        //
        // G-sensor (Client)
        //
        //*************************************************************
        public static UInt32 G_SENSOR_CLICK_OFFSET { get { return 256 * 9 + 12; } }
        /// <summary>
        /// G-sensor click is 2316 and scale is 2317, right after the GPS bytes.
        /// </summary>
        public static UInt32 G_SENSOR_CLICK_SIZE { get { return 1; } }

        public static UInt32 G_SENSOR_SCALE_OFFSET { get { return 256 * 9 + 13; } }
        public static UInt32 G_SENSOR_SCALE_SIZE { get { return 1; } }



        //*************************************************************
        //
        // Buzzer (Client)
        //
        //*************************************************************
        public static UInt32 SET_BUZZER_EN_OFFSET { get; } = 256 * 9;
        /// <summary>
        /// Buzzer enable 2304, time 2305, frequency 2306 (two bytes up to 2308), pattern 2308, on
        /// time 2309 (two bytes), off time 2311. The Wi-Fi buzzer set repeats this layout shifted
        /// by 16, from 2320 to 2327.
        /// </summary>
        public static UInt32 SET_BUZZER_TIME_OFFSET { get; } = 256 * 9 + 1;
        public static UInt32 SET_BUZZER_FREQ_OFFSET { get; } = 256 * 9 + 2;
        public static UInt32 SET_BUZZER_PATTERN_OFFSET { get; } = 256 * 9 + 4;
        public static UInt32 SET_BUZZER_ON_TIME_OFFSET { get; } = 256 * 9 + 5;
        public static UInt32 SET_BUZZER_OFF_TIME_OFFSET { get; } = 256 * 9 + 7;

        public static UInt32 SET_WIFI_BUZZER_EN_OFFSET { get; } = 256 * 9 + 16;
        public static UInt32 SET_WIFI_BUZZER_TIME_OFFSET { get; } = 256 * 9 + 17;
        public static UInt32 SET_WIFI_BUZZER_FREQ_OFFSET { get; } = 256 * 9 + 18;
        public static UInt32 SET_WIFI_BUZZER_PATTERN_OFFSET { get; } = 256 * 9 + 20;
        public static UInt32 SET_WIFI_BUZZER_ON_TIME_OFFSET { get; } = 256 * 9 + 21;
        public static UInt32 SET_WIFI_BUZZER_OFF_TIME_OFFSET { get; } = 256 * 9 + 23;

        //*************************************************************
        //
        // Lorneren (Client)
        //
        //*************************************************************
        public static UInt32 LORNEREN_COLOR_OFFSET { get; } = 256 * 7;
        /// <summary>
        /// Lorneren color covers three bytes, 1792..1794, at the start of block 7.
        /// </summary>
        public static UInt32 LORNEREN_COLOR_SIZE { get; } = 3;

        //*************************************************************
        //
        // J2534 (Client)
        //
        //*************************************************************
        public static UInt32 J2534_ETHER_MAC_OFFSET { get; } = 256 * 8 + 48;
        /// <summary>
        /// J2534 Ethernet MAC covers 2096..2101, 48 bytes into block 8.
        /// </summary>
        public static UInt32 J2534_ETHER_MAC_SIZE { get; } = 6;



        
        //**********************************************************
        //
        // G-sensor measurement (Client)
        //
        //**********************************************************
        public static UInt32 G_SENSOR_WAKEUP_HPF_OFFSET { get; } = 256 * 14;
        /// <summary>
        /// Block 14 (3584): wakeup HPF 3584, wakeup HPF frequency 3585, measurement resolution
        /// 3600, measurement HPF 3601, measurement HPF frequency 3602, measurement frequency 3603.
        /// </summary>
        public static UInt32 G_SENSOR_WAKEUP_HPF_FREQUENCY_OFFSET { get; } = 256 * 14 + 1;
        public static UInt32 G_SENSOR_MEASUREMENT_RESOLUTION_OFFSET { get; } = 256 * 14 + 16;
        public static UInt32 G_SENSOR_MEASUREMENT_HPF_OFFSET { get; } = 256 * 14 + 17;
        public static UInt32 G_SENSOR_MEASUREMENT_HPF_FREQUENCY_OFFSET { get; } = 256 * 14 + 18;
        public static UInt32 G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET { get; } = 256 * 14 + 19;

        public enum G_SENSOR_WAKEUP_HPF_FREQUENCY_LEVEL
        {
            /// <summary>
            /// Codes run 0..3 from MAX to Low; the measurement HPF frequency enum uses the same
            /// scale.
            /// </summary>
            MAX = 0,
            High = 1,
            Middle = 2,
            Low = 3
        };
        public enum G_SENSOR_MEASUREMENT_RESOLUTION_LEVEL
        {
            normal = 0,
            High = 1,
            Low = 2
        };
        public enum G_SENSOR_MEASUREMENT_HPF_FREQUENCY_LEVEL
        {
            MAX = 0,
            High = 1,
            Middle = 2,
            Low = 3
        };
        public enum G_SENSOR_MEASUREMENT_FREQUENCY_LEVEL
        {
            /// <summary>
            /// Codes run 0x01..0x07 and then jump to 0x09; no member has 0x08.
            /// </summary>
            FREQUENCY_1Hz = 0x01,
            FREQUENCY_10Hz = 0x02,
            FREQUENCY_25Hz = 0x03,
            FREQUENCY_50Hz = 0x04,
            FREQUENCY_100Hz = 0x05,
            FREQUENCY_200Hz = 0x06,
            FREQUENCY_400Hz = 0x07,
            FREQUENCY_1kHN5kL = 0x09,
        };
        /// <summary>
        /// Several defaults match enum codes: wakeup HPF frequency 3 and measurement HPF frequency
        /// 3 are Low, resolution 1 is High, and measurement frequency 7 is FREQUENCY_400Hz. The
        /// value 95 has no matching offset in this table.
        /// </summary>
        public static byte G_SENSOR_SENSITIVE_DEFAULT_NOFIND { get { return 95; } }
        public static byte G_SENSOR_WAKEUP_HPF_DEFAULT_NOFIND { get { return 1; } }
        public static byte G_SENSOR_WAKEUP_HPF_FREQUENCY_DEFAULT_NOFIND { get { return 3; } }
        public static byte G_SENSOR_MEASUREMENT_RESOLUTION_DEFAULT_NOFIND { get { return 1; } }
        public static byte G_SENSOR_MEASUREMENT_HPF_DEFAULT_NOFIND { get { return 0; } }
        public static byte G_SENSOR_MEASUREMENT_HPF_FREQUENCY_DEFAULT_NOFIND { get { return 3; } }
        public static byte G_SENSOR_MEASUREMENT_FREQUENCY_DEFAULT_NOFIND { get { return 7; } }
    }
}
