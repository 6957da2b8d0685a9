/*
 * Keeps a tree of UnityWindowElement objects under a root window taken from the scene object "UI
 * Root (2D)", and tracks elements by string key in two pools: one for elements in use and one for
 * elements released for reuse. Assets are loaded through UnityUIWindowRepresentationFactory. The
 * load callback turns each WidgetWindowBase in the loaded view into an element under the asset's
 * key and reparents the widget beneath the root. A HierarchyChanged event makes b() renumber
 * depths and tree paths, settle visibility and focus, and rebuild the ordered list of active
 * elements. Each input update then offers the frame to that list from its end, unless loads are
 * pending.
 */
using Common.Collection;
using Common.Linq;
using static LifeViewMonoBehaviour;
using System;
using System.Collections.Generic;
using System.Text;
using Common.Exceptions;
using Life.Unity.Common.Resource;
using Life.Unity.Controller;
using Life.Unity.Utility;
using UnityEngine;
using WindowGroup = Common.Utility.HierarchyGroup<Life.Unity.Model.UnityWindowElement, LifeViewMonoBehaviour.WidgetWindowBase>;

namespace Life.Unity.Model
{
    public sealed class UnityWindowManager
    {
        /// <summary>
        /// Only HierarchyChanged causes work in UnityMessageDispatcher; Undefined is ignored.
        /// </summary>
        public enum EventType
        {
            Undefined,
            HierarchyChanged
        }

        /// <summary>
        /// Root of the tree. Its Children are the top-level windows that b() numbers and walks, and
        /// its Collection transform receives loaded widgets.
        /// </summary>
        private UnityWindowElement _rootWindow;
        /// <summary>
        /// Every element in pre-order from the root, refilled by c() on each hierarchy change.
        /// </summary>
        private readonly List<UnityWindowElement> cachedHierarchy = new List<UnityWindowElement>();
        /// <summary>
        /// Elements active both in self and in hierarchy, kept in tree order; input goes to them
        /// starting from the last one.
        /// </summary>
        private readonly List<UnityWindowElement> sortedActiveWindowElements = new List<UnityWindowElement>();
        /// <summary>
        /// Element made from the UI scene. It is shown in self while any load job or pending load
        /// remains, and it is given the highest depth.
        /// </summary>
        private UnityWindowElement pendingWindowElement;
        private UnityResourceManager unityResourceManager;
        /// <summary>
        /// Per key, released elements ready to hand out again. The key's presence also marks that
        /// the key has been used, even when its list is empty.
        /// </summary>
        private readonly Dictionary<string, List<UnityWindowElement>> cachedWindowElements = new Dictionary<string, List<UnityWindowElement>>();
        /// <summary>
        /// Per key, elements in use. The first one serves as the parent for PriorAppend and as the
        /// result of GetElement.
        /// </summary>
        private readonly Dictionary<string, List<UnityWindowElement>> activeCachedWindowElements = new Dictionary<string, List<UnityWindowElement>>();
        /// <summary>
        /// Registered load jobs per asset path. When this and pendingLoads are both empty, the
        /// pending element is hidden.
        /// </summary>
        private Dictionary<string, List<LoadJob>> loadJobs = new Dictionary<string, List<LoadJob>>();
        /// <summary>
        /// Arbitrary tokens for outstanding loads; while any remain, input is not dispatched.
        /// </summary>
        private List<object> pendingLoads = new List<object>();

        /// <summary>
        /// Handle for one asset load. waitForAsset stays true until the load callback runs, and
        /// Cancel only sets a flag that the callback checks before creating elements.
        /// </summary>
        private class LoadJob : IViewLoadJob
        {
            public string Asset;
            public Action<UnityWindowElement> Callback;
            private bool removed;
            private bool waitForAsset;

            public bool A()
            {
                return waitForAsset;
            }

            public void A(bool value)
            {
                waitForAsset = value;
            }

            public bool a()
            {
                return removed;
            }
            private void a(bool value)
            {
                removed = value;
            }

            public bool IsDone
            {
                // Done as soon as the callback has run, whether or not the job was cancelled.
                get { return !A(); }
            }

            public bool IsCancelled
            {
                get { return a(); }
            }

            public void Cancel()
            {
                a(true);
            }
        }

        /// <summary>
        /// The input handler must not be null. The UI root object must carry a WidgetWindowBase on
        /// its own object, otherwise an InvalidConfigurationException is thrown.
        /// </summary>
        public UnityWindowManager(UnityResourceManager unityResourceManager, UnityInputHandler unityInputHandler, float cameraOrthographicSize, string windowWidgetSortOrder, string uiScenePath)
        {
            if (unityInputHandler == null)
            {
                throw new ArgumentNullException("unityInputHandler");
            }

            // Statements
            A(unityResourceManager);
            // Runs before the root lookup below; it finds the same scene object and sets the
            // camera on that object's first child.
            ChangeOrthographicSize(cameraOrthographicSize);
            GameObject elementRoot = GameObject.Find("UI Root (2D)");
            elementRoot.gameObject.layer = elementRoot.gameObject.layer;
            elementRoot.transform.localPosition = Vector3.zero;
            elementRoot.transform.localRotation = Quaternion.identity;
            elementRoot.transform.localScale = Vector3.one;
            WidgetWindowBase widget = elementRoot.FindComponent<WidgetWindowBase>(true);
            if (null != widget)
            {
                // Creates an element for the root widget under the key windowWidgetSortOrder, so
                // it also sits in the in-use pool, then stores that element as the root.
                A(A(windowWidgetSortOrder, widget));
                A().SetActiveInSelf(true, false);
                A().SetActiveInHierarchy(true, false);
                // The root's path is {0}; c() extends it, so every descendant's Id starts with 0.
                A().Id = new short[1];
                // From here on, each input update runs the dispatch method that takes the handler
                // and the frame time.
                unityInputHandler.AddOnUpdateCallback(new UnityInputHandler.UpdateCallback(A));
            }
            else
            {
                throw new InvalidConfigurationException(string.Format("The UI root object can't be found with general window script. Hierarchy doesn't match to predefined configuration => click 'Fix' in Unity editor {{ window window hierarchy manager }} ", new object[0]));
            }
            // The method group b binds to b(UnityWindowElement), so the last element built from
            // the UI scene becomes the pending element.
            A(uiScenePath, b);
        }

        public UnityWindowElement A()
        {
            return _rootWindow;
        }

        private void A(UnityWindowElement value)
        {
            _rootWindow = value;
        }

        public UnityResourceManager a()
        {
            return unityResourceManager;
        }

        public void A(UnityResourceManager value)
        {
            unityResourceManager = value;
        }

        public void UnityMessageDispatcher(EventType windowManagerEvent, params object[] args)
        {
            if (windowManagerEvent != EventType.HierarchyChanged)
            {
            }
            else
            {
                b();
            }
        }

        /// <summary>
        /// Draws random float keys and formats them as strings until one has never been used, then
        /// creates a keyed element, so each call gets a key of its own.
        /// </summary>
        public UnityWindowElement A(WidgetWindowBase widget = null)
        {
            while (true)
            {
                string key = UnityEngine.Random.Range(float.MinValue, float.MaxValue).ToString();
                if (!cachedWindowElements.ContainsKey(key))
                {
                    return A(key, widget);
                }
            }
        }

        /// <summary>
        /// Always constructs a new element and adds it to the in-use list for key. The first use of
        /// a key also creates its empty released list, so later calls with the same key build
        /// siblings rather than reusing an existing element.
        /// </summary>
        public UnityWindowElement A(string key, WidgetWindowBase widget = null)
        {
            UnityWindowElement element = null;
            if (!cachedWindowElements.ContainsKey(key))
            {
                element = new UnityWindowElement(this, widget, key);
                cachedWindowElements.Add(key, new List<UnityWindowElement>());
                activeCachedWindowElements.Add(key, new List<UnityWindowElement>());
                activeCachedWindowElements[key].Add(element);
            }
            else
            {
                element = new UnityWindowElement(this, widget, key);
                activeCachedWindowElements[key].Add(element);
            }
            return element;
        }

        /// <summary>
        /// Returns an element to its key's released pool so that B(string) can hand it out again.
        /// An element whose Name was never used as a key is left alone.
        /// </summary>
        public void ClearUiSharingReference(UnityWindowElement windowElement)
        {
            if (cachedWindowElements.ContainsKey(windowElement.Name))
            {
                activeCachedWindowElements[windowElement.Name].Remove(windowElement);
                cachedWindowElements[windowElement.Name].Add(windowElement);
            }
        }

        /// <summary>
        /// Creates an element with a random key and attaches it under the first in-use element
        /// registered under assetPath, or under the root.
        /// </summary>
        public UnityWindowElement a(string assetPath, WidgetWindowBase widget = null)
        {
            UnityWindowElement windowElement = A(widget);
            PriorAppend(windowElement, assetPath);
            return windowElement;
        }

        public UnityWindowElement AddWindowSize(string key, WidgetWindowBase widget = null) { return AddWindowSize(key, null, widget); }

        /// <summary>
        /// Creates an element under key and attaches it under assetPath's first in-use element; a
        /// null assetPath puts it under the root.
        /// </summary>
        public UnityWindowElement AddWindowSize(string key, string assetPath, WidgetWindowBase widget = null)
        {
            UnityWindowElement result = A(key, widget);
            PriorAppend(result, assetPath);
            return result;
        }

        /// <summary>
        /// Preloads an asset. If a released element exists, it is taken back into use and nothing
        /// else happens. Otherwise the asset is loaded, and D returns the last element built from
        /// it to the released pool.
        /// </summary>
        public void A(string asset)
        {
            if (B(asset) != null)
            {
                return;
            }

            LoadJob loadJob = new LoadJob();
            loadJob.A(true);
            loadJob.Asset = asset;
            loadJob.Callback = D;
            // The load callback reads args back by position: index 0 is the asset path and index 1
            // is the job.
            UnityUIWindowRepresentationFactory.Load(asset, (assetObject, args) => A(assetObject, args), new object[]
            {
                asset,
                loadJob
            }, a());
        }

        /// <summary>
        /// Reuses a released element when one exists, calling the callback at once and returning
        /// null. Otherwise it starts a load and returns the job, which can be cancelled until the
        /// callback runs.
        /// </summary>
        public IViewLoadJob A(string asset, Action<UnityWindowElement> windowElementCallback)
        {
            UnityWindowElement windowElement = B(asset);
            if (windowElement != null)
            {
                if (windowElementCallback != null)
                {
                    windowElementCallback(windowElement);
                }
                return null;
            }
            LoadJob loadJob = new LoadJob();
            loadJob.A(true);
            loadJob.Asset = asset;
            loadJob.Callback = windowElementCallback;
            UnityUIWindowRepresentationFactory.Load(asset, (assetObject, args) => A(assetObject, args), new object[]
            {
                asset,
                loadJob
            }, a());
            return loadJob;
        }

        /// <summary>
        /// Looks up the UI root by name on every call and sets the orthographic size of the Camera
        /// on its first child's own object.
        /// </summary>
        public void ChangeOrthographicSize(float cameraOrthographicSize)
        {
            GameObject elementRoot = GameObject.Find("UI Root (2D)");
            elementRoot.transform.GetChild(0).FindComponent<Camera>(true).orthographicSize = cameraOrthographicSize;
        }

        /// <summary>
        /// Lists each asset that has outstanding load jobs as path=count, followed by the text of
        /// each pending load.
        /// </summary>
        public void B()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("** UnityWindowManager Load Jobs **");
            foreach (KeyValuePair<string, List<LoadJob>> kvp in loadJobs)
            {
                sb.AppendLine(kvp.Key + "=" + kvp.Value.Count);
            }
            sb.AppendLine("** UnityWindowManager Pending Loads **");
            foreach (object pendingLoad in pendingLoads)
            {
                sb.AppendLine(pendingLoad.ToString());
            }
        }

        private void B(UnityWindowElement element)
        {
            foreach (KeyValuePair<string, List<UnityWindowElement>> kvp in cachedWindowElements)
            {
                if (kvp.Value.Equals(element))
                {
                    cachedWindowElements.Remove(kvp.Key);
                    break;
                }
            }
            Detach(element);
        }

        /// <summary>
        /// Registers a job under its asset, skipping any job whose callback equals one already
        /// registered for that asset. A new registration shows the pending element.
        /// </summary>
        private void A(LoadJob item)
        {
            string key = item.Asset;
            if (!loadJobs.ContainsKey(key))
            {
                loadJobs.Add(key, new List<LoadJob>());
            }
            if (!loadJobs[key].Any(onLoad => onLoad.Callback == item.Callback))
            {
                loadJobs[key].Add(item);
                A(true);
            }
        }

        /// <summary>
        /// Removes a job. Once an asset has no jobs left, its key is removed, and the pending
        /// element is hidden only if no jobs or pending loads remain anywhere.
        /// </summary>
        private void a(LoadJob item)
        {
            string key = item.Asset;
            if (loadJobs.ContainsKey(key) && loadJobs[key].Contains(item))
            {
                loadJobs[key].Remove(item);
                if (loadJobs[key].Count == 0)
                {
                    loadJobs.Remove(key);
                    A(0 < loadJobs.Count || 0 < pendingLoads.Count);
                }
            }
        }

        /// <summary>
        /// Load callback. It marks the job done first, so even a cancelled job reports IsDone. For
        /// a live job it builds one element per WidgetWindowBase in the view, inactive ones
        /// included, all under the asset key, and reparents each widget below the root.
        /// </summary>
        private void A(GameObject view, object[] args)
        {
            string assetPath = args[0] as string;
            LoadJob loadJob = args[1] as LoadJob;
            loadJob.A(false);
            if (!loadJob.a())
            {
                Action<UnityWindowElement> callback = loadJob.Callback;
                WidgetWindowBase[] elements = view.FindComponentsRecursively<WidgetWindowBase>(true);
                UnityWindowElement windowElement = null;
                foreach (WidgetWindowBase widget in elements)
                {
                    windowElement = A(assetPath, widget);
                    a(widget);
                }
                // The callback receives only the last element built, or null when the view held no
                // WidgetWindowBase.
                if (callback != null)
                {
                    callback(windowElement);
                }
            }
        }

        /// <summary>
        /// Any object can serve as a pending-load token. Adding one not yet held shows the pending
        /// element; duplicates are ignored.
        /// </summary>
        public void A(object asset)
        {
            if (!pendingLoads.Contains(asset))
            {
                pendingLoads.Add(asset);
                A(true);
            }
        }

        /// <summary>
        /// Removing the last token, with no load jobs registered, hides the pending element.
        /// </summary>
        public void a(object asset)
        {
            if (pendingLoads.Contains(asset))
            {
                pendingLoads.Remove(asset);
                A(0 < loadJobs.Count || 0 < pendingLoads.Count);
            }
        }

        /// <summary>
        /// Does nothing until a pending element has been set.
        /// </summary>
        private void A(bool value)
        {
            if (pendingWindowElement != null)
            {
                pendingWindowElement.SetActiveInSelf(value, false);
            }
        }

        private bool a(string key)
        {
            return cachedWindowElements.ContainsKey(key);
        }

        /// <summary>
        /// Hands out the oldest released element for key and moves it into the in-use list. Returns
        /// null when the key is unknown or nothing is released.
        /// </summary>
        private UnityWindowElement B(string key)
        {
            if (a(key) && 0 < cachedWindowElements[key].Count)
            {
                UnityWindowElement windowElement = cachedWindowElements[key][0];
                activeCachedWindowElements[key].Add(windowElement);
                cachedWindowElements[key].RemoveAt(0);
                return windowElement;
            }
            return null;
        }

        /// <summary>
        /// Reparents a loaded widget under the root's Collection with identity rotation, unit scale
        /// and a final local position of (-0.25, 0.25, 0).
        /// </summary>
        private void a(WidgetWindowBase widget)
        {
            widget.gameObject.transform.parent = A().Collection.transform;
            widget.gameObject.transform.localPosition = Vector3.zero;
            widget.gameObject.transform.localRotation = Quaternion.identity;
            widget.gameObject.transform.localScale = Vector3.one;
            widget.gameObject.transform.localPosition = new Vector3(-0.25f, 0.25f, 0f);
        }

        /// <summary>
        /// The pending element stays active in hierarchy but hidden in self; only A(bool) shows it
        /// while loads are outstanding.
        /// </summary>
        private void b(UnityWindowElement windowElement)
        {
            pendingWindowElement = windowElement;
            pendingWindowElement.SetActiveInHierarchy(true, false);
            pendingWindowElement.SetActiveInSelf(false, false);
        }

        public void PriorAppend(UnityWindowElement windowElement, string parentKey = null)
        {
            // Attaches under the first in-use element for parentKey; an empty, unknown or unused
            // key, or one whose first element is this element itself, attaches to the root.
            if (!string.IsNullOrEmpty(parentKey) && activeCachedWindowElements.ContainsKey(parentKey) && 0 < activeCachedWindowElements[parentKey].Count && windowElement != activeCachedWindowElements[parentKey][0])
            {
                UnityWindowElement r = activeCachedWindowElements[parentKey][0];
                r.Add(windowElement);
            }
            else
            {
                A().Add(windowElement);
            }
        }

        /// <summary>
        /// Does nothing for null or for an element without a parent.
        /// </summary>
        public void Detach(UnityWindowElement windowElement)
        {
            if (windowElement != null && windowElement.Parent != null)
            {
                windowElement.Parent.Remove(windowElement);
            }
        }

        /// <summary>
        /// Depth is stored as the Collection's Z value.
        /// </summary>
        private void A(UnityWindowElement windowElement, int depth)
        {
            windowElement.Collection.Z = depth;
        }

        /// <summary>
        /// The steps must run in this order: depths first, then fresh path Ids (which the
        /// comparisons below rely on), then visibility, then the sorted active list, then focus,
        /// which uses that list.
        /// </summary>
        private void b()
        {
            // Variables
            int depth = 0;
            Action<UnityWindowElement> sort = null;
            UnityWindowElement visibilityElement = null;
            UnityWindowElement blockingElement = null;
            // Statements
            sort = windowElement =>
            {
                if (null != windowElement.Collection)
                {
                    A(windowElement, ++depth);
                }
            };
            A().Children.ForEach(windowElement =>
            {
                sort(windowElement);
                windowElement.Children.ForEach(sort);
            });
            cachedHierarchy.Clear();
            c(A());
            sortedActiveWindowElements.Clear();
            visibilityElement = null;
            // Finds the last active Single or Group element in tree order. Returning false stops
            // the whole walk, so nothing after the first element whose parent is inactive in
            // hierarchy is considered.
            A(A(), windowElement =>
            {
                if (windowElement.Parent != null && !windowElement.Parent.IsActiveInHierarchy)
                {
                    return false;
                }
                if (windowElement.IsActiveInHierarchy)
                {
                    if (windowElement.Visibility == UnityWindowElement.VisibilityType.Single
                        || windowElement.Visibility == UnityWindowElement.VisibilityType.Group)
                    {
                        visibilityElement = windowElement;
                    }
                }
                return true;
            });
            // The visibility element's parent is forced active. Elements whose path sorts before
            // the visibility element's path, including its ancestors other than that direct
            // parent, are hidden and lose focus. All other elements follow their parent's active
            // state.
            foreach (UnityWindowElement windowElement in A().Children)
            {
                A(windowElement, visitedElement =>
                {
                    if (visibilityElement != null && visitedElement == visibilityElement.Parent)
                    {
                        visitedElement.SetActiveInHierarchy(true, false);
                        return true;
                    }
                    if (visibilityElement != null && 0 < A(visibilityElement.Id, visitedElement.Id))
                    {
                        visitedElement.SetActiveInHierarchy(false, false);
                        visitedElement.IsFocused = false;
                        return true;
                    }
                    if (visibilityElement == visitedElement)
                    {
                        visitedElement.SetActiveInHierarchy(true, false);
                    }
                    else
                    {
                        // Parent is never null here, since the walk starts at the root's children.
                        visitedElement.SetActiveInHierarchy(visitedElement.Parent.IsActiveInSelf && visitedElement.Parent.IsActiveInHierarchy, false);
                    }
                    // Hidden elements are not added to the list, but their children are still
                    // visited.
                    if (visitedElement.IsActiveInSelf && visitedElement.IsActiveInHierarchy)
                    {
                        sortedActiveWindowElements.Add(visitedElement);
                    }
                    return true;
                });
            }
            blockingElement = null;
            // Scanning from the end picks the blocking element that comes latest in tree order.
            for (int i = sortedActiveWindowElements.Count - 1; i >= 0; i--)
            {
                if (sortedActiveWindowElements[i].IsBlockingInput)
                {
                    blockingElement = sortedActiveWindowElements[i];
                    break;
                }
            }
            // Elements before the blocking element lose focus. The blocking element and those
            // after it gain focus if they are active in hierarchy; inactive ones keep their
            // previous focus.
            foreach (UnityWindowElement windowElement in A().Children)
            {
                A(windowElement, visitedElement =>
                {
                    if (blockingElement != null && 0 < A(blockingElement.Id, visitedElement.Id))
                    {
                        visitedElement.IsFocused = false;
                    }
                    else if (visitedElement.IsActiveInHierarchy)
                    {
                        visitedElement.IsFocused = true;
                    }
                    return true;
                });
            }
            // Puts the pending element above every numbered window.
            if (pendingWindowElement != null)
            {
                A(pendingWindowElement, depth + 1);
            }
        }

        /// <summary>
        /// Pre-order walk; a false from the function ends the entire walk, not just the current
        /// branch.
        /// </summary>
        private bool A(UnityWindowElement element, Func<UnityWindowElement, bool> function)
        {
            if (!function(element))
            {
                return false;
            }
            foreach (UnityWindowElement windowElement in element.Children)
            {
                if (!A(windowElement, function))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Child i of an element with path P gets the path P plus i, and every element is appended
        /// to cachedHierarchy in pre-order. Under root {0}, the root's second child becomes {0,1}
        /// and that child's first child becomes {0,1,0}.
        /// </summary>
        private void c(UnityWindowElement windowElement)
        {
            cachedHierarchy.Add(windowElement);
            for (short i = 0; i < windowElement.Children.Count; ++i)
            {
                short[] _order = new short[windowElement.Id.Length + 1];
                for (int j = 0; j < windowElement.Id.Length; ++j)
                {
                    _order[j] = windowElement.Id[j];
                }
                _order[windowElement.Id.Length] = i;
                windowElement.Children[i].Id = _order;
                c(windowElement.Children[i]);
            }
        }

        /// <summary>
        /// Compares paths element by element; when one path is a prefix of the other, the shorter
        /// sorts first. {0,1} vs {0,1,0} gives -1, and {0,2} vs {0,1,9} gives 1. A positive result
        /// therefore means the right path comes earlier in tree order, or is an ancestor of the
        /// left.
        /// </summary>
        private int A(short[] left, short[] right)
        {
            for (int i = 0; i < Mathf.Min(left.Length, right.Length); ++i)
            {
                if (left[i] != right[i])
                {
                    return left[i].CompareTo(right[i]);
                }
            }
            if (left.Length > right.Length)
            {
                return 1;
            }
            if (left.Length < right.Length)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Input update callback. While any pending load exists, nothing receives input. Otherwise
        /// elements are offered the frame from last in tree order backwards, stopping at the first
        /// whose dispatcher returns true.
        /// </summary>
        private void A(UnityInputHandler inputHandler, float frameTime)
        {
            if (pendingLoads.Count == 0)
            {
                for (int i = sortedActiveWindowElements.Count - 1; i >= 0; --i)
                {
                    if (sortedActiveWindowElements[i].UnityMessageDispatcher(inputHandler, frameTime))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Searches from the root by key using the element's own Find.
        /// </summary>
        public UnityWindowElement FindElement(string windowKey)
        {
            return A().Find(windowKey);
        }

        /// <summary>
        /// Throws if the key was never used or has no element in use.
        /// </summary>
        public UnityWindowElement GetElement(string key)
        {
            return activeCachedWindowElements[key][0];
        }

        /// <summary>
        /// The window of the key (such as a screen lock's offer box), added under the root on first
        /// use like the screen windows the Initializer adds.
        /// </summary>
        public UnityWindowElement ScreenLockOfferBox(string key)
        {
            return activeCachedWindowElements.ContainsKey(key) && 0 < activeCachedWindowElements[key].Count ? GetElement(key) : AddWindowSize(key, null);
        }

        private const string UiFunctionButtons = "UiFunctionButtons";
        private const string UiFloatingButtons = "UiFloatingButtons";
        private const string UiMiniMenuButtons = "UiMiniMenuButtons";

        /// <summary>
        /// Each button group's window is fetched, or created under the root, and then shown or
        /// hidden in self.
        /// </summary>
        public void SetUiFunctionButtonsVisibility(bool value) { ScreenLockOfferBox(UiFunctionButtons).SetActiveInSelf(value); }

        public void SetUiFloatingButtonsVisibility(bool value) { ScreenLockOfferBox(UiFloatingButtons).SetActiveInSelf(value); }

        public void SetUiMiniMenuButtonsVisibility(bool value) { ScreenLockOfferBox(UiMiniMenuButtons).SetActiveInSelf(value); }

        /// <summary>
        /// Joins the text of each pending load into one string.
        /// </summary>
        public void C()
        {
            string s = "Pending loads: ";
            foreach (object pendingLoad in pendingLoads)
            {
                s += pendingLoad + ", ";
            }
        }

        /// <summary>
        /// Completion callback for preloading: puts the loaded element into its key's released
        /// pool.
        /// </summary>
        private void D(UnityWindowElement widget)
        {
            ClearUiSharingReference(widget);
        }
    }
}
