/*
 * Mediator that, when registered, passes itself to the supplied factory so the factory can build
 * the background view component bound to it. Removal does nothing.
 */
using System;
using UnityEngine;
using Life.Unity.Common.Mvc;
using Common.Mvc;
using Life.Unity.Model;
using Life.Controller;
using Common.Linq;

namespace CastleLife.View
{
	public sealed class UnityBackgroundMediator : UnityMediator<UnityBackgroundMediator>
	{
		private readonly Func<IUnityModuleMediator, UnityBackgroundViewComponent> backgroundComponentDelegate;
		
		public UnityBackgroundMediator(Func<IUnityModuleMediator, UnityBackgroundViewComponent> backgroundComponentDelegate)
		{
			this.backgroundComponentDelegate = backgroundComponentDelegate;
		}
		
		#region overriding

		public override void OnRegister ()
		{
			// The factory runs on every registration, and the component it returns is not stored
			// here.
			backgroundComponentDelegate.Invoke (this);
		}

		public override void OnRemove ()
		{
		}

		#endregion
	}
}
