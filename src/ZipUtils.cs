/*
 * Unpacking of downloaded data. Decompress reads gzip. DecompressFast reads the loader's own fast
 * format, the FAST_MAGIC marker followed by raw deflate data, and hands any other data back
 * unchanged, so data it has already unpacked (such as a cached GameBase.dll.gz) passes through.
 */
using System.IO;
using System.IO.Compression;

public static class ZipUtils
{
	public static readonly byte[] FAST_MAGIC = { (byte)'Z', (byte)'F', (byte)'S', (byte)'T' };

	public static byte[] Decompress(byte[] data)
	{
		using (MemoryStream ms = new MemoryStream(data))
		using (GZipStream zs = new GZipStream(ms, CompressionMode.Decompress))
		{
			return ReadAll(zs);
		}
	}

	public static byte[] DecompressFast(byte[] data)
	{
		if (!IsFast(data))
		{
			return data;
		}
		int n = FAST_MAGIC.Length;
		using (MemoryStream ms = new MemoryStream(data, n, data.Length - n))
		using (DeflateStream zs = new DeflateStream(ms, CompressionMode.Decompress))
		{
			return ReadAll(zs);
		}
	}

	static bool IsFast(byte[] data)
	{
		if (data == null || data.Length < FAST_MAGIC.Length)
		{
			return false;
		}
		for (int i = 0; i < FAST_MAGIC.Length; i++)
		{
			if (data[i] != FAST_MAGIC[i])
			{
				return false;
			}
		}
		return true;
	}

	static byte[] ReadAll(Stream s)
	{
		using (MemoryStream outs = new MemoryStream())
		{
			s.CopyTo(outs);
			return outs.ToArray();
		}
	}
}
