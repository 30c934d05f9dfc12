/*
 * Names the byte order: little-endian is 0 and big-endian is 1.
 */
namespace ni.utils.conversions
{
    public enum Endianness
    {
        LittleEndian = 0,
        BigEndian = 1,
    }
}
