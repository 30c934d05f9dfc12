/*
 * Declares two serialization contracts: one reads and writes itself through a JsonSerializer, and
 * the other turns itself to and from a string.
 */
namespace ni.serialization
{
    //=========================================
    //				ISerializable
    //=========================================
    public interface ISerializable
    {
        void serialize(JsonSerializer serializer);
        void unSerialize(JsonSerializer serializer);
    }

    public interface ISerializer
    {
        string serialize();
        void unSerialize(string text);
    }
}
