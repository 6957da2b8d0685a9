/*
 * Prompt for a single definition: once loaded, it passes the definition, wrapped in a one-element
 * array, to the window's definitions processor and then passes the icon asset to the prompt
 * processor. Base load handling runs after both.
 */
using Life.Model;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityPromptDefinitionViewComponent : UnityPromptViewComponentBase
	{
		private readonly RootDefinition definition;
		private readonly string iconAsset;

		public UnityPromptDefinitionViewComponent(object ownerRef, UnityViewProxy facade, string asset, string iconAsset, RootDefinition definition) : base(facade, asset)
		{
			this.definition = definition;
			this.iconAsset = iconAsset;
		}

		protected override void OnLoadComplete()
		{
			IUnityPromptDefinitionsProcessor definitionsProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptDefinitionsProcessor>(false) as IUnityPromptDefinitionsProcessor;
			// Wrapped in a one-element array so that the array-taking A receives a single
			// definition.
			definitionsProcessor.A(new RootDefinition[]
			{
				this.definition
			});
			IUnityPromptProcessor promptProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptProcessor>(false) as IUnityPromptProcessor;
			promptProcessor.A(this.iconAsset);
			base.OnLoadComplete();
		}
	}
}
