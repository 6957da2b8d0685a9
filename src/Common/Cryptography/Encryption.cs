namespace Common.Cryptography
{
	/// <summary>
	/// Turns text into cipher text and back with the key named by keyId.
	/// </summary>
	public abstract class Encryption
	{
		public abstract string Encrypt(string data, string keyId);

		public abstract string Decrypt(string data, string keyId);
	}
}
