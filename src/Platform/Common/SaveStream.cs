using System.IO;

/**
 * Common interface for writing to a file.
 * Calculates CRC32 and encrypts in the process.
 */
public class SaveStream : Stream
{
	/**
	 * Streaming producer for CRC32.
	 *
	 * @see http://en.wikipedia.org/wiki/Cyclic_redundancy_check
	 * @see http://www.zlib.net
	 */
	public class Crc32
	{
		/**
		 * Default CRC32 seed.
		 */
		public const uint DefaultSeed = 0xFFFFFFFF;
		
		// internal checksum table
		private static uint[] _table;
		
		// internal checksum value
		private uint _value;
		
		// static constructor, where the checksum table is calculated
		static Crc32()
		{
			// Builds the reflected lookup table. Entry i is i shifted right over 8 rounds, XORing
			// the polynomial in whenever the low bit is 1.
			uint seed = 0xEDB88320;
			
			_table = new uint[256];
			uint val = 0;
			
			for(uint i = 0; i < _table.Length; i++)
			{
				val = i;
				
				for(int j = 8; j > 0; j--)
				{
					if((val & 1) == 1)
					{
						val = (val >> 1) ^ seed;
					}
					else
					{
						val >>= 1;
					}
				}
				
				_table[i] = val;
			}
		}
		
		// constructor
		public Crc32()
		{
		}
		
		/**
		 * Gets the checksum value.
		 */
		public uint Value
		{
			get
			{
				return _value;
			}
		}
		
		/**
		 * Samples the crc form bytes.
		 *
		 * @param buffer buffer to sample data from
		 * @param offset buffer offset
		 * @param count sample size, in bytes
		 */
		public void Add(byte[] buffer, int offset, int count)
		{
			// The seed is applied and removed on every call, so chunked input gives the same value
			// as one call. Example: Add(a) then Add(b) equals Add(a+b).
			_value = _value ^ DefaultSeed;
			
			// A count of zero leaves the value unchanged.
			while(--count >= 0)
			{
				_value = _table[(_value ^ buffer[offset++]) & 0xFF] ^ (_value >> 8);
			}
			
			_value = _value ^ DefaultSeed;
		}
	}
	
	/**
	 * Fast stream cipher implementation.
	 */
	public class Rc4
	{
		// internal state
		private byte[] _S;
		private int _x;
		private int _y;
		
		/**
		 * Creates a new RC4 instance.
		 *
		 * @param key key to use on cipher
		 */
		public Rc4(byte[] key)
		{
			SetKey(key);
		}
		
		/**
		 * Sets the encryption key.
		 *
		 * @param key key to use on cipher
		 */
		public void SetKey(byte[] key)
		{
			// An empty key makes j % keyLength throw DivideByZeroException. Bytes past the 256th
			// in a key are never used.
			int keyLength = key.Length;
			
			if(_S == null)
			{
				_S = new byte[256];
			}
			
			for(int i = 0; i < 256; i++)
			{
				_S[i] = (byte) i;
			}
			
			int j = 0;
			int k = 0;
			
			for(; j < 256; j++)
			{
				k = (k + key[j % keyLength] + _S[j]) & 0xFF;
				byte temp = _S[j];
				_S[j] = _S[k];
				_S[k] = temp;
			}
			
			Reset();
		}
		
		/**
		 * Resets the cipher.
		 */
		public void Reset()
		{
			_x = 0;
			_y = 0;
		}
		
		// gets the next byte to XOR
		private byte GetNextMask()
		{
			_x = (_x + 1) & 0xFF;
			_y = (_y + _S[_x]) & 0xFF;
			byte temp = _S[_x];
			_S[_x] = _S[_y];
			_S[_y] = temp;
			return _S[(_S[_x] + _S[_y]) & 0xFF];
		}
		
		/**
		 * Performs encryption/decryption on a buffer.
		 *
		 * @param buffer buffer to process
		 * @param offset buffer offset
		 * @param count buffer length
		 */
		public void ProcessInPlace(byte[] buffer, int offset, int count)
		{
			while(--count >= 0)
			{
				// The same call encrypts and decrypts, but the state advances per byte. Reader and
				// writer each need their own instance, starting at the same byte.
				buffer[offset++] ^= GetNextMask();
			}
		}
	}
	
	// internal stream to be decorated
	private Stream _decoratedStream;
	
	// CRC32 to be calculated
	private Crc32 _crc32;
	
	// RC4 to be encrypted
	private Rc4 _rc4;
	
	/**
	 * Constructor that just decorates the stream, without encryption.
	 *
	 * @param decoratedStream stream to be decorated
	 */
	public SaveStream(Stream decoratedStream)
	{
		_decoratedStream = decoratedStream;
		_crc32 = new Crc32();
	}
	
	/**
	 * Constructor for creating the encrypted file.
	 *
	 * @param decoratedStream stream to be decorated
	 * @param key cipher key to use
	 */
	public SaveStream(Stream decoratedStream, byte[] key)
	{
		_decoratedStream = decoratedStream;
		_crc32 = new Crc32();
		
		if(key != null)
		{
			_rc4 = new Rc4(key);
		}
	}
	
	/**
	 * Gets the stream CRC calculated so far.
	 */
	public uint Crc
	{
		get
		{
			return _crc32.Value;
		}
	}
	
	/**
	 * Whether the stream can read.
	 */
	public override bool CanRead
	{
		get
		{
			return _decoratedStream.CanRead;
		}
	}
	
	/**
	 * Whether the stream can seek.
	 */
	public override bool CanSeek
	{
		get
		{
			return _decoratedStream.CanSeek;
		}
	}
	
	/**
	 * Whether the stream can write.
	 */
	public override bool CanWrite
	{
		get
		{
			return _decoratedStream.CanWrite;
		}
	}
	
	/**
	 * Gets the stream length, in bytes.
	 */
	public override long Length
	{
		get
		{
			return _decoratedStream.Length;
		}
	}
	
	/**
	 * Gets the current position.
	 */
	public override long Position
	{
		get
		{
			return _decoratedStream.Position;
		}
		set
		{
			_decoratedStream.Position = value;
		}
	}
	
	// gets the 'plain' CRC of a stream
	public static uint GetCrc(Stream stream)
	{
		// Reads from the current position to the end, stopping at the first short read, then
		// restores the position. The stream must be seekable.
		long position = stream.Position;
		byte[] data = new byte[512];
		Crc32 crc = new Crc32();
		
		int read = 0;
		
		do
		{
			read = stream.Read(data, 0, data.Length);
			crc.Add(data, 0, read);
		}
		while(read == data.Length);
		
		stream.Position = position;
		return crc.Value;
	}
	
	public static uint GetCrc(string str)
	{
		if(string.IsNullOrEmpty(str))
		{
			return 0;
		}

		// Non-ASCII characters are encoded as '?' before hashing. Null or empty input returns 0
		// rather than a checksum.
		byte[] data = System.Text.Encoding.ASCII.GetBytes(str);
		
		MemoryStream asciiStream = new MemoryStream(data);
		
		return GetCrc(asciiStream);
	}
	
	/**
	 * Reads from this stream.
	 *
	 * @note if encrypted, read data is decrypted.
	 */
	public override int Read(byte[] buffer, int offset, int count)
	{
		// The CRC is taken before decryption, just as Write takes it after encryption. Crc
		// therefore always describes the bytes in the decorated stream.
		int read = _decoratedStream.Read(buffer, offset, count);
		_crc32.Add(buffer, offset, read);
		
		if(_rc4 != null)
		{
			_rc4.ProcessInPlace(buffer, offset, read);
		}
		
		return read;
	}
	
	/**
	 * Writes to this stream.
	 *
	 * @note if encrypted, write data is encrypted.
	 */
	public override void Write(byte[] buffer, int offset, int count)
	{
		// Encrypts the caller's buffer in place, so it holds ciphertext after this call.
		if(_rc4 != null)
		{
			_rc4.ProcessInPlace(buffer, offset, count);
		}
		
		_crc32.Add(buffer, offset, count);
		_decoratedStream.Write(buffer, offset, count);
	}
	
	/**
	 * Seeks for a new position.
	 */
	public override long Seek(long offset, SeekOrigin origin)
	{
		return _decoratedStream.Seek(offset, origin);
	}
	
	/**
	 * Sets the stream length.
	 */
	public override void SetLength(long value)
	{
		_decoratedStream.SetLength(value);
	}
	
	/**
	 * Flushes the stream.
	 */
	public override void Flush()
	{
		_decoratedStream.Flush();
	}
	
	/**
	 * Called when disposing the stream.
	 */
	protected override void Dispose(bool disposing)
	{
		// Only the base is disposed, so the decorated stream stays open, which SaveDocument needs
		// to seek back into it.
		base.Dispose(disposing);
	}
}
