/*
 * Lists the types whose manager entries were added, removed or archived since the previous flush.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;
using Life.Model;

namespace Life.Model
{
	public sealed class UserUpdateManagerEntryNotification : CustomViewNotification<UserUpdateManagerEntryNotification>
	{
		public ICollection<Type> AffectedItemTypes;
	}
}
