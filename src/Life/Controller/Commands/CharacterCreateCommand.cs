/*
 * Creates characters through the character module from either a single definition or a list of
 * them, then hands the result to the notification's callback when one is set. Notifications of
 * other types are ignored. Any failure, including one thrown inside a callback, is rethrown as a
 * CharacterModuleException carrying the inner message.
 */
namespace Life.Controller.Commands
{
	using System;
	using System.Collections.Generic;
	using Common.Mvc;
	using Life.Controller;
	using Life.Controller.Module;
	using Life.Model;

	/// <summary>
	/// NPC題弼命令。
	/// </summary>
	internal sealed class CharacterCreateCommand : SimpleCommand
	{
		/// <summary>
		/// NPC械。
		/// </summary>
		private readonly CharacterModule module;

		/// <summary>
		/// 初始化一個NPC題弼命令。
		/// </summary>
		/// <param name="b">NPC械。</param>
		public CharacterCreateCommand(CharacterModule b)
		{
			this.module = b;
		}

		/// <summary>
		/// 念旋。
		/// </summary>
		/// <param name="b">斌知。</param>
		public override void Execute(IControllerNotification b)
		{
			try
			{
				CharacterCreateSingleNotification characterCreateSingleNotification = b as CharacterCreateSingleNotification;
				if (null != characterCreateSingleNotification)
				{
					// A null Definition makes CreateCharacter throw ArgumentNullException, so the
					// callback is not called.
					CharacterItem character = this.module.CreateCharacter(characterCreateSingleNotification.Definition, characterCreateSingleNotification.Owner);
					if (null != characterCreateSingleNotification.Callback)
					{
						characterCreateSingleNotification.Callback(character);
					}

					return;
				}

				CharacterCreateListNotification characterCreateListNotification = b as CharacterCreateListNotification;
				if (null != characterCreateListNotification)
				{
					// Definitions are passed on without a null check, and the module does not
					// check them either.
					ICollection<CharacterItem> characterList = this.module.CreateCharacters(characterCreateListNotification.Definitions, characterCreateListNotification.Owner);
					if (null != characterCreateListNotification.Callback)
					{
						characterCreateListNotification.Callback(characterList);
					}

					return;
				}
			}
			catch (Exception ex)
			{
				throw new CharacterModuleException(za.bhw.vk() + ex.Message, ex);
			}
		}
	}
}
