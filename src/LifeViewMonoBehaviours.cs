/*
 * Holds abstract Unity behaviour bases that the game's views build on: conditions that show or
 * hide objects from a numeric comparison, an on-screen debug readout, a dialogue base that loads
 * nested dialogues, and sprite behaviours for tile objects. A condition stores its outcome in
 * Result, and that setter reports to a ParentConditionLinker when one is set; without a linker,
 * the condition toggles its Children itself. Nested dialogues register with a parent through
 * SetContentParent. The parent's LoadPendingContent then loads each one and waits for its
 * OnLoadComplete, and once the last child reports, the parent raises its own OnLoadComplete, so
 * completion travels upward. The tile sprite behaviours need Setup to store their item and proxy
 * before their other members use them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Life.Model;
using static Life.Model.RepositoryItem;
using Life.Unity.Common.Resource;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using UnityEngine;

public partial class LifeViewMonoBehaviour {

  public abstract partial class ConditionToggleValueBase : ConditionBase {

    /// <summary>
    /// Chooses how ToggleGroup.InternalValue (left) is compared against CompareValue (right) in
    /// compareHelper.
    /// </summary>
    public enum ComparisonType {
      Equal,
      Unequal,
      Greater,
      Lesser,
      GreaterEqual,
      LesserEqual
    };

    /// <summary>
    /// Runs the base handling first, then re-evaluates, so any property change immediately updates
    /// Result and the children.
    /// </summary>
    protected override void HandlePropertyChanged( object sender, EventArgs e ) {
      base.HandlePropertyChanged( sender, e );
      Check();
    }

    /// <summary>
    /// A true comparison leads to OnTrueAction. A false comparison, or a value that cannot be
    /// compared, leads to OnFalseAction. Example: InternalValue 3, CompareValue 2 and Comparison
    /// Greater give true.
    /// </summary>
    protected void Check() {
      if ( compare( (object) ToggleGroup.InternalValue, (object) CompareValue ) ) {
        OnTrueAction();
      }
      else {
        OnFalseAction();
      }
    }

    private void HandleStateChangeEvent( string toggleValue, int comparisonValue ) {
      Check();
    }

    /// <summary>
    /// Both sides are converted to Int64 first, so numbers of different types are compared by
    /// value. If a conversion throws, for example on a non-numeric string, the result is false for
    /// every ComparisonType, Unequal included.
    /// </summary>
    private bool compare( object left, object right ) {
      try {
        return compareHelper( Convert.ToInt64( left ), Convert.ToInt64( right ) );
      } catch ( Exception ) {
        return false;
      }
    }

    /// <summary>
    /// Maps the sign of CompareTo to the chosen comparison. Example: left 5, right 5 gives 0, so
    /// Equal, GreaterEqual and LesserEqual are true. An enum value outside the listed cases yields
    /// false.
    /// </summary>
    private bool compareHelper( IComparable left, IComparable right ) {
      switch ( Comparison ) {
      case ComparisonType.Equal :
        return left.CompareTo( right ) == 0;
      case ComparisonType.Unequal :
        return !( left.CompareTo( right ) == 0 );
      case ComparisonType.Greater :
        return left.CompareTo( right ) > 0;
      case ComparisonType.GreaterEqual :
        return left.CompareTo( right ) >= 0;
      case ComparisonType.Lesser :
        return left.CompareTo( right ) < 0;
      case ComparisonType.LesserEqual :
        return left.CompareTo( right ) <= 0;
      default :
        return false;
      }
    }
  }

  /// <summary>
  /// Base for conditions whose outcome either feeds a ParentConditionLinker or directly shows and
  /// hides the Children objects.
  /// </summary>
  public abstract class ConditionBase : RefreshableBase {

    public DisableAction OnDisable;
    [Flags]
    public enum DisableAction {
      Deactivate,
      Destroy
    }

    public GameObject[] Children;
    public ConditionLinkerBase ParentConditionLinker;

    /// <summary>
    /// Starts as false. Although nullable, this class only ever assigns true or false.
    /// </summary>
    protected bool? result = false;
    
    /// <summary>
    /// Every assignment is forwarded to ParentConditionLinker.Callback, even when the value is
    /// unchanged, so the linker always sees the latest outcome.
    /// </summary>
    protected internal bool? Result {
      get {
        return result;
      }
      set {
        result = value;
        if ( null != ParentConditionLinker ) {
          ParentConditionLinker.Callback( this );
        }
      }
    }

    /// <summary>
    /// The isInitialized guard makes repeated Awake calls return early. An empty Children array
    /// defaults to this object alone, so the condition then toggles itself. Registering with the
    /// linker happens before base.Awake runs.
    /// </summary>
    protected override void Awake() {
      if ( isInitialized ) {
        return;
      }
      if ( Children.Length == 0 ) {
        Children = new[] { gameObject };
      }
      if ( null != ParentConditionLinker ) {
        ParentConditionLinker.Register( this );
      }
      base.Awake();
    }

    /// <summary>
    /// Evaluates the condition; the base has nothing of its own to check.
    /// </summary>
    public virtual void CheckLogic() {
    }

    /// <summary>
    /// TriggerOpen and TriggerClose let subclasses force an outcome without running a comparison.
    /// </summary>
    protected void TriggerOpen() {
      OnTrueAction();
    }

    protected void TriggerClose() {
      OnFalseAction();
    }

    /// <summary>
    /// Result is set first, so a linker is notified before anything else happens. Children are
    /// activated directly only when there is no linker, because a linker owns that decision.
    /// </summary>
    protected virtual void OnTrueAction() {
      Result = true;
      if ( null == ParentConditionLinker ) {
        ActivateChildren();
      }
    }

    protected virtual void OnFalseAction() {
      Result = false;
      if ( null == ParentConditionLinker ) {
        DeactivateChildren();
      }
    }

    /// <summary>
    /// Activation goes through UnityUIHelper.SetActive for each entry in Children.
    /// </summary>
    protected internal virtual void ActivateChildren() {
      foreach ( var child in Children ) {
        UnityUIHelper.SetActive( child, true );
      }
    }

    protected internal virtual void DeactivateChildren() {
      switch ( OnDisable ) {
      case DisableAction.Deactivate :
      case DisableAction.Destroy :
      default :
        break;
      }

      // Every child is set inactive through UnityUIHelper.
      foreach ( var child in Children ) {
        UnityUIHelper.SetActive( child, false );
      }
    }
  }

  /// <summary>
  /// Writes one chosen system value into this object's GUIText once UpdateInterval seconds have run
  /// down.
  /// </summary>
  public abstract class DebugSystemInformationBase : MonoBehaviour {
    public SystemInformationItem InformationItem;
    public float UpdateInterval = 0.5F;

    /// <summary>
    /// accum sums per-call frame-rate samples, frames counts them, and timeleft counts down to the
    /// next display.
    /// </summary>
    private float accum = 0;
    private int frames = 0;
    private float timeleft;
    private static readonly string[] suffix = { "B", "KB", "MB", "GB" };

    public enum SystemInformationItem {
      FPS,
      SystemMemorySize,
      GraphicsMemorySize,
      SystemMemory
    }

    // Use this for initialization
    void Start() {
      // The countdown starts at UpdateInterval, so the first readout appears after one full
      // interval.
      timeleft = UpdateInterval;
    }

    /// <summary>
    /// Each call adds timeScale / deltaTime as one frame-rate sample. Example: deltaTime 0.02 with
    /// timeScale 1 adds 50.
    /// </summary>
    void OnGUI() {
      timeleft -= Time.deltaTime;
      accum += Time.timeScale / Time.deltaTime;
      ++frames;

      // Only the FPS case resets timeleft, accum and frames. The other items leave timeleft at or
      // below zero, so they rewrite the text on every call after the first interval.
      if ( timeleft <= 0.0 ) {
        switch ( InformationItem ) {
        case SystemInformationItem.FPS :
          var fps = accum / frames;
          // The format expands to "{0,6:F2}": right-aligned to width 6, two decimals, invariant
          // culture. Example: 58.333 becomes " 58.33".
          var accuracyText = String.Format( NumberFormatInfo.InvariantInfo, "{0," + ( 5 + 1 ) + ":F2}", fps );
          GetComponent<GUIText>().text = accuracyText;
          // Colour bands: below 10 is red, 10 up to under 30 is yellow, and 30 or more is green.
          if ( fps >= 10 && fps < 30 ) {
            GetComponent<GUIText>().material.color = Color.yellow;
          }
          else {
            GetComponent<GUIText>().material.color = ( fps < 10 ) ? Color.red : Color.green;
          }

          timeleft = UpdateInterval;
          accum = 0.0f;
          frames = 0;
          break;
        case SystemInformationItem.SystemMemorySize :
          // Group separators come from the current culture, because no format provider is passed
          // here.
          var systemMemorySize = String.Format( "{0:#,##0}", SystemInfo.systemMemorySize );
          GetComponent<GUIText>().text = systemMemorySize;
          break;
        case SystemInformationItem.GraphicsMemorySize :
          var graphicsMemorySize = String.Format( "{0:#,##0}", SystemInfo.graphicsMemorySize );
          GetComponent<GUIText>().text = graphicsMemorySize;
          break;
        case SystemInformationItem.SystemMemory :
          // GC.GetTotalMemory(false) reports the managed heap size without forcing a collection
          // first.
          var readableBytes = readableByteSize( GC.GetTotalMemory( false ) );
          GetComponent<GUIText>().text = readableBytes;
          break;
        default :
          break;
        }
      }
    }

    /// <summary>
    /// Divides by 1024 while the value is at least 1024 and a larger suffix remains, so GB is the
    /// largest unit. Example: 1536 gives "1.50 KB"; 3221225472 gives "3.00 GB"; 2199023255552 stays
    /// "2048.00 GB".
    /// </summary>
    private static string readableByteSize( double value ) {
      var suffixIndex = 0;

      while ( 1024 <= value && ( suffixIndex + 1 ) < suffix.Length ) {
        ++suffixIndex;
        value /= 1024;
      }
      return String.Format( NumberFormatInfo.InvariantInfo, "{0:0.00} {1}", value, suffix[ suffixIndex ] );
    }
  }

  /// <summary>
  /// Base for dialogues that hold a view proxy, i18n placeholders and event forwarding, and that
  /// coordinate the loading of nested dialogues. Many members are aliases over the same few fields
  /// and methods.
  /// </summary>
  public abstract class DialogueBase : MonoBehaviour, IUnityWindowContentLoader, IUnityI18nPlaceholdersProcessor, IUnityCustomDataProcessor {

    [System.Reflection.Obfuscation(Exclude = true)]
    [field: System.NonSerialized]
    public event EventHandler<EventArgs> OnPreloadComplete;

    [System.Reflection.Obfuscation(Exclude = true)]
    [field: System.NonSerialized]
    public event EventHandler<EventArgs> OnLoadComplete;

    [System.Reflection.Obfuscation(Exclude = true)]
    [field: System.NonSerialized]
    public event EventHandler<ViewEventArguments> OnTriggerEvent;

    /// <summary>
    /// Placeholders and requested categories both belong to this dialogue and are emptied by B.
    /// </summary>
    protected I18nPlaceholders i18nPlaceholders = new I18nPlaceholders();
    protected List<CategoryDefinition> requestedCategories = new List<CategoryDefinition>();

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields" )]
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA1051:DoNotDeclareVisibleInstanceFields" )]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private UnityViewProxy facade;
    /// <summary>
    /// Load jobs are cancelled and then dropped in B.
    /// </summary>
    private readonly List<IViewLoadJob> loadJobs = new List<IViewLoadJob>();

    /// <summary>
    /// Child dialogues that registered through SetContentParent and have not yet raised
    /// OnLoadComplete. The count reaching zero marks this dialogue as loaded.
    /// </summary>
    private readonly List<DialogueBase> pendingLoadContent = new List<DialogueBase>();

    public UnityViewProxy viewProxy {
      get {
        return facade;
      }
      protected set {
        facade = value;
      }
    }

    protected List<IViewLoadJob> LoadJobs {
      get {
        return loadJobs;
      }
    }

    public List<DialogueBase> PendingLoadContent {
      get {
        return pendingLoadContent;
      }
    }

    public I18nPlaceholders I18nPlaceholders {
      get {
        return i18nPlaceholders;
      }
    }

    /// <summary>
    /// AsReadOnly returns a wrapper over the live list, so callers see later changes but cannot add
    /// entries.
    /// </summary>
    public ICollection<CategoryDefinition> Categories {
      get {
        return requestedCategories.AsReadOnly();
      }
    }

    /// <summary>
    /// Only stores the proxy. Unlike AddViewCallbacks, it runs no overridable Load logic.
    /// </summary>
    public void Init( UnityViewProxy facade ) {
      viewProxy = facade;
    }

    /// <summary>
    /// Goes through the virtual Load, so subclass overrides of Load or A(UnityViewProxy) run here.
    /// </summary>
    public void AddViewCallbacks( UnityViewProxy facade ) {
      Load( facade );
    }

    /// <summary>
    /// Facade, ViewProxy, DialogueParent, GetViewProxy and a() all return the same viewProxy field.
    /// </summary>
    public UnityViewProxy Facade {
      get {
        return viewProxy;
      }
    }

    public I18nPlaceholders Placeholders {
      get {
        return I18nPlaceholders;
      }
    }

    public UnityViewProxy ViewProxy {
      get {
        return viewProxy;
      }
    }

    protected UnityViewProxy DialogueParent {
      get {
        return viewProxy;
      }
    }

    public UnityViewProxy GetViewProxy() {
      return viewProxy;
    }

    /// <summary>
    /// GetModel, GetI18nPlaceholders() and A() all return this dialogue's own placeholder set.
    /// </summary>
    public I18nPlaceholders GetModel() {
      return I18nPlaceholders;
    }

    public I18nPlaceholders GetI18nPlaceholders() {
      return I18nPlaceholders;
    }

    public I18nPlaceholders A() {
      return I18nPlaceholders;
    }

    /// <summary>
    /// Unlike the parameterless overload, this builds a new placeholder set from the definition's
    /// requirements and leaves the dialogue's own set untouched.
    /// </summary>
    public I18nPlaceholders GetI18nPlaceholders( RootDefinition definition ) {
      return CreatePlaceholdersForRequirements( definition );
    }

    public I18nPlaceholders A( RootDefinition definition ) {
      return GetI18nPlaceholders( definition );
    }

    public UnityViewProxy a() {
      return viewProxy;
    }

    /// <summary>
    /// D, GetDialoguesToInitialize, submodules and GetChildDialogues all expose the live
    /// pending-children list, not a copy.
    /// </summary>
    public List<DialogueBase> D() {
      return PendingLoadContent;
    }

    public List<DialogueBase> GetDialoguesToInitialize() {
      return PendingLoadContent;
    }

    protected List<DialogueBase> submodules {
      get {
        return PendingLoadContent;
      }
    }

    /// <summary>
    /// ShowImplementation, RefreshContent and E all start LoadPendingContent.
    /// </summary>
    protected void ShowImplementation() {
      LoadPendingContent();
    }

    /// <summary>
    /// refreshAll and UpdateViewElements go through b to the C hook, which is empty here.
    /// </summary>
    protected void refreshAll() {
      b();
    }

    /// <summary>
    /// refreshIntentButton, e and AssetLoadingComplete all raise OnPreloadComplete.
    /// </summary>
    protected void refreshIntentButton() {
      OnPreloadCompleted();
    }

    public DialogueBase ContentParent { get; private set; }

    /// <summary>
    /// Registers this dialogue as pending on the parent. The parent's next LoadPendingContent will
    /// load it and wait for its OnLoadComplete.
    /// </summary>
    public void SetContentParent( DialogueBase parent ) {
      ContentParent = parent;
      parent.PendingLoadContent.Add( this );
    }

    protected void RefreshButtons() {
      // Includes inactive buttons. AddHandler skips buttons that already hold a handler from this
      // dialogue, so repeated calls add no second subscription.
      foreach ( var button in this.FindComponentsRecursively<ButtonCustomEventBase>( true ) ) {
        AddHandler( button );
      }
    }

    // Shows each button with the dialogue's current texts, such as a price set after loading.
    protected void ShowButton() {
      // Refreshes every label inside each button, inactive ones included.
      foreach ( var button in this.FindComponentsRecursively<ButtonCustomEventBase>( true ) ) {
        foreach ( var label in button.FindComponentsRecursively<WidgetLabelBase>( true ) ) {
          label.RefreshWidget();
        }
      }
    }

    protected void RegisterBuyingEventHandler() {
      RefreshButtons();
    }

    protected void UnregisterBuyingEventHandler() {
      // Removing a handler that was never added leaves the event unchanged, so this can run before
      // any registration.
      foreach ( var button in this.FindComponentsRecursively<ButtonCustomEventBase>( true ) ) {
        button.OnTriggerEvent -= HandleEventCallback;
      }
    }

    protected void RefreshAnimations() {
      // Replays every tween trigger in the hierarchy, inactive ones included.
      foreach ( var tweenTrigger in this.FindComponentsRecursively<WidgetTweenTriggerBase>( true ) ) {
        tweenTrigger.Play();
      }
    }

    protected void RefreshContent() {
      LoadPendingContent();
    }

    protected void UpdatePlaceholders() {
      // Refreshes every label, inactive ones included, so placeholder values are redrawn.
      foreach ( var label in this.FindComponentsRecursively<WidgetLabelBase>( true ) ) {
        label.RefreshWidget();
      }
    }

    protected void UpdateViewElements() {
      b();
    }

    /// <summary>
    /// Buttons are rewired before the animations are replayed.
    /// </summary>
    protected virtual void UpdateGraphics() {
      RefreshButtons();
      RefreshAnimations();
    }

    /// <summary>
    /// In this class, loading only stores the proxy through A and raises no completion event. A
    /// parent waiting on this dialogue proceeds only when OnLoadComplete is raised, for example
    /// through MarkAsFullyLoaded.
    /// </summary>
    public virtual void Load( UnityViewProxy facade ) {
      A( facade );
    }

    public virtual void A( UnityViewProxy facade ) {
      viewProxy = facade;
    }

    /// <summary>
    /// Unload and Clear both end in B unless a subclass overrides Clear.
    /// </summary>
    public void Unload() {
      Clear();
    }

    public virtual void Clear() {
      B();
    }

    public virtual void b() {
      C();
    }

    protected virtual void C() {
    }

    /// <summary>
    /// Order matters. Nested dialogues found in the hierarchy are cleared first, except pending
    /// ones, which ActivationCondition filters out and the next loop clears, so none is cleared
    /// twice. Pending children are then dropped, and load jobs are cancelled before the job list is
    /// emptied.
    /// </summary>
    public virtual void B() {
      I18nPlaceholders.Clear();
      requestedCategories.Clear();
      foreach ( DialogueBase dialogueComponent in this.FindComponentsRecursively<DialogueBase>( true ).Where( ActivationCondition ) ) {
        dialogueComponent.Clear();
      }
      foreach ( var viewComponent in PendingLoadContent ) {
        viewComponent.Clear();
      }
      PendingLoadContent.Clear();
      foreach ( var loadJob in LoadJobs ) {
        loadJob.Cancel();
      }
      LoadJobs.Clear();
    }

    /// <summary>
    /// Looks the component up by type and converts it with "as", so interface types work. A missing
    /// component throws unless isOptional is set, in which case the result is null.
    /// </summary>
    public T GetComponent<T>( bool isOptional = false ) where T : class {
      var component = gameObject.GetComponent( typeof( T ) );
      if ( null == component && !isOptional ) {
        throw new System.NullReferenceException( "No component of type '" + typeof( T ) + "' found on " );
      }
      return component as T;
    }

    public T GetInheritedComponent<T>( bool isOptional = false ) where T : class {
      return GetComponent<T>( isOptional );
    }

    /// <summary>
    /// Searches this object and its children, inactive ones only when includeInactive is true. Each
    /// match is converted with "as", so an element becomes null if it is not a T.
    /// </summary>
    public T[] GetComponents<T>( bool includeInactive ) where T : class {
      var components = gameObject.GetComponentsInChildren( typeof( T ), includeInactive );
      var ret = new T[ components.Length ];
      for ( var i = 0; i < components.Length; i++ ) {
        ret[ i ] = components[ i ] as T;
      }
      return ret;
    }

    public virtual void Destroy() {
      // Calls Destroy on every descendant dialogue below this object but not on this one. Each of
      // those in turn walks its own descendants.
      foreach ( var dialogueComponent in this.FindComponentsRecursively<DialogueBase>( true ).Where( DestructableCondition ) ) {
        dialogueComponent.Destroy();
      }
    }

    protected void E() {
      LoadPendingContent();
    }

    /// <summary>
    /// Labels are refreshed before children load. The loop runs backwards because a child that
    /// completes during Load is removed from the list by HandleLoadContentComplete. Example: with
    /// [A, B, C], C is loaded first; if it finishes at once, index 1 still points to B. With no
    /// children, completion is signalled at once.
    /// </summary>
    protected void LoadPendingContent() {
      UpdatePlaceholders();
      if ( 0 < PendingLoadContent.Count ) {
        for ( var i = PendingLoadContent.Count - 1; 0 <= i ; i-- ) {
          var loadContent = PendingLoadContent[ i ];
          AddHandler( loadContent );
          loadContent.Load( viewProxy );
        }
      }
      else {
        // if this container does not need to be loaded, mark it as fully loaded
        MarkAsFullyLoaded();
      }
    }

    /// <summary>
    /// Virtual, so subclasses can add work around the completion signal. The base only raises
    /// OnLoadComplete.
    /// </summary>
    protected virtual void MarkAsFullyLoaded() {
      OnLoadCompleted();
    }

    protected void e() {
      OnPreloadCompleted();
    }

    /// <summary>
    /// QueueCommonHighlightJob and F, like MarkAsFullyLoaded, raise OnLoadComplete.
    /// </summary>
    protected void QueueCommonHighlightJob() {
      OnLoadCompleted();
    }

    protected void AssetLoadingComplete() {
      OnPreloadCompleted();
    }

    public List<DialogueBase> GetChildDialogues() {
      return PendingLoadContent;
    }

    protected void F() {
      OnLoadCompleted();
    }

    /// <summary>
    /// Both completion events are raised with null arguments, so listeners must not read fields
    /// from the arguments.
    /// </summary>
    protected void OnPreloadCompleted() {
      if ( null != OnPreloadComplete ) {
        OnPreloadComplete( this, null );
      }
    }

    protected void OnLoadCompleted() {
      if ( null != OnLoadComplete ) {
        OnLoadComplete( this, null );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA1801:ReviewUnusedParameters" )]
    [System.Reflection.Obfuscation(Exclude = true)]
    protected void HandleTriggerEvent() {
      // Raises OnTriggerEvent with null arguments, unlike TriggerEvent, which passes real ones.
      if ( null != OnTriggerEvent ) {
        OnTriggerEvent( this, null );
      }
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    private void HandleLoadContentComplete( object sender, EventArgs arguments ) {
      var dialogue = ( sender as DialogueBase );
      dialogue.OnLoadComplete -= HandleLoadContentComplete;

      PendingLoadContent.Remove( dialogue );
      if ( 0 == PendingLoadContent.Count ) {
        MarkAsFullyLoaded();
      }
    }

    /// <summary>
    /// Merges the given set into this dialogue's own placeholders; A(I18nPlaceholders) is an alias
    /// for this.
    /// </summary>
    public void AddI18nPlaceholders( I18nPlaceholders value ) {
      I18nPlaceholders.Add( value );
    }

    public void A( I18nPlaceholders value ) {
      AddI18nPlaceholders( value );
    }

    /// <summary>
    /// Forwards to Setup, which does nothing in this class.
    /// </summary>
    public virtual void A( ViewCustomDataSet value ) {
      Setup( value );
    }

    public virtual void Setup( ViewCustomDataSet value ) {
    }

    public void RaiseEvent( ViewEventArguments arguments ) {
      TriggerEvent( arguments );
    }

    /// <summary>
    /// Listeners see this dialogue as the sender, whatever raised the event.
    /// </summary>
    public virtual void TriggerEvent( ViewEventArguments arguments ) {
      if ( null != OnTriggerEvent ) {
        OnTriggerEvent( this, arguments );
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA1801:ReviewUnusedParameters" )]
    [System.Reflection.Obfuscation(Exclude = true)]
    private void HandleEventCallback( object sender, ViewEventArguments arguments ) {
      TriggerEvent( arguments );
    }

    /// <summary>
    /// For each requirement with observed definitions, only the first observed definition's Id
    /// names the keys. Example: Id 42 gives "R42_CurrentCount" and "R42_TargetCount". A null
    /// definition or one with no requirements yields an empty set.
    /// </summary>
    protected I18nPlaceholders CreatePlaceholdersForRequirements( RootDefinition definition ) {
      var placeholders = new I18nPlaceholders();
      if ( null != definition && 0 < definition.Requirements.Count ) {
        foreach ( RequirementDefinition requirement in definition.Requirements ) {
          if ( 0 < requirement.ObserveDefinitions.Count ) {
            RootDefinition content = requirement.ObserveDefinitions.First();
            placeholders.Set( "R" + content.Id + "_CurrentCount", requirement.CurrentCount );
            placeholders.Set( "R" + content.Id + "_TargetCount", requirement.MinimumAmount );
          }
        }
      }
      return placeholders;
    }

    /// <summary>
    /// Scans the button's invocation list for any delegate whose Target is this dialogue, and
    /// subscribes only when none is found, which prevents the same event being forwarded twice.
    /// </summary>
    public void AddHandler( ButtonCustomEventBase target ) {
      Delegate existingHandler = null;
      if ( null != target.OnTriggerEvent ) {
        existingHandler = target.OnTriggerEvent.GetInvocationList().FirstOrDefault( IsOwnHandler );
      }
      if ( null == existingHandler ) {
        target.OnTriggerEvent += HandleEventCallback;
      }
    }

    /// <summary>
    /// Pairs with HandleLoadContentComplete, which removes the subscription itself when the child
    /// completes.
    /// </summary>
    private void AddHandler( DialogueBase target ) {
      target.OnLoadComplete += HandleLoadContentComplete;
    }

    private void RemoveHandler( DialogueBase target ) {
      target.OnLoadComplete -= HandleLoadContentComplete;
    }

    /// <summary>
    /// Enabling and disabling both notify the object's state change through NotifyStateChanged.
    /// </summary>
    protected virtual void OnEnable() {
      gameObject.NotifyStateChanged();
    }

    protected virtual void OnDisable() {
      gameObject.NotifyStateChanged();
    }

    public virtual void LateUpdate() {
    }

    public virtual void RefreshParentPanels() {
      UnityUIHelper.RefreshParentPanels( gameObject );
    }

    /// <summary>
    /// Excludes this dialogue, pending children (which B clears separately) and any dialogue
    /// outside this object's hierarchy.
    /// </summary>
    private bool ActivationCondition( DialogueBase dialogue ) {
      return dialogue != this && !PendingLoadContent.Contains( dialogue ) && dialogue.gameObject.IsChildOf( gameObject );
    }

    private bool DestructableCondition( DialogueBase dialogue ) {
      return dialogue != this && dialogue.gameObject.IsChildOf( gameObject );
    }

    /// <summary>
    /// Compares the delegate's target with this instance, so a handler on a static method, whose
    /// target is null, never matches.
    /// </summary>
    private bool IsOwnHandler( Delegate handler ) {
      return this.Equals( handler.Target );
    }
  }

  /// <summary>
  /// Puts the parent tile object's monster sprite into its FEED state, and applies it again
  /// whenever that object's representation is added.
  /// </summary>
  public abstract class MonsterSpriteFeedDisplayObjectBase : TileObjectDisplayObjectBase, ISpriteBehaviour {

    #region Fields and Properties

    // references
    private UnityViewProxy facade;
    private TileObjectItem parent;

    #endregion

    #region Functions

    /// <summary>
    /// Nothing is pooled here, so Reset has nothing to restore.
    /// </summary>
    public void Reset() {
    }

    /// <summary>
    /// Uses the parent and facade stored by Setup. Only when a display object already exists does
    /// it register the re-add callback and apply FEED straight away.
    /// </summary>
    public void OnAdded() {
      if ( !facade.RepresentationManager.HasDisplayObject( parent ) ) {
        return;
      }
      facade.RepresentationManager.AddCallbackToRepresentationAdd( parent, HandleFeedAnimationCallback );
      PopulateFeedAnimation();
    }

    /// <summary>
    /// Only when a display object exists does it remove the callback registered in OnAdded.
    /// </summary>
    public void OnRemoved() {
      if ( !facade.RepresentationManager.HasDisplayObject( parent ) ) {
        return;
      }
      facade.RepresentationManager.RemoveCallbackOnRepresentationAdd( parent, HandleFeedAnimationCallback );
      IDisplayObject displayObject = facade.RepresentationManager.GetDisplayObject( parent );
      TileObjectMonsterDisplayObjectBase spriteBehaviour = displayObject.GameObject.FindComponentRecursively<TileObjectMonsterDisplayObjectBase>( true );
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public void OnSelected(Transform selectedObject) {
    }

    /// <summary>
    /// Both PARENT and UNITY_FACADE are required; if either is missing it throws with the type name
    /// prefixed. The "as" casts leave a field null when a value has another type.
    /// </summary>
    public void Setup( ViewCustomDataSet value ) {
      if ( !value.Contains( CustomDataTags.PARENT ) ) {
        throw new System.Exception( this.GetType().Name + CustomDataErrorMessages.PARENT_NOT_FOUND );
      }
      if ( !value.Contains( CustomDataTags.UNITY_FACADE ) ) {
        throw new System.Exception( this.GetType().Name + CustomDataErrorMessages.UNITY_PROXY_NOT_FOUND );
      }
      this.parent = value[ CustomDataTags.PARENT ] as TileObjectItem;
      this.facade = value[ CustomDataTags.UNITY_FACADE ] as UnityViewProxy;
    }

    /// <summary>
    /// Ignores its arguments and reapplies FEED to the current parent's display object.
    /// </summary>
    private void HandleFeedAnimationCallback( RootItem item, IDisplayObject displayObject ) {
      PopulateFeedAnimation();
    }

    /// <summary>
    /// Searches the whole display object, inactive parts included, for the monster behaviour before
    /// setting its state.
    /// </summary>
    private void PopulateFeedAnimation() {
      IDisplayObject displayObject = facade.RepresentationManager.GetDisplayObject( parent );
      TileObjectMonsterDisplayObjectBase spriteBehaviour = displayObject.GameObject.FindComponentRecursively<TileObjectMonsterDisplayObjectBase>( true );

      spriteBehaviour.SetState( TileObjectMonsterDisplayObjectBase.State.FEED );
    }
    #endregion

  }

  /// <summary>
  /// Drives a filled sprite from the item's progress for the constructing, destructing and
  /// repairing states.
  /// </summary>
  public abstract class ProgressFilledSpriteDisplayObjectBase : TileObjectDisplayObjectBase, ISpriteBehaviour {

    #region Fields and Properties

    //references
    public UISprite ProgressIndicator;
    private UnityViewProxy facade;
    private TileObjectItem item;
    HarvestBuildingItem harvestBuildingItem;

    #endregion

    #region Functions

    public void Reset() {
      // Empties the progress bar so a reused object starts with no progress shown.
      ProgressIndicator.fillAmount = 0.0f;

    }

    public void OnAdded() {
    }

    public void OnRemoved() {
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public void OnSelected(Transform selectedObject) {
    }

    /// <summary>
    /// The same PARENT and UNITY_FACADE keys are required as in the other sprite behaviours.
    /// </summary>
    public void Setup( ViewCustomDataSet value ) {
      if ( !value.Contains( CustomDataTags.PARENT ) ) {
        throw new System.Exception( this.GetType().Name + CustomDataErrorMessages.PARENT_NOT_FOUND );
      }
      if ( !value.Contains( CustomDataTags.UNITY_FACADE ) ) {
        throw new System.Exception( this.GetType().Name + CustomDataErrorMessages.UNITY_PROXY_NOT_FOUND );
      }
      this.item = value[ CustomDataTags.PARENT ] as TileObjectItem;
      // This holds the same item when it is a HarvestBuildingItem; for any other item type it is
      // null.
      this.harvestBuildingItem = this.item as HarvestBuildingItem;
      this.facade = value[ CustomDataTags.UNITY_FACADE ] as UnityViewProxy;
    }

    /// <summary>
    /// Does nothing until Setup has stored an item. Each frame, the item's view state picks which
    /// item method supplies the fill amount, measured against the model's current TimeStamp. In any
    /// other state the fill keeps its last value.
    /// </summary>
    private void Update() {
      if ( item != null ) {
        TileObjectViewState objectState = item.C();
        if ( objectState == TileObjectViewState.Constructing ) {
          float normalizedProgressData = item.a( facade.ModelProxy.TimeStamp );
          ProgressIndicator.fillAmount = normalizedProgressData;
        }
        else if ( objectState == TileObjectViewState.Destructing ) {
          float normalizedProgressData = item.A( facade.ModelProxy.TimeStamp );
          ProgressIndicator.fillAmount = normalizedProgressData;
        }
        else if ( objectState == TileObjectViewState.Repairing ) {
          float normalizedProgressData = harvestBuildingItem.UpdateStocks( facade.ModelProxy.TimeStamp );
          ProgressIndicator.fillAmount = normalizedProgressData;
        }
      }
    }

    #endregion

  }

  public abstract partial class RewardSpritesDisplayObjectBase : TileObjectDisplayObjectBase, ISpriteBehaviour {

    #region Fields and Properties

    public TrajectoryBehaviourBase JumpSpritePrefab;
    public GameObject FadeSpritePrefab;
    public ParticleSystem HitPrefab;
    public float TriggerAutomaticDelay = 3.0f;
    public float Delay;
    public Vector3 Center;
    public Vector3 Offset;
    public int[] DefinitionIds;
    public Color32[] TextColors;
    public Color32 TextColorDefault = Color.white;

    /// <summary>
    /// The reward entries this behaviour works with, one per RewardStruct.
    /// </summary>
    private IEnumerable<RewardDefinition.RewardStruct> rewards;

    // references
    private UnityViewProxy facade;

    // cache
    private readonly Dictionary<uint, Color32> textColorByDefinitionId = new Dictionary<uint, Color32>();

    /// <summary>
    /// Trajectory sprites already set off; Reset empties this list.
    /// </summary>
    private readonly List<TrajectoryBehaviourBase> triggeredTrajectorySprites = new List<TrajectoryBehaviourBase>();
    private float trajectorySpriteDuration;
    private float trajectorySpriteAmplitudeMin;
    private float trajectorySpriteAmplitudeMax;
    private Vector3 trajectorySpriteTargetPositionMin;
    private Vector3 trajectorySpriteTargetPositionMax;
    /// <summary>
    /// Pooled jump sprites, plus a map from each jump sprite in flight to the reward it shows.
    /// </summary>
    private List<TrajectoryBehaviourBase> cachedTrajectoryObjects = new List<TrajectoryBehaviourBase>();
    private Dictionary<TrajectoryBehaviourBase, RewardDefinition.RewardStruct> activeTrajectoryObjects = new Dictionary<TrajectoryBehaviourBase, RewardDefinition.RewardStruct>();
    private Vector3 trajectorySpriteStartPos;
    /// <summary>
    /// Fade objects and hit effects are each kept in a pool list and an active list.
    /// </summary>
    private List<GameObject> cachedFadeObjects = new List<GameObject>();
    private List<GameObject> activeFadeObjects = new List<GameObject>();
    private Vector3 fadeSpriteStartPos;
    private List<ParticleSystem> cachedHitObjects = new List<ParticleSystem>();
    private List<ParticleSystem> activeHitObjects = new List<ParticleSystem>();

    #endregion

    #region Standard Functions

    /// <summary>
    /// Each prefab is hidden and handed to its pool as the first reusable object. The trajectory
    /// settings read here are what Reset writes back onto every pooled jump sprite.
    /// </summary>
    private void Awake() {
      // init jump sprite
      JumpSpritePrefab.gameObject.SetActive( false );
      JumpSpritePrefab.gameObject.Init();
      trajectorySpriteStartPos = JumpSpritePrefab.transform.localPosition;

      // pool cache
      DeactivateCachedJumpObject( JumpSpritePrefab );

      // cache trajectory settings
      trajectorySpriteDuration = JumpSpritePrefab.Duration;
      trajectorySpriteAmplitudeMin = JumpSpritePrefab.AmplitudeMin;
      trajectorySpriteAmplitudeMax = JumpSpritePrefab.AmplitudeMax;
      trajectorySpriteTargetPositionMin = JumpSpritePrefab.TargetPositionMin;
      trajectorySpriteTargetPositionMax = JumpSpritePrefab.TargetPositionMax;

      // init fade sprite
      FadeSpritePrefab.SetActive( false );
      FadeSpritePrefab.Init();
      fadeSpriteStartPos = FadeSpritePrefab.transform.localPosition;

      // pool cache
      DeactivateCachedFadeObject( FadeSpritePrefab );

      // init hit sprite
      HitPrefab.gameObject.SetActive( false );
      HitPrefab.gameObject.Init();

      // parameters
      for ( var i = 0; i < Mathf.Min( DefinitionIds.Length, TextColors.Length ); i++ ) {
        textColorByDefinitionId.Add( (uint) DefinitionIds[ i ], TextColors[ i ] );
      }
    }

    #endregion

    #region Functions

    /// <summary>
    /// Coroutines are stopped first, so no running routine can change the objects while they are
    /// returned to their pools and reset.
    /// </summary>
    public void Reset() {
      // stop everything
      StopAllCoroutines();

      // clean-up
      triggeredTrajectorySprites.Clear();

      // trajectory sprites
      foreach ( TrajectoryBehaviourBase trajectorySpriteObject in activeTrajectoryObjects.Keys ) {
        DeactivateCachedJumpObject( trajectorySpriteObject );
      }
      activeTrajectoryObjects.Clear();
      // Every pooled jump sprite is hidden, then given back its scale tween, start position and
      // the trajectory settings captured in Awake.
      foreach ( TrajectoryBehaviourBase trajectorySpriteObject in cachedTrajectoryObjects ) {
        trajectorySpriteObject.gameObject.SetActive( false );
      }
      foreach ( TrajectoryBehaviourBase trajectorySpriteObject in cachedTrajectoryObjects ) {
        trajectorySpriteObject.StopAllCoroutines();
        trajectorySpriteObject.FindComponent<TweenScale>(false).enabled = true;
        trajectorySpriteObject.transform.localPosition = trajectorySpriteStartPos;
        trajectorySpriteObject.Duration = trajectorySpriteDuration;
        trajectorySpriteObject.AmplitudeMin = trajectorySpriteAmplitudeMin;
        trajectorySpriteObject.AmplitudeMax = trajectorySpriteAmplitudeMax;
        trajectorySpriteObject.TargetPositionMin = trajectorySpriteTargetPositionMin;
        trajectorySpriteObject.TargetPositionMax = trajectorySpriteTargetPositionMax;
      }

      // huge fade objects
      foreach ( GameObject fadeObject in activeFadeObjects ) {
        DeactivateCachedFadeObject( fadeObject );
      }
      activeFadeObjects.Clear();
      foreach ( GameObject fadeObject in activeFadeObjects ) {
        fadeObject.SetActive( false );
      }
      foreach ( GameObject fadeObject in cachedFadeObjects ) {
        fadeObject.transform.localPosition = fadeSpriteStartPos;
      }

      // hit objects
      foreach ( ParticleSystem hitObject in activeHitObjects ) {
        DeactivateCachedHitObject( hitObject );
      }
      activeHitObjects.Clear();

    }

    #endregion

  }

}
