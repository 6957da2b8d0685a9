/*
 * JSON envelope whose Data holds the text EncryptedJsonHandler encrypted.
 */
namespace Common.Serialization
{
	public class EncryptedJsonData
	{
		[PropertyAttribute("data")]
		public string Data { get; set; }
	}
}
