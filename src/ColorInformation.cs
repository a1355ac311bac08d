/*
 * Holds a named, labelled colour whose R, G and B default to 255; RGB builds a new three-byte
 * array on each read.
 */
using System;

namespace MineRel
{
	public class ColorInformation
	{
        public String Name { get; set; }
        public String Label { get; set; }
        public byte R { get; set; } = 255;
        public byte G { get; set; } = 255;
        public byte B { get; set; } = 255;
        public byte[] RGB
        {
            get { return new byte[] { R, G, B }; }
        }

        public ColorInformation()
        {

        }
    }
}
