/*
 * A fixed-size byte buffer with separate write and read cursors: writes append at the end of the
 * valid data, and reads consume from readPosition. Multi-byte integers are written and read
 * big-endian. Reads return 0 or an empty array, without moving the cursor, when too few unread
 * bytes remain. Reset swaps in a new backing array, and the socket code relies on this to collect
 * received bytes between packets.
 */
using System;

internal class ByteBuffer
{
	/// <summary>
	/// Holds 1,048,576 bytes and never grows, so writes past its end throw instead of expanding it.
	/// </summary>
	private byte[] buffer;

	/// <summary>
	/// Counts the valid bytes and doubles as the index of the next write.
	/// </summary>
	private int length;

	/// <summary>
	/// Index of the next read; writes never move it, and only Reset or SetReadPosition rewinds it.
	/// </summary>
	private int readPosition;

	public ByteBuffer()
	{
		buffer = new byte[1048576];
		Reset();
	}

	public ByteBuffer(byte[] data)
	{
		buffer = new byte[1048576];
		Reset();
		WriteBytes(data);
	}

	public int GetDataLength()
	{
		return length;
	}

	public int GetReadPosition()
	{
		return readPosition;
	}

	public void SetReadPosition(int position)
	{
		readPosition = position;
	}

	public byte[] ToTrimmedArray()
	{
		byte[] trimmed = new byte[length];
		Array.Copy(buffer, 0, trimmed, 0, length);
		return trimmed;
	}

	/// <summary>
	/// Allocates a new array rather than clearing the old one, so an array got earlier from
	/// GetBuffer keeps its contents.
	/// </summary>
	public void Reset()
	{
		buffer = new byte[1048576];
		length = 0;
		readPosition = 0;
	}

	public void WriteByte(byte value)
	{
		buffer[length++] = value;
	}

	public void WriteBytes(byte[] data)
	{
		data.CopyTo(buffer, length);
		length += data.Length;
	}

	/// <summary>
	/// Stored big-endian: 0x1234 becomes the bytes 0x12, 0x34.
	/// </summary>
	public void WriteUInt16(ushort value)
	{
		buffer[length++] = (byte)(value >> 8);
		buffer[length++] = (byte)value;
	}

	public void WriteUInt32(uint value)
	{
		buffer[length++] = (byte)(value >> 24);
		buffer[length++] = (byte)(value >> 16);
		buffer[length++] = (byte)(value >> 8);
		buffer[length++] = (byte)value;
	}

	/// <summary>
	/// Writes only the low 32 bits, big-endian, to match ReadInt64's 4-byte read; 0x1_0000_0002 is
	/// stored as 00 00 00 02.
	/// </summary>
	public void WriteInt64(long value)
	{
		buffer[length++] = (byte)(value >> 24);
		buffer[length++] = (byte)(value >> 16);
		buffer[length++] = (byte)(value >> 8);
		buffer[length++] = (byte)value;
	}

	public byte ReadByte()
	{
		return buffer[readPosition++];
	}

	public ushort ReadUInt16()
	{
		// Fewer than two unread bytes gives 0 and leaves readPosition unchanged.
		if (readPosition + 1 >= length)
		{
			return 0;
		}
		ushort result = (ushort)((buffer[readPosition] << 8) | buffer[readPosition + 1]);
		readPosition += 2;
		return result;
	}

	public uint ReadUInt32()
	{
		if (readPosition + 3 >= length)
		{
			return 0u;
		}
		int result = (buffer[readPosition] << 24) | (buffer[readPosition + 1] << 16) | (buffer[readPosition + 2] << 8) | buffer[readPosition + 3];
		readPosition += 4;
		return (uint)result;
	}

	public long ReadInt64()
	{
		if (readPosition + 3 >= length)
		{
			return 0L;
		}
		// The shifts run in int, so a leading byte of 0x80 or more gives a negative long.
		long result = (buffer[readPosition] << 24) | (buffer[readPosition + 1] << 16) | (buffer[readPosition + 2] << 8) | buffer[readPosition + 3];
		readPosition += 4;
		return result;
	}

	public byte[] ReadBytes(int count)
	{
		if (readPosition + count > length)
		{
			return new byte[0];
		}
		byte[] array = new byte[count];
		Array.Copy(buffer, readPosition, array, 0, count);
		readPosition += count;
		return array;
	}

	public byte PeekByte(int index)
	{
		if (index >= length)
		{
			return 0;
		}
		return buffer[index];
	}

	/// <summary>
	/// Returns the live array; only the first GetDataLength bytes are valid data.
	/// </summary>
	public byte[] GetBuffer()
	{
		return buffer;
	}

	public bool Validate(int offset, int count)
	{
		return true;
	}
}
