using System;
using System.Text;

namespace ElnoVio.Security
{
    /// <summary>
    /// CRC-32 (Cyclical Redundancy Checksum) calculator using the reflected polynomial EDB88320.
    /// </summary>
    public class Crc32
    {

        /// <summary>
        /// One entry per byte value, so ComputeChecksum consumes a whole byte per step instead of
        /// eight single-bit steps.
        /// </summary>
        private uint[] table;

        /// <summary>
        /// Creates a Crc32 instance and builds its lookup table.
        /// </summary>
        public Crc32()
        {
            // setup config
            uint poly = 0xedb88320;
            table = new uint[256];
            uint temp = 0;
            for ( uint i = 0; i < table.Length; ++i )
            {

                temp = i;
                // One shift per bit of the byte. When the low bit is set, the polynomial is folded
                // in as that bit drops out.
                for ( int j = 8; j > 0; j-- )
                {

                    if ( ( temp & 1 ) == 1 )
                    {
                        temp = ( temp >> 1 ) ^ poly;
                    }
                    else
                    {
                        temp >>= 1;
                    }
                }
                table[i] = temp;
            }
        }

        /// <summary>
        /// Calculates the checksum of the specified bytes.
        /// </summary>
        /// <param name="bytes">The bytes you would like to generate a checksum value for.</param>
        /// <returns>The checksum of the specified bytes.</returns>
        public uint ComputeChecksum( byte[] bytes )
        {
            // Because the CRC starts at all ones and is inverted at the end, an empty array
            // returns 0.
            uint crc = 0xffffffff;
            for ( int i = 0; i < bytes.Length; ++i )
            {

                // The low byte of the running CRC, XORed with the input byte, selects the table
                // entry.
                byte index = ( byte )( ( ( crc ) & 0xff ) ^ bytes[i] );
                crc = ( crc >> 8 ) ^ table[index];
            }
            return ~crc;
        }

        /// <summary>
        /// Calculates the checksum of the specified bytes.
        /// </summary>
        /// <param name="bytes">The bytes you would like to generate a checksum value for.</param>
        /// <returns>The checksum of the specified bytes in a byte array.</returns>
        public byte[] ComputeChecksumBytes( byte[] bytes )
        {
            // BitConverter uses the machine's byte order, so the byte order of the result depends
            // on the platform.
            return BitConverter.GetBytes( ComputeChecksum( bytes ) );
        }

    }

}
