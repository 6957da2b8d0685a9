namespace Life.Controller
{
	using System;
	using System.Collections.Generic;
	using Common.Mvc;
	using Life.Model;

	/// <summary>
	/// NPC題弼斌知。
	/// </summary>
	public sealed class CharacterCreateSingleNotification : CustomControllerNotification<CharacterCreateSingleNotification>
	{
		/// <summary>
		/// NPC協抄。
		/// </summary>
		public CharacterDefinition Definition;

		/// <summary>
		/// 屏唹。
		/// </summary>
		public object Owner;

		/// <summary>
		/// 指吶器。
		/// </summary>
		public Action<CharacterItem> Callback;
	}

	/// <summary>
	/// NPC題弼斌知。
	/// </summary>
	public sealed class CharacterCreateListNotification : CustomControllerNotification<CharacterCreateListNotification>
	{
		/// <summary>
		/// NPC協抄和。
		/// </summary>
		public IEnumerable<CharacterDefinition> Definitions;

		/// <summary>
		/// 屏唹。
		/// </summary>
		public object Owner;

		/// <summary>
		/// 指吶器。
		/// </summary>
		public Action<ICollection<CharacterItem>> Callback;
	}
}
