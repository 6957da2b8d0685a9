/*
 * Lists the types whose item values changed since the previous flush, sent as one batch.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;
using Life.Model;

namespace Life.Model
{
	public sealed class UserUpdateItemValueNotification : CustomViewNotification<UserUpdateItemValueNotification>
	{
		public ICollection<Type> AffectedItemTypes;
	}
}
