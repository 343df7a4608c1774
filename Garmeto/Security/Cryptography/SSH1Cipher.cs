namespace Garmeto.Security.Cryptography
{
	using System;

	/// <summary>
	/// SSH1 Encryption algorithm implementation base class.
	/// </summary>
	abstract class SSH1Cipher
	{
		/// <summary>
		/// Specifies the name of this cipher.
		/// </summary>
		public string Name;

		/// <summary>
		/// Sets the symmetric key.
		/// </summary>
		/// <param name="key">The symmetric key.</param>
		public abstract void SetKey( byte[] key );

		/// <summary>
		/// Encrypts the specified clear text byte array, placing the result in the cipher text byte array.
		/// </summary>
		/// <param name="clearText">The clear text.</param>
		/// <param name="cipherText">The destination for the cipher text.</param>
		public abstract void Encrypt( byte[] clearText, byte[] cipherText );

		/// <summary>
		/// Decrypts the specified cipher text byte array, placing the result in the clear test byte array.
		/// </summary>
		/// <param name="clearText">The destination for the clear text.</param>
		/// <param name="cipherText">The cipher text.</param>
		public abstract void Decrypt( byte[] clearText, byte[] cipherText );
	
		/// <summary>
		/// Initializes a new instance of the <see cref="SSH1Cipher"/> class.
		/// </summary>
		/// <param name="Key">The key.</param>
		public SSH1Cipher( byte[] Key )
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SSH1Cipher"/> class.
		/// </summary>
		public SSH1Cipher()
		{
		}
		
		/// <summary>
		/// Converts four bytes into an int.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <param name="offset">The offset.</param>
		/// <returns>The int.</returns>
		protected static int ToInt( byte[] buffer, int offset )
		{
			// Reads four bytes as a big-endian integer. For example, 01 02 03 04 gives 0x01020304.
			// A first byte of 0x80 or more wraps to a negative int. Requires offset+3 to be within
			// the buffer.
			return ( buffer[offset] << 24 ) +
				( buffer[offset + 1] << 16 ) +
				( buffer[offset + 2] << 8 ) +
				buffer[offset + 3];
		}
		
		/// <summary>
		/// Converts an arrary of 8 bytes into an array of two ints.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		/// <param name="offset">The offset.</param>
		/// <returns>The array of ints.</returns>
		protected static int[] ToInts( byte[] buffer, int offset )
		{
			// Splits an 8-byte block into two big-endian words, which is the form block ciphers
			// work on.
			int[] tmp = new int[2];

			tmp[0] = ToInt( buffer, offset );
			tmp[1] = ToInt( buffer, offset + 4 );
			
			return tmp;
		}
		
		/// <summary>
		/// Converts an int into an array of 4 bytes.
		/// </summary>
		/// <param name="value">The int.</param>
		/// <returns>The array of bytes.</returns>
		protected static byte[] ToByte( int value )
		{
			byte[] tmp = new byte[4];

			// The mask constant is unsigned, so the operation runs in 64 bits and the shift brings
			// the top byte down without sign extension. For example, -1 gives FF FF FF FF.
			tmp[0] = (byte)((value & 0xff000000) >> 24);
			tmp[1] = (byte)((value & 0x00ff0000) >> 16);
			tmp[2] = (byte)((value & 0x0000ff00) >> 8);
			tmp[3] = (byte)(value & 0x000000ff);
			
			return tmp;
		}
		
		/// <summary>
		/// Converts an array of two ints into an array of 8 bytes.
		/// </summary>
		/// <param name="values">The array of ints.</param>
		/// <returns>The array of bytes.</returns>
		protected static byte[] ToBytes( int[] values )
		{
			byte[] tmp = new byte[8];

			// Inverse of ToInts: word 0 fills bytes 0 to 3 and word 1 fills bytes 4 to 7, both
			// big-endian. Only values[0] and values[1] are used.
			SSH1Cipher.ToByte( 
				values[0] ).CopyTo( 
				tmp, 0 );
			SSH1Cipher.ToByte( 
				values[1] ).CopyTo( 
				tmp, 4 );

			return tmp;
		}

		/// <summary>
		/// Copies a specifed number of bytes from one array to another
		/// </summary>
		/// <param name="src">The source byte array.</param>
		/// <param name="srcOff">The source offset.</param>
		/// <param name="dst">The destination byte array.</param>
		/// <param name="dstOff">The destination offset.</param>
		/// <param name="len">The number of bytes to copy.</param>
		public static void copyBlock( byte[] src, int srcOff, byte[] dst, int dstOff, int len )
		{
			// Copies forward byte by byte, so an overlapping copy within one array with dstOff
			// greater than srcOff repeats the source bytes. No bounds are checked beyond the
			// array's own exceptions.
			for(int i=0; i<len; i++)
				dst[dstOff + i] = src[srcOff + i];
		}

		/// <summary>
		/// Performs an xor of two arrays.
		/// </summary>
		/// <param name="a">The first array.</param>
		/// <param name="aOff">The first array offset.</param>
		/// <param name="b">The second array.</param>
		/// <param name="bOff">The second array offset.</param>
		/// <param name="dst">The destination array of the xor result.</param>
		/// <param name="dstOff">The destination offset.</param>
		/// <param name="len">The number of bytes in each array.</param>
		public static void xorBlock( byte[] a, int aOff, byte[] b, int bOff, byte[] dst, int dstOff, int len )
		{
			// dst may be the same array as a or b at the same offset, which allows XOR in place,
			// for example for CBC chaining. A len of 0 does nothing.
			for(int i=0; i<len; i++)
				dst[dstOff + i] = (byte)(a[aOff + i] ^ b[bOff + i]);
		}
	}
}
