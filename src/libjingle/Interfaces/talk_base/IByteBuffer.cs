/*
 * Contract for a byte buffer: each read fills a ref argument and returns a bool for success, while
 * writes, Resize and Shift return nothing.
 */
namespace libjingle.Interfaces.talk_base
{
	public interface IByteBuffer
	{
		bool ReadUInt8(ref byte val);
		bool ReadUInt16(ref ushort val);
		bool ReadUInt32(ref uint val);
		bool ReadString(ref string val, uint len);
		bool ReadBytes(byte[] val, uint len);

		void WriteUInt8(byte val);
		void WriteUInt16(ushort val);
		void WriteUInt32(uint val);
		void WriteString(ref string val);
		void WriteBytes(byte[] val, uint len);

		void Resize(uint size);
		void Shift(uint size);
	}
}
