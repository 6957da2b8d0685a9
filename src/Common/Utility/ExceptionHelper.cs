/*
 * Reports whether an exception, or any exception in its InnerException chain, is a T, derived
 * types included.
 */
using System;

namespace Common.Utility
{
    public static class ExceptionHelper
	{
		public static bool InnerException<T>(this Exception value) where T : Exception
		{
			for (Exception innerEx = value; innerEx != null; innerEx = innerEx.InnerException)
				if (innerEx is T)
					return true;

			return false;
		}
    }
}
