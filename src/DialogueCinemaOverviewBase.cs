/*
 * Cinema overview dialogue with four windows, of which ShowWindow keeps only the chosen one
 * active. A registers the windows, runs base.A, adds every nested DialogueBase except itself to
 * PendingLoadContent, then calls e and E. C calls base.C and then F.
 */
using Life.Model;
using Life.Unity.Utility;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Life.Unity.Model;

public partial class ApplicationViewMonoBehaviour {
    public abstract class DialogueCinemaOverviewBase : LifeViewMonoBehaviour.DialogueBase {
    #region FIELDS
        public GameObject WindowAvailable;
        public GameObject WindowExeeded;
        public GameObject WindowReward;
        public GameObject WindowWaiting;

        public GameObject ActiveWindow {
            get {
                // Returns null when no window is active; SingleOrDefault throws
                // InvalidOperationException if more than one is active.
                return this.windows.SingleOrDefault(window => window.activeSelf);
            }
        }
        private readonly List<GameObject> windows = new List<GameObject>();
    #endregion

        public override void A(UnityViewProxy view) {
            this.windows.Add(this.WindowAvailable);
            this.windows.Add(this.WindowExeeded);
            this.windows.Add(this.WindowReward);
            this.windows.Add(this.WindowWaiting);

            base.A(view);

            // add child dialogue to list
            foreach (LifeViewMonoBehaviour.DialogueBase dialogue in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueBase>(this, true)) {
                // The recursive search also finds this component, which is skipped so it does not
                // wait on itself.
                if (dialogue != this) {
                    this.PendingLoadContent.Add(dialogue);
                }
            }

            e();
            E();
        }

        public override void B() {
            base.B();
        }

        public void ShowWindow(GameObject activeWindow) {
            foreach (GameObject window in this.windows) {
                // Passing null or a window not in the list hides all four.
                window.SetActive(window == activeWindow);
            }
        }

        protected override void C() {
            base.C();

            F();
        }
    }
}
