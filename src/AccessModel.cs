/*
 * Plain data holder for one network entry's fields; Mac starts as a six-element array.
 */
using System;
namespace MineRel
{
    public class AccessModel
    {
        public AccessModel()
        {
        }
        public String Ssid;
        public int Channel;
        public int SecurityMode;
        public int RssiValue;
        public int NetworkType;
        public int[] Mac = new int[6];
    }
}
