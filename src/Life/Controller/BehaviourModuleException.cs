namespace Life.Controller
{
	using System;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	/// <summary>
	/// 桔諒械和嗽院勧。
	/// </summary>
	[Serializable]
	public sealed class BehaviourModuleException : Exception
	{
		/// <summary>
		/// 件敬尖勅。
		/// </summary>
		/// <param name="a">謹燕。</param>
		public BehaviourModuleException(string a) : base(a)
		{
		}

		/// <summary>
		/// 件敬尖勅。
		/// </summary>
		/// <param name="a">謹燕。</param>
		/// <param name="b">堋因嗽院。</param>
		public BehaviourModuleException(string a, Exception b) : base(a, b)
		{
		}

		/// <summary>
		/// 件敬尖勅。
		/// </summary>
		/// <param name="a">蝕羅弖報。</param>
		/// <param name="b">陳勣亟創消。</param>
		private BehaviourModuleException(SerializationInfo a, StreamingContext b) : base(a, b)
		{
		}
	}
}
