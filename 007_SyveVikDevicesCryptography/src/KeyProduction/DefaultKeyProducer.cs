/*
 * Derives a 20-byte key by SHA-1 hashing the ASCII form of the elements joined with '/'; for
 * example ("a", "b") hashes "a/b".
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace SyveVik.Devices.Cryptography.KeyProduction
{
	public class DefaultKeyProducer : IKeyProducer
	{
		private readonly object _hashLock = new object();
		private readonly Lazy<SHA1> _sha1 = new Lazy<SHA1>(() => SHA1.Create());

		public byte[] CreateKey(params string[] elements)
		{
			var str = new StringBuilder();
			foreach (var element in elements)
			{
				str.Append(element);
				str.Append('/');
			}
			// With no elements, Remove(-1, 1) throws ArgumentOutOfRangeException.
			str.Remove(str.Length - 1, 1);

			SHA1 sha = _sha1.Value;
			byte[] hashed = null;
			// The one SHA1 instance is shared, so hashing is serialised.
			lock (_hashLock)
			{
				hashed = sha.ComputeHash(Encoding.ASCII.GetBytes(str.ToString()));
			}
			return hashed;
		}
	}
}
