/*
 * Wraps JsonHandler so that values of types without UnencryptedAttribute are written as JSON,
 * encrypted with keyId and then wrapped in an EncryptedJsonData object. Types marked with the
 * attribute pass through as plain JSON. Deserialize undoes the same steps in reverse order, so
 * both sides must use the same T and the same keyId.
 */
namespace Common.Serialization
{
	using System;
	using System.Reflection;
	using Common.Cryptography;

	public class EncryptedJsonHandler
	{
		private readonly string keyId;
		private readonly Encryption encryption;
		private readonly JsonHandler jsonHandler;

		public EncryptedJsonHandler(JsonHandler jsonHandler, Encryption encryption)
			:
			this(jsonHandler, encryption, null)
		{
		}

		public EncryptedJsonHandler(JsonHandler jsonHandler, Encryption encryption, string keyId)
		{
			this.jsonHandler = jsonHandler;
			this.encryption = encryption;
			this.keyId = keyId;
		}

		public string Serialize<T>(T objectToSerialize)
		{
			var jsonString = jsonHandler.Serialize(objectToSerialize);

			// The attribute check uses the static type T, not the runtime type of the value passed
			// in.
			if (!Attribute.IsDefined(typeof(T), typeof(UnencryptedAttribute)))
			{
				jsonString = encryption.Encrypt(jsonString, keyId);

				return jsonHandler.Serialize(new EncryptedJsonData
				{
					Data = jsonString
				});
			}

			return jsonString;
		}

		public T Deserialize<T>(string jsonString)
		{
			if (!Attribute.IsDefined(typeof(T), typeof(UnencryptedAttribute)))
			{
				var resultEncrypted = jsonHandler.Deserialize<EncryptedJsonData>(jsonString);
				jsonString = encryption.Decrypt(resultEncrypted.Data, keyId);
			}

			return jsonHandler.Deserialize<T>(jsonString);
		}
	}
}
