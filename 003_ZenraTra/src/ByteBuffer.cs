using System;
using System.Net.Sockets;
using System.Collections.Generic;

internal class ByteBuffer
{
	private byte[] buffer;

	private int length;

	private int readPosition;

	private byte[] trimmed;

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
		trimmed = new byte[length];
		Array.Copy(buffer, 0, trimmed, 0, length);
		return trimmed;
	}

	public void Reset()
	{
		buffer.Initialize();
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

	public void WriteUInt16(ushort value)
	{
		buffer[length++] = (byte)((value & 0xFF00) >> 8 & 0xFF);
		buffer[length++] = (byte)(value & 0xFF & 0xFF);
	}

	public void WriteUInt32(uint value)
	{
		buffer[length++] = (byte)((value & 0xFF000000u) >> 24 & 0xFF);
		buffer[length++] = (byte)((value & 0xFF0000u) >> 16 & 0xFF);
		buffer[length++] = (byte)((value & 0xFF00u) >> 8 & 0xFF);
		buffer[length++] = (byte)(value & 0xFFu & 0xFF);
	}

	public void WriteInt64(long value)
	{
		buffer[length++] = (byte)((value & 0xFF000000L) >> 24 & 0xFF);
		buffer[length++] = (byte)((value & 0xFF0000L) >> 16 & 0xFF);
		buffer[length++] = (byte)((value & 0xFF00L) >> 8 & 0xFF);
		buffer[length++] = (byte)(value & 0xFFL & 0xFF);
	}

	public byte ReadByte()
	{
		return buffer[readPosition++];
	}

	public ushort ReadUInt16()
	{
		if (readPosition + 1 >= length)
		{
			return 0;
		}
		ushort result = (ushort)((uint)(buffer[readPosition] << 8) | (uint)buffer[readPosition + 1]);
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

	public byte[] GetBuffer()
	{
		return buffer;
	}

	public bool Validate(int offset, int count)
	{
		return true;
	}
}
