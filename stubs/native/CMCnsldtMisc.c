/*
 * Stand-in for CMCnsldtMisc.dll (the VTS device's native body transform), whose algorithm is not
 * in the tree. CMCnsldtCrypt(buf, len) transforms buf in place; applying it twice restores the
 * data, which is how the program uses it both ways (probe reply bodies, firmware request body).
 * Here: each byte is XORed with a key stream that depends only on its position.
 * stubs/vts-device/ uses the same transform on its side.
 */

int CMCnsldtCrypt(unsigned char *buf, int len)
{
	unsigned int k = 0x5A;
	int i;

	for (i = 0; i < len; i++)
	{
		k = (k * 73 + 41) & 0xFF;
		buf[i] ^= (unsigned char)k;
	}
	return len;
}
