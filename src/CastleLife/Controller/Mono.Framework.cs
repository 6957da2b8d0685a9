/*
 * Shows chains of native choice dialogs about cloud-stored progress and turns the player's answers
 * into behaviour-tree events passed to a callback the caller supplies. The public A overloads
 * refuse to start while a dialog is open. Otherwise they build localisation placeholders from up
 * to two progress records and open the first dialog. Button callbacks raise ApplyEvent,
 * CancelEvent, RemoveEvent or LogoutEvent, open a follow-up dialog with the same callback, records
 * and placeholders, or just close. IsPromptOpen is the only state shared between calls: the Show
 * methods set it before showing and their callbacks clear it before acting.
 */
namespace CastleLife.Controller
{
	using System;
	using Life.Model;
	using Life.Unity.Application;
	using Life.Unity.Model;
	using Life.Unity.View;
	using UnityEngine;

	public sealed class ProgressPromptHandler
	{
		/// <summary>
		/// Used only to reach the quest model when level and experience placeholders are computed.
		/// </summary>
		private readonly UnityLoader unityLoader;

		private readonly I18nManager i18nManager;

		/// <summary>
		/// Substituted into the index-0 format slot of every message template before the named
		/// placeholders are filled.
		/// </summary>
		private readonly string progressCloudTag;

		/// <summary>
		/// i is the loader and j the tag; the i18n manager is read from the loader once here, so a
		/// null loader fails at construction.
		/// </summary>
		public ProgressPromptHandler(UnityLoader i, string j)
		{
			unityLoader = i;
			progressCloudTag = j;
			i18nManager = i.I18nManager;
		}

		/// <summary>
		/// Stays true from a dialog's Show until the player answers it, so a second request made
		/// meanwhile returns false instead of stacking dialogs.
		/// </summary>
		private bool IsPromptOpen { get; set; }

		/// <summary>
		/// i selects the flow, j receives the events, k and l are two progress records. Returns
		/// false and does nothing while a dialog is open; otherwise returns true, including for
		/// ExitGame and for any prompt kind no case handles.
		/// </summary>
		public bool A(ProgressPrompt i, Action<IBehaviourTreeEvent> j, ProgressMeta k, ProgressMeta l)
		{
			if (IsPromptOpen)
			{
				return false;
			}

			I18nPlaceholders m;

			// Null records yield an empty owner, level 1 and experience 0, so each of the four
			// placeholders is always set.
			m = new I18nPlaceholders(new I18nPlaceholders[0]);
			m.Set(za.bhw.fK(), k == null ? string.Empty : k.PublicOwner);
			m.Set(za.bhw.fk(), l == null ? string.Empty : l.PublicOwner);
			// Level and experience come from l alone; k contributes only its owner name.
			m.Set(za.bhw.fL(), l == null ? 1 : GetAchievementLevel(l.Value));
			m.Set(za.bhw.fl(), l == null ? 0L : GetLevelExperience(l.Value));

			switch (i)
			{
				case ProgressPrompt.ConnectCloud:
					ShowConnectCloud(j, k, l, m);
					break;

				case ProgressPrompt.DisconnectCloud:
					ShowDisconnectCloud(j, k, l, m);
					break;

				case ProgressPrompt.ExitGame:
					// Quits without a dialog, so the flag is left untouched and no event is
					// raised.
					Application.Quit();
					break;

				case ProgressPrompt.HintOffline:
					ShowOfflineHint(j, k, l, m);
					break;

				case ProgressPrompt.ProgressLoadSource:
					ShowLoadSource(j, k, l, m);
					break;

				case ProgressPrompt.ProgressRegisterSource:
					ShowRegisterSource(j, k, l, m);
					break;

				case ProgressPrompt.ProgressReset:
					ShowProgressReset(j, k, l, m);
					break;

				case ProgressPrompt.LoginFailedHint:
					ShowLoginFailedHint(j, k, l, m);
					break;
			}

			return true;
		}

		/// <summary>
		/// Opens the connect-cloud dialog with no placeholders, so its template receives only the
		/// cloud tag.
		/// </summary>
		public bool A(Action<IBehaviourTreeEvent> i)
		{
			if (IsPromptOpen)
			{
				return false;
			}

			ShowConnectCloud(i, null, null, new I18nPlaceholders(new I18nPlaceholders[0]));
			return true;
		}

		/// <summary>
		/// Opens the sync flow with j as the second record and no first record, so only the second
		/// owner, level and experience placeholders are set.
		/// </summary>
		public bool A(Action<IBehaviourTreeEvent> i, ProgressMeta j)
		{
			if (IsPromptOpen)
			{
				return false;
			}

			I18nPlaceholders k;

			k = new I18nPlaceholders(new I18nPlaceholders[0]);
			k.Set(za.bhw.fk(), j == null ? string.Empty : j.PublicOwner);
			k.Set(za.bhw.fL(), j == null ? 1 : GetAchievementLevel(j.Value));
			k.Set(za.bhw.fl(), j == null ? 0L : GetLevelExperience(j.Value));

			ShowSyncProgress(i, null, j, k);
			return true;
		}

		/// <summary>
		/// Positive raises ApplyEvent and Negative raises CancelEvent; any other button clears the
		/// flag without an event.
		/// </summary>
		private void ShowProgressReset(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fM(), l), false, i18nManager.GetValueSimple(za.bhw.fm()), i18nManager.GetValueSimple(za.bhw.fN()), string.Empty, delegate (UnityNativeDialogChoice.Button n)
			{
				// The flag is cleared before the event is raised, so a handler that requests
				// another prompt from inside the callback is not refused.
				IsPromptOpen = false;
				switch (n)
				{
					case UnityNativeDialogChoice.Button.Positive:
						i(new ApplyEvent());
						break;

					case UnityNativeDialogChoice.Button.Negative:
						i(new CancelEvent());
						break;
				}
			});
			m.Show();
		}

		private void ShowConfirmPrompt(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fn(), l), false, i18nManager.GetValueSimple(za.bhw.fm()), i18nManager.GetValueSimple(za.bhw.fO()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
				switch (n)
				{
					case UnityNativeDialogChoice.Button.Positive:
						i(new ApplyEvent());
						break;

					case UnityNativeDialogChoice.Button.Negative:
						i(new CancelEvent());
						break;
				}
			});
			m.Show();
		}

		/// <summary>
		/// Three-button choice: Positive leads to a removal notice, Negative to a keep
		/// confirmation, and Neutral cancels the whole flow.
		/// </summary>
		private void ShowRegisterSource(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fo(), l), false, i18nManager.GetValueSimple(za.bhw.fm()), i18nManager.GetValueSimple(za.bhw.fN()), i18nManager.GetValueSimple(za.bhw.fO()), delegate (UnityNativeDialogChoice.Button n)
			{
				// Clearing comes first because the follow-up dialog sets the flag again; in the
				// other order the flag would end false while that dialog is open.
				IsPromptOpen = false;
				switch (n)
				{
					case UnityNativeDialogChoice.Button.Positive:
						ShowRegisterSourceRemoved(i, j, k, l);
						break;

					case UnityNativeDialogChoice.Button.Negative:
						ShowRegisterSourceKept(i, j, k, l);
						break;

					case UnityNativeDialogChoice.Button.Neutral:
						i(new CancelEvent());
						break;
				}
			});
			m.Show();
		}

		/// <summary>
		/// Acknowledgement only: whichever button closes it, RemoveEvent is raised.
		/// </summary>
		private void ShowRegisterSourceRemoved(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fP(), l), false, i18nManager.GetValueSimple(za.bhw.fp()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
				i(new RemoveEvent());
			});
			m.Show();
		}

		/// <summary>
		/// Confirms keeping the registered source: Positive applies and Negative cancels.
		/// </summary>
		private void ShowRegisterSourceKept(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fQ(), l), false, i18nManager.GetValueSimple(za.bhw.fm()), i18nManager.GetValueSimple(za.bhw.fN()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
				switch (n)
				{
					case UnityNativeDialogChoice.Button.Positive:
						i(new ApplyEvent());
						break;

					case UnityNativeDialogChoice.Button.Negative:
						i(new CancelEvent());
						break;
				}
			});
			m.Show();
		}

		/// <summary>
		/// Positive raises ApplyEvent and Negative raises CancelEvent.
		/// </summary>
		private void ShowConnectCloud(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fq(), l), false, i18nManager.GetValueSimple(za.bhw.fR()), i18nManager.GetValueSimple(za.bhw.fO()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
				switch (n)
				{
					case UnityNativeDialogChoice.Button.Positive:
						i(new ApplyEvent());
						break;

					case UnityNativeDialogChoice.Button.Negative:
						i(new CancelEvent());
						break;
				}
			});
			m.Show();
		}

		/// <summary>
		/// Informational only: closing it clears the flag but never calls the callback.
		/// </summary>
		private void ShowOfflineHint(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fr(), l), false, i18nManager.GetValueSimple(za.bhw.fp()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
			});
			m.Show();
		}

		/// <summary>
		/// Positive goes to the remove confirmation and Negative to the apply confirmation. Both
		/// can come back here, so the loop ends only when one of them is confirmed.
		/// </summary>
		private void ShowLoadSource(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fS(), l), false, i18nManager.GetValueSimple(za.bhw.fm()), i18nManager.GetValueSimple(za.bhw.fN()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
				switch (n)
				{
					case UnityNativeDialogChoice.Button.Positive:
						ShowLoadSourceRemove(i, j, k, l);
						break;

					case UnityNativeDialogChoice.Button.Negative:
						ShowLoadSourceApply(i, j, k, l);
						break;
				}
			});
			m.Show();
		}

		/// <summary>
		/// The label keys are passed in the reverse order of ShowLoadSource. Negative confirms with
		/// RemoveEvent, while Positive reopens the load-source choice with the same arguments.
		/// </summary>
		private void ShowLoadSourceRemove(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fs(), l), false, i18nManager.GetValueSimple(za.bhw.fO()), i18nManager.GetValueSimple(za.bhw.fm()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;

				switch (n)
				{
					case UnityNativeDialogChoice.Button.Negative:
						i(new RemoveEvent());

						break;

					case UnityNativeDialogChoice.Button.Positive:
						ShowLoadSource(i, j, k, l);
						break;
				}
			});

			m.Show();
		}

		/// <summary>
		/// Negative confirms with ApplyEvent; Positive returns to the load-source choice.
		/// </summary>
		private void ShowLoadSourceApply(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fT(), l), false, i18nManager.GetValueSimple(za.bhw.fO()), i18nManager.GetValueSimple(za.bhw.fp()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;

				switch (n)
				{
					case UnityNativeDialogChoice.Button.Negative:
						i(new ApplyEvent());

						break;

					case UnityNativeDialogChoice.Button.Positive:
						ShowLoadSource(i, j, k, l);
						break;
				}
			});

			m.Show();
		}

		/// <summary>
		/// The event is delayed until a second dialog is acknowledged: Positive leads to a notice
		/// that then raises ApplyEvent, Negative to one that raises CancelEvent.
		/// </summary>
		private void ShowSyncProgress(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.ft(), l), false, i18nManager.GetValueSimple(za.bhw.fm()), i18nManager.GetValueSimple(za.bhw.fN()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;

				switch (n)
				{
					case UnityNativeDialogChoice.Button.Positive:
						ShowSyncApplied(i, j, k, l);
						break;

					case UnityNativeDialogChoice.Button.Negative:
						ShowSyncCancelled(i, j, k, l);
						break;
				}
			});
			m.Show();
		}

		private void ShowSyncApplied(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fU(), l), false, i18nManager.GetValueSimple(za.bhw.fp()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
				i(new ApplyEvent());
			});
			m.Show();
		}

		private void ShowSyncCancelled(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fu(), l), false, i18nManager.GetValueSimple(za.bhw.fp()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
				i(new CancelEvent());
			});
			m.Show();
		}

		/// <summary>
		/// Only Negative continues, to the logout notice; any other button closes the flow with no
		/// event.
		/// </summary>
		private void ShowDisconnectCloud(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fV(), l), false, i18nManager.GetValueSimple(za.bhw.fN()), i18nManager.GetValueSimple(za.bhw.fv()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;

				if (n == UnityNativeDialogChoice.Button.Negative)
				{
					ShowLogoutNotice(i, j, k, l);
				}
			});

			m.Show();
		}

		/// <summary>
		/// LogoutEvent is raised only after this notice is dismissed.
		/// </summary>
		private void ShowLogoutNotice(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fW(), l), false, i18nManager.GetValueSimple(za.bhw.fp()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
				i(new LogoutEvent());
			});
			m.Show();
		}

		/// <summary>
		/// Like the offline hint, it raises no event.
		/// </summary>
		private void ShowLoginFailedHint(Action<IBehaviourTreeEvent> i, ProgressMeta j, ProgressMeta k, I18nPlaceholders l)
		{
			IsPromptOpen = true;
			UnityNativeDialogChoice m = new UnityNativeDialogChoice(string.Empty, Translate(za.bhw.fw(), l), false, i18nManager.GetValueSimple(za.bhw.fp()), delegate (UnityNativeDialogChoice.Button n)
			{
				IsPromptOpen = false;
			});
			m.Show();
		}

		private string Translate(string i, I18nPlaceholders j)
		{
			// Two stages: string.Format puts the cloud tag into {0}, then the manager fills named
			// placeholders. A template with a slot index above 0 makes string.Format throw
			// FormatException, and literal braces must be doubled to survive the first stage.
			return i18nManager.Format(string.Format(i, progressCloudTag), j);
		}

		/// <summary>
		/// Level is 1 plus the count of leading thresholds at or below i. With minimums 0, 100 and
		/// 250 and i = 120: 0 and 100 raise m to 3, and 250 stops the loop, so the level is 3.
		/// </summary>
		private int GetAchievementLevel(long i)
		{
			var j = unityLoader.Mvc.ModelHandler.GetProxy<UnityViewProxy>().c();
			// Uses the first achievement-family quest whose asset matches a fixed key; if none
			// exists or it has no tasks, the level stays 1.
			var k = Common.Linq.Enumerable.FirstOrDefault(j.Quests.GetByFamily(Family.QuestAchievement), delegate (QuestDefinition l)
			{
				return l.Asset.Equals(za.bhw.fX());
			});

			var m = 1;

			if (null != k && 0 < k.QuestObserveTasks.Count)
			{
				foreach (var q in k.QuestObserveTasks)
				{
					// Counting stops at the first threshold not reached, so later, lower
					// thresholds are ignored.
					if (q.MinimumAmount <= i)
					{
						m++;
					}
					else
					{
						return m;
					}
				}
			}

			return m;
		}

		/// <summary>
		/// Returns i minus the last task threshold strictly below it. With minimums 0, 100 and 250
		/// and i = 120, the threshold chosen is 100 and the result is 20. If no quest or threshold
		/// qualifies, i is returned unchanged.
		/// </summary>
		private long GetLevelExperience(long i)
		{
			long n = i;

			var l = unityLoader.Mvc.ModelHandler.GetProxy<UnityViewProxy>().c();
			var m = Common.Linq.Enumerable.FirstOrDefault(l.Quests.GetByFamily(Family.QuestAchievement), delegate (QuestDefinition o)
			{
				return o.Asset.Equals(za.bhw.fX());
			});

			if (null != m && 0 < m.QuestObserveTasks.Count)
			{
				// Scans the whole list and keeps the last match in list order, which is not
				// necessarily the largest threshold.
				var p = Common.Linq.Enumerable.LastOrDefault(m.QuestObserveTasks, delegate (TaskDefinition q)
				{
					return q.MinimumAmount < n;
				});

				if (null != p)
				{
					n -= p.MinimumAmount;
				}
			}

			return n;
		}
	}
}
