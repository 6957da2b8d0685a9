/*
 * Creates characters through its CharacterProxy and sets each one's state from its definition and
 * the user's item manager. The constructor registers the proxy and one CharacterCreateCommand
 * instance per create notification, and Dispose removes both. The user proxy is looked up by name
 * on each use rather than stored.
 */
namespace Life.Controller.Module
{
	using System;
	using System.Collections.Generic;
	using Common.Mvc;
	using Life.Model;

	/// <summary>
	/// NPC械。
	/// </summary>
	public sealed class CharacterModule : IModule, IDisposable
	{
		/// <summary>
		/// 桔諒。
		/// </summary>
		private readonly IMvcHandler mvc;

		/// <summary>
		/// NPC和持玻。
		/// </summary>
		private readonly CharacterProxy characterProxy;

		/// <summary>
		/// 喘虚債窃勣名称。
		/// </summary>
		private readonly string userProxyName;

		/// <summary>
		/// 件敬尖勅。
		/// </summary>
		/// <param name="a">桔諒。</param>
		/// <param name="b">喘虚債窃勣名称。</param>
		public CharacterModule(IMvcHandler a, string b)
		{
			this.mvc = a;
			this.userProxyName = b;
			this.characterProxy = new CharacterProxy();
			this.mvc.ModelHandler.RegisterModelProxy(this.characterProxy);

			this.mvc.GetController().RegisterCommand(CharacterCreateSingleNotification.ID, new Life.Controller.Commands.CharacterCreateCommand(this));
			this.mvc.GetController().RegisterCommand(CharacterCreateListNotification.ID, new Life.Controller.Commands.CharacterCreateCommand(this));
		}

		private IUserProxy UserProxy
		{
			get
			{
				// The as cast yields null for a proxy that is not an IUserProxy, and
				// CheckCharacterState then fails with a NullReferenceException when it reads
				// ItemManager.
				return this.mvc.ModelHandler.RetrieveModelProxy(this.userProxyName) as IUserProxy;
			}
		}

		/// <summary>
		/// 清理。
		/// </summary>
		public void Dispose()
		{
			this.mvc.GetController().RemoveCommand(CharacterCreateSingleNotification.ID, CharacterCreateListNotification.ID);
			this.mvc.ModelHandler.RemoveModelProxy<CharacterProxy>();
		}

		/// <summary>
		/// 創烝一個NPC。
		/// </summary>
		/// <param name="definition">NPC協抄。</param>
		/// <param name="owner">屏唹。</param>
		/// <returns>創烝的NPC。</returns>
		internal CharacterItem CreateCharacter(CharacterDefinition definition, object owner)
		{
			if (null == definition)
			{
				throw new ArgumentNullException(za.bhw.Fd());
			}

			// CheckCharacterState is passed to characterProxy.A as a delegate, so whether it runs
			// for the new character depends on that call.
			return this.characterProxy.A(definition, owner, this.CheckCharacterState);
		}

		/// <summary>
		/// 創烝NPC和。
		/// </summary>
		/// <param name="definitions">NPC協抄和。</param>
		/// <param name="owner">屏唹。</param>
		/// <returns>創烝的NPC和。</returns>
		internal ICollection<CharacterItem> CreateCharacters(IEnumerable<CharacterDefinition> definitions, object owner)
		{
			// Unlike CreateCharacter, this does not null-check its input.
			return this.characterProxy.A(definitions, owner, this.CheckCharacterState);
		}

		/// <summary>
		/// 診断NPC享佩。
		/// </summary>
		/// <param name="a">NPC象。</param>
		private void CheckCharacterState(CharacterItem a)
		{
			ItemManager itemManager = this.UserProxy.ItemManager;
			// CurrentLocation holds a CharacterState here: NoRequirements when Definition.A
			// returns false for the user's item manager, and OK otherwise.
			if (!a.Definition.A(itemManager))
			{
				a.CurrentLocation = CharacterState.NoRequirements;
			}
			else
			{
				a.CurrentLocation = CharacterState.OK;
			}
		}
	}
}
