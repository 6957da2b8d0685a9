/*
 * Switches a backup-upload dialogue between mutually exclusive panels: a prompt, pending,
 * completed, failed, and three code-request outcomes. Which panel shows depends on custom data
 * pushed into A(ViewCustomDataSet). Each switch method hides every registered panel and then shows
 * its own, so only one registered panel stays visible. A(UnityViewProxy) does the registration and
 * then opens on the prompt. A successful code request also stores the returned pass as an I18n
 * placeholder and refreshes the labels before its panel is shown.
 */
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


public partial class ApplicationViewMonoBehaviour {
    public abstract class DialogueBackupUploadBase : LifeViewMonoBehaviour.DialogueBase {
    #region FIELDS
        public GameObject DialoguePrompt;
        public GameObject DialoguePending;
        public GameObject DialogueCompleted;
        public GameObject DialogueFailed;
        public GameObject DialogueFailedAccount;
        public GameObject DialogueCodeRequestCompleted;
        public GameObject DialogueCodeRequestFailedSystem;
        public GameObject DialogueCodeRequestFailedAccount;

        /// <summary>
        /// Filled by A(UnityViewProxy); until then the switch methods hide nothing and only turn
        /// their own panel on.
        /// </summary>
        private List<GameObject> dialogues = new List<GameObject>();
    #endregion

        public override void A(UnityViewProxy view) {
            base.A(view);

            dialogues.Add(DialoguePrompt);
            dialogues.Add(DialoguePending);
            dialogues.Add(DialogueCompleted);
            dialogues.Add(DialogueFailed);
            dialogues.Add(DialogueCodeRequestCompleted);
            dialogues.Add(DialogueCodeRequestFailedSystem);
            dialogues.Add(DialogueCodeRequestFailedAccount);
            
            // The panels must be registered before this call, otherwise Prompt could not hide
            // them.
            Prompt();
            base.E();
        }

        public override void b() {
            // upate code labels manually here
            foreach (LifeViewMonoBehaviour.WidgetLabelBase labelAccountCode in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true)) {
                // Labels are refreshed by hand here so that they pick up a placeholder set just
                // before in A(ViewCustomDataSet).
                labelAccountCode.a();
            }

            base.b();
        }

        public override void A(ViewCustomDataSet customData) {
            // A request-state entry takes precedence; the result entry is only read when no state
            // entry is present.
            if(customData.Contains("BackupCodeRequestState")) {
                // The stored value must unbox as ProgressStatus or the cast throws
                // InvalidCastException; any other status value falls back to the prompt panel.
                switch((ProgressStatus) customData["BackupCodeRequestState"]) {
                    case ProgressStatus.Pending: {
                        Pending();
                        break;
                    }
                    case ProgressStatus.Completed: {
                        Completed();
                        break;
                    }
                    case ProgressStatus.Failed: {
                        Failed();
                        break;
                    }
                    default: {
                        Prompt();
                        break;
                    }
                }
            } else if(customData.Contains("BackupCodeRequestResult")) {
                RemoteResult result = (RemoteResult) customData["BackupCodeRequestResult"];
                // as string yields null when the stored value is not a string.
                string accountRemotePass = customData["BackupCodeRequestAccountRemotePass"] as string;

                // Any result whose numeric value is below 400 counts as success, e.g. 200 shows
                // the code-completed panel; NoConnection leads to the system-failure panel and
                // every other result to the account-failure panel.
                if((int) result < 400) {
                    // The placeholder is set before b() so the refreshed labels already contain
                    // the pass when the completed panel appears.
                    I18nPlaceholders.Set("BackupCodeRequestAccountRemotePass", accountRemotePass);
                    b();
                    CodeRequestCompleted();
                } else if(result == RemoteResult.NoConnection) {
                    CodeRequestFailedSystem();
                } else {
                    CodeRequestFailedAccount();
                }
            }

            // base.A runs after the panel switch in every case, including when neither key is
            // present.
            base.A(customData);
        }

        private void Prompt() {
            foreach (GameObject dialogue in dialogues) {
                dialogue.SetActive(false);
            }
            DialoguePrompt.SetActive(true);
        }

        private void Pending() {
            foreach (GameObject dialogue in dialogues) {
                dialogue.SetActive(false);
            }
            DialoguePending.SetActive(true);
        }

        private void Completed() {
            foreach (GameObject dialogue in dialogues) {
                dialogue.SetActive(false);
            }
            DialogueCompleted.SetActive(true);
        }

        private void Failed() {
            foreach (GameObject dialogue in dialogues) {
                dialogue.SetActive(false);
            }
            DialogueFailed.SetActive(true);
        }

        private void CodeRequestCompleted() {
            foreach (GameObject dialogue in dialogues) {
                dialogue.SetActive(false);
            }
            DialogueCodeRequestCompleted.SetActive(true);
        }

        private void CodeRequestFailedSystem() {
            foreach (GameObject dialogue in dialogues) {
                dialogue.SetActive(false);
            }
            DialogueCodeRequestFailedSystem.SetActive(true);
        }

        private void CodeRequestFailedAccount() {
            foreach (GameObject dialogue in dialogues) {
                dialogue.SetActive(false);
            }
            DialogueCodeRequestFailedAccount.SetActive(true);
        }

        protected override void C() {
            base.C();

            base.e();
            base.F();
        }
    }
}
