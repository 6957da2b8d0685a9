namespace Life.Controller
{
	using System;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	/// <summary>
	/// NPC械和嗽院勧。
	/// </summary>
	[Serializable]
	public sealed class CharacterModuleException : Exception
	{
		/// <summary>
		/// 扮寂週短。
		/// </summary>
		/// <param name="a">失燕。</param>
		public CharacterModuleException(string a) : base(a)
		{
		}

		/// <summary>
		/// 扮寂週短。
		/// </summary>
		/// <param name="a">失燕。</param>
		/// <param name="b">堋因嗽院。</param>
		public CharacterModuleException(string a, Exception b) : base(a, b)
		{
		}

		/// <summary>
		/// 扮寂週短。
		/// </summary>
		/// <param name="a">蝕羅弖報。</param>
		/// <param name="b">陳勣亟創消。</param>
		private CharacterModuleException(SerializationInfo a, StreamingContext b) : base(a, b)
		{
		}
	}
}
