// The start: the scene's MonoBehaviour that Unity calls. It creates Game with itself and forwards Unity's
// messages to it; the dialogs read their constant keys from its Instance.
using UnityEngine;

public class LifeHostBase : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and stays null until a host has woken; if several hosts wake, the last one
    /// replaces it.
    /// </summary>
    public static LifeHostBase Instance { get; private set; }
    public readonly AssetBundleKeys AssetBundles = new AssetBundleKeys();
    public Game Game { get; private set; }

    private void Awake()
    {
        // Instance is assigned before Game is built, so code run from Game's constructor or Awake
        // can already reach this host through Instance.
        Instance = this;
        Game = new Game(this);
        Game.Awake();
    }

    /// <summary>
    /// These forwarders use Game without a null check, so they rely on Awake having created it
    /// first.
    /// </summary>
    private void Start() { Game.Start(); }
    private void Update() { Game.Update(); }
    private void LateUpdate() { Game.LateUpdate(); }
    private void OnApplicationFocus(bool focus) { Game.OnApplicationFocus(focus); }
    private void OnApplicationQuit() { Game.OnApplicationQuit(); }

    // constant holder
    public sealed class AssetBundleKeys
    {
        /// <summary>
        /// A format string: string.Format with 3 gives "AdminFolderIcon_3".
        /// </summary>
        public readonly string AdminFolderIcon = "AdminFolderIcon_{0}";
        public readonly string Description = "Description";
        public readonly string I18nArg1 = "I18nArg1";
        public readonly string I18nMainCategory = "I18nMainCategory";
        public readonly string ItemIconPrefix = "ItemIconPrefix";
        public readonly string Level = "Level";
        public readonly string QuestDescription = "QuestDescription";
        /// <summary>
        /// This key and TaskDefinition take their values from UnityConstants when the holder is
        /// created.
        /// </summary>
        public readonly string QuestItem = CastleLife.View.UnityConstants.QuestItem;
        public readonly string QuestTitle = "QuestTitle";
        public readonly string TaskDefinition = CastleLife.View.UnityConstants.Task;
        public readonly string TimeLimit = "TimeLimit";
        public readonly string Title = "Title";
    }
}
