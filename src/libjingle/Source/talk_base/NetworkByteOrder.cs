namespace libjingle.Source.talk_base
{
    public enum NetworkByteOrder
    {
        /// <summary>
        /// Network order is big-endian, so 0x0102 is sent as the bytes 01 then 02.
        /// </summary>
        ORDER_NETWORK = 0,    // Conversion to/from network order (big-endian).
        ORDER_HOST,           // Conversion to/from host order (platform-dependent).
    }
}
